/*
 * On initialization, registers three commands for zonal statistics, overlap counting and density
 * rasters, each bound to its own menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleZonalStatistics : ModuleBase
{
    public const string Name = "ZonalStatistics";

    public override string LocalizedDescription => ResLibViewerStrings.Calculate_Zonal_Statistics;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // All three items use the same submenu path and are added in this order, zonal statistics
        // first.
        new MapCommands.CalculateZonalStatisticsCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Calculate_Zonal_Statistics + DDD));

        // The caption comes from Count_Overlaps, not from the module's description.
        new MapCommands.OverlapCountCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Count_Overlaps + DDD));

        // The caption comes from Create_Density_Raster, and the item is the last of the three
        // added.
        new MapCommands.CreateDensityRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Create_Density_Raster + DDD));
    }
}
