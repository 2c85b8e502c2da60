/*
 * Declares the map layout module with a null category and no Initialize override, so its own code
 * adds no menu items.
 */
using QUARONEX.LibViewer.Helpers;
namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePrinting : ModuleBase
{
	public const string Name = "Printing";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Map_Layout;

	public override string? LocalizedCategory => null;
}
