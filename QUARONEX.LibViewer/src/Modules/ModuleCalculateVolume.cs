/*
 * On initialization, after the base stores its references, builds a CalculateVolumeCommand
 * attached to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCalculateVolume : ModuleBase
{
    public const string Name = "CalculateVolume";

    public override string LocalizedDescription => ResLibViewerStrings.Calculate_Volume;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is LocalizedDescription followed by DDD, and the path joins ToolsMenuPath
        // and Data_Analysis with a backslash.
        new MapCommands.CalculateVolumeCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, LocalizedDescription + DDD));
    }
}
