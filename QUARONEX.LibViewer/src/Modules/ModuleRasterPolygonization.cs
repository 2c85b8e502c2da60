/*
 * On initialization, after the base stores its references, builds a PolygonizeRasterCommand
 * attached to a new menu item in the tools menu's data-processing submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterPolygonization : ModuleBase
{
    public const string Name = "RasterPolygonization";

    public override string LocalizedDescription => ResLibViewerStrings.Polygonize_Raster;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Polygonize_Raster resource plus DDD, matching LocalizedDescription.
        new MapCommands.PolygonizeRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Processing, ResLibViewerStrings.Polygonize_Raster + DDD));
    }
}
