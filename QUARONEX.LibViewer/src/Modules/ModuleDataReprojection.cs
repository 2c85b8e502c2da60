/*
 * On initialization, registers two commands, one for reprojection and one for changing the
 * vertical coordinate system, each bound to its own menu item in the tools menu's data-processing
 * submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleDataReprojection : ModuleBase
{
    public const string Name = "DataReprojection";

    public override string LocalizedDescription => ResLibViewerStrings.Data_Reprojection;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // Both items share one submenu path, and this one is added first.
        new MapCommands.ReprojectDataCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Processing, ResLibViewerStrings.Reproject_Data + DDD));

        // The caption comes from Change_Vertical_Coordinate_System, not from the module's
        // description.
        new MapCommands.ChangeVerticalCoordinateSystemCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Processing, ResLibViewerStrings.Change_Vertical_Coordinate_System + DDD));
    }
}
