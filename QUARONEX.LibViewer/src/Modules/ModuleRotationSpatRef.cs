/*
 * Declares the rotation spatial reference module in the Specific Workflows category. It has no
 * Initialize override, so its own code adds no menu items.
 */
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRotationSpatRef : ModuleBase
{
	public const string Name = "RotationSpatRef";

	public override string LocalizedDescription => ResLibViewerStrings.RotationSpatialReference;

	public override string LocalizedCategory => ResLibViewerStrings.Specific_Workflows;
}
