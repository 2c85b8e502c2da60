/*
 * Shifts the selected features of the edited layer by a vector the user types into a dialog.
 * GetStatus enables the command only while that layer is in edit mode. OnClick checks the
 * selection, shows the vector dialog, finishes any open edit sketch and hands the layer to
 * BaseFeatureEditTool.OffsetSelectedFeatures, with map drawing suspended the whole time.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class MoveSelectedFeaturesCommand : ButtonBaseCommand {
   public MoveSelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Move,
      ResLibViewerImages.move, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools") {
      Category = ResLibViewerStrings.Feature_Editing;
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      enabled = enabled && (main.EditedFeatureLayer != null) && main.EditedFeatureLayer.Editing;
   }

   public override void OnClick(object? sender, EventArgs e) {
      // Nothing happens without an edited layer or with an empty selection.
      if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0) { return; }
      if (main.EditedFeatureLayer.SelectedFeatures.Count != 1) {
         // Several selected features are refused on a work layer or on a layer with overlap
         // checking; a single feature may still be moved there.
         if (main.EditedFeatureLayer.IsWorkLayer || main.EditedFeatureLayer.CheckOverlaps) {
            _ = MessageBoxEx.Show(ResLibViewerStrings.Moving_multiple_features_in_this_edit_mode_not_possible, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            return;
         }
      }
      main.SuspendDrawing();
      try {
         // The dialog starts at a zero shift, and cancelling it leaves every feature untouched.
         GetDVector2Form form = new GetDVector2Form(ResLibViewerStrings.Shift, new DVector2(0, 0), GetType().FullName!);
         if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK) {
            // The sketch is finished only after the dialog is accepted, so cancelling keeps an
            // open sketch as it was.
            main.FinishFeatureEditSketch();
            BaseFeatureEditTool.OffsetSelectedFeatures(new[] { main.EditedFeatureLayer! }, form.Vector);
         }
      }
      catch (Exception ex) {
         GlobalLog.LogError(ex);
      }
      finally {
         // Drawing is resumed in finally, so it comes back even when the offset throws; errors are
         // logged, not rethrown.
         main.ResumeDrawing();
      }
   }
}
