/*
 * Runs the cut tool's ClipOtherWithSelection on the edited polygon layer. GetStatus enables it
 * only for a layer in edit mode that allows deleting features, holds multipolygons and is not Z
 * aware. OnClick returns silently without a selection.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ClipOtherFeaturesCommand : ButtonBaseCommand
   {
      public ClipOtherFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.ClipOtherFeatures, ResLibViewerImages.cut_other, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
      {
         Category = ResLibViewerStrings.Feature_Editing;
      }

      public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
      {
         base.GetStatus(out licensed, out available, out visible, out enabled);
         enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowDeleteFeatures && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon && !main.EditedFeatureLayer.ZAware;
      }

      public override void OnClick(object sender, EventArgs e)
      {
         if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
         {
            return;
         }
         // Drawing stays suspended while the sketch is finished and the cut runs; ResumeDrawing
         // sits in finally, so it follows even a failure.
         main.SuspendDrawing();
         try
         {
            main.FinishFeatureEditSketch();
            MapTools.CutTool.ClipOtherWithSelection(main.EditedFeatureLayer);
         }
         catch (Exception ex)
         {
            // Errors are logged, not shown to the user.
            GlobalLog.LogError(ex);
         }
         finally
         {
            main.ResumeDrawing();
         }
      }
   }
}
