/*
 * Declares the graphics-from-geometry-string module in the Specific Workflows category. With no
 * Initialize override, its own code adds no menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleGraphicsFromGeometryString : ModuleBase
{
	public const string Name = "GraphicsFromGeometryString";

	public override string LocalizedDescription
		=> ResLibViewerStrings.GraphicsFromGeometryString;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Specific_Workflows;
}
