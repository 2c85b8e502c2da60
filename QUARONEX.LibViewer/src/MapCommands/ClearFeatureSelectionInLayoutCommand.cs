/*
 * Same text and icon as the plain clear-selection command, but it clears through the manager's
 * ParentManager and accepts extension names.
 */
namespace QUARONEX.LibViewer.MapCommands
{
   public class ClearFeatureSelectionInLayoutCommand : ButtonBaseCommand
   {
      public ClearFeatureSelectionInLayoutCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
         : base(_main, ResLibViewerStrings.ClearSelection, ResLibViewerImages.UnselectFeatures, arrangeable, _button, _menuItem, true, requiredExtensions) { }

      public override void OnClick(object sender, EventArgs e)
      {
         // Goes through the parent manager, not main itself.
         main.ParentManager.ClearFeatureSelection();
      }
   }
}
