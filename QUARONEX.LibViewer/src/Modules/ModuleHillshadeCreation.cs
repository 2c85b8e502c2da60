/*
 * On initialization, after the base stores its references, builds a CreateHillshadeCommand
 * attached to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleHillshadeCreation : ModuleBase
{
    public const string Name = "HillshadeCreation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_Hillshade;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption is the Create_Hillshade resource plus DDD, the same resource
        // LocalizedDescription returns.
        new MapCommands.CreateHillshadeCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, ResLibViewerStrings.Create_Hillshade + DDD));
    }
}
