/*
 * On initialization, after the base stores its references, builds a CreateIsolinesCommand attached
 * to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleIsolinesCreation : ModuleBase
{
    public const string Name = "IsolinesCreation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_IsoLines;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Create_IsoLines resource plus DDD, matching LocalizedDescription.
        new MapCommands.CreateIsolinesCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Create_IsoLines + DDD));
    }
}
