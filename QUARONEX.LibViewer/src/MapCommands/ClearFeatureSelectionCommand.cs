/*
 * Command with the unselect icon whose click clears the feature selection through the manager it
 * was built with.
 */
namespace QUARONEX.LibViewer.MapCommands
{
   public class ClearFeatureSelectionCommand : ButtonBaseCommand
   {
      public ClearFeatureSelectionCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.ClearSelection, ResLibViewerImages.UnselectFeatures, arrangeable, _button, _menuItem, true) { }

      /// <summary>
      /// Runs on every click, with no check for an existing selection.
      /// </summary>
      public override void OnClick(object sender, EventArgs e)
      {
         main.ClearFeatureSelection();
      }
   }
}
