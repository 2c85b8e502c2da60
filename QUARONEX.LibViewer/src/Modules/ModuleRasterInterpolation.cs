/*
 * On initialization, after the base stores its references, builds an InterpolateRasterCommand
 * attached to a new menu item in the tools menu's data-processing submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterInterpolation : ModuleBase
{
    public const string Name = "RasterInterpolation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_Interpolated_Raster;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Create_Interpolated_Raster resource plus DDD, the same resource
        // LocalizedDescription returns.
        new MapCommands.InterpolateRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Processing, ResLibViewerStrings.Create_Interpolated_Raster + DDD));
    }
}
