/*
 * Declares the batch print quicklooks module with a literal, unlocalized description. It has no
 * Initialize override, so its own code adds no menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBatchPrintQuicklooks : ModuleBase
{
	public const string Name = "BatchPrintQuicklooks";

	public override string LocalizedDescription
		=> "Batch Print Quicklooks";

	public override string LocalizedCategory
		=> ResLibViewerStrings.Specific_Workflows;
}
