/*
 * On initialization, after the base stores its references, builds a PolygonToRasterCommand on a
 * new menu item in the tools submenu named by the module's category.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePolygonToRaster : ModuleBase
{
    public const string Name = "PolygonToRaster";

    public override string LocalizedDescription => ResLibViewerStrings.Polygon_to_Raster;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // Path and caption come from LocalizedCategory and LocalizedDescription, so changing
        // either property also moves or renames this menu item.
        new MapCommands.PolygonToRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, LocalizedDescription + DDD));
    }
}
