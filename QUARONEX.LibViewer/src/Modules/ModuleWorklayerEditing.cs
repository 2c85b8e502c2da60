/*
 * On initialization, after the base stores its references, builds a CheckWorklayerCommand attached
 * to a new menu item in the tools menu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleWorklayerEditing : ModuleBase
{
    public const string Name = "WorklayerEditing";

    public override string LocalizedDescription => ResLibViewerStrings.Worklayer_Editing;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The item goes under the Vector_Processing submenu, not under this module's
        // Feature_Editing category, and its caption is Check_worklayer_consistency plus DDD.
        new MapCommands.CheckWorklayerCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Check_worklayer_consistency + DDD));
    }
}
