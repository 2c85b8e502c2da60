/*
 * On initialization, after the base stores its references, constructs three status-related
 * commands without creating any menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleStatusLayer : ModuleBase
{
    public const string Name = "StatusLayer";

    public override string LocalizedDescription => ResLibViewerStrings.BookmarkEditing;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // Each of the three commands gets main, true and two nulls, and unlike the menu-based
        // modules no AddMenuItem call is made.
        new MapCommands.CreateStatusLayerCommand(main, true, null, null);
        new MapCommands.SetApprovedStatusCommand(main, true, null, null);
        new MapCommands.SetStatusWithCommentCommand(main, true, null, null);
    }
}
