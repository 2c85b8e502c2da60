/*
 * On initialization, after the base stores its references, builds a CreateAspectRasterCommand
 * bound to a new menu item in the tools menu's data-analysis submenu.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleAspectRasterCreation : ModuleBase
{
    public const string Name = "AspectRasterCreation";

    public override string LocalizedDescription => ResLibViewerStrings.Create_Aspect_Raster;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption reuses LocalizedDescription plus DDD, and the path joins ToolsMenuPath and
        // the Data_Analysis string with a backslash.
        new MapCommands.CreateAspectRasterCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Data_Analysis, LocalizedDescription + DDD));
    }
}
