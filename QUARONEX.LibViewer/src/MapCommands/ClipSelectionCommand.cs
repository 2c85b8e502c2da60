/*
 * Applies the cut tool's ClipSelectionWithOther to the edited layer. It is enabled under the same
 * rules as the clip-other command: an editable layer that allows deletes, stores multipolygons and
 * is not Z aware.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ClipSelectionCommand : ButtonBaseCommand
   {
	   public ClipSelectionCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.ClipSelection, ResLibViewerImages.cut_selection, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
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
         // Without an edited layer or selected features the click does nothing and shows no
         // message.
         if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
         {
            return;
         }
         main.SuspendDrawing();
         try
         {
            // The open sketch is finished before clipping, with drawing suspended until the
            // finally block resumes it.
            main.FinishFeatureEditSketch();
            MapTools.CutTool.ClipSelectionWithOther(main.EditedFeatureLayer);
         }
         catch (Exception ex)
         {
            GlobalLog.LogError(ex);
         }
         finally
         {
            main.ResumeDrawing();
         }
      }
   }
}
