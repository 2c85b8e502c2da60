/*
 * On initialization, after the base stores its references, builds a CreateSlopeRasterCommand
 * attached to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleSlopeRasterCreation : ModuleBase
{
    public const string Name = "SlopeRasterCreation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_Slope_Raster;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Create_Slope_Raster resource plus DDD, the same resource
        // LocalizedDescription returns.
        new MapCommands.CreateSlopeRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Create_Slope_Raster + DDD));
    }
}
