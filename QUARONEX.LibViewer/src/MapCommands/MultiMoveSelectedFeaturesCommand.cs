/*
 * Shifts the selected features of every feature layer in edit mode by one typed vector. OnClick
 * gathers the layers that are editing, have a geometry type and hold a selection. It refuses the
 * whole move if any restricted layer has other than one selected feature. Otherwise it shows the
 * vector dialog and offsets all gathered layers in one call, with drawing suspended.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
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

public class MultiMoveSelectedFeaturesCommand : ButtonBaseCommand {
   public MultiMoveSelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.MultiMove,
      ResLibViewerImages.MultiMove, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools") {
      Category = ResLibViewerStrings.Feature_Editing;
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      // Enabling depends only on the single edited layer, while OnClick works across all editing
      // layers.
      enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing;
   }

   public override void OnClick(object? sender, EventArgs e) {
      // Layers with GeometryType.None or with no selection are left out; if no layer remains, the
      // click does nothing.
      List<FeatureLayer> featureLayers = main.FeatureLayers.Where(l => l.Editing && l.ShapeType != GeometryType.None && l.SelectedFeaturesCount > 0).ToList();
      if (featureLayers.Count == 0) {
         return;
      }
      // One blocking layer cancels the move for every layer, so the layers are never shifted
      // partly.
      if (featureLayers.Any(l => l.SelectedFeaturesCount != 1 && (l.IsWorkLayer || l.CheckOverlaps))) {
         _ = MessageBoxEx.Show(ResLibViewerStrings.Moving_multiple_features_in_this_edit_mode_not_possible, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
         return;
      }
      main.SuspendDrawing();
      try {
         GetDVector2Form form = new GetDVector2Form(ResLibViewerStrings.Shift, new DVector2(0, 0), GetType().FullName!);
         if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK) {
            // The sketch is finished only once the vector is accepted.
            main.FinishFeatureEditSketch();
            BaseFeatureEditTool.OffsetSelectedFeatures(featureLayers, form.Vector);
         }
      }
      catch (Exception ex) {
         GlobalLog.LogError(ex);
      }
      finally {
         // Drawing is resumed in finally, even when offsetting throws.
         main.ResumeDrawing();
      }
   }
}
