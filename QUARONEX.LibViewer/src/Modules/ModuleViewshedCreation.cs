/*
 * On initialization, after the base stores its references, builds a CreateViewShedCommand attached
 * to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleViewshedCreation : ModuleBase
{
    public const string Name = "ViewshedCreation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_ViewShed;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Create_ViewShed resource plus DDD, matching LocalizedDescription.
        new MapCommands.CreateViewShedCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Create_ViewShed + DDD));
    }
}
