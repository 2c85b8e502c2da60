/*
 * Declares the mobile module with a literal description, a null category and the Name spelled
 * CyraVelMobile; its own code adds no menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCyravelMobile : ModuleBase
{
	public const string Name = "CyraVelMobile";

	public override string LocalizedDescription
		=> "CyraVel Mobile";

	public override string? LocalizedCategory => null;
}
