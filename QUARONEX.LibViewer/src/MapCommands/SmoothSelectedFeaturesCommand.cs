/*
 * Smooths the geometries of selected polyline or polygon features in the edited layer with a
 * user-chosen factor from 2 to 20. It asks for the factor and validates it. It then rewrites each
 * eligible feature's geometry inside one BeginUpdate/EndUpdate block, logging and skipping
 * features that fail. Z-aware data is excluded twice: when enabling the button and again per
 * feature.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SmoothSelectedFeaturesCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Static default shared by all instances; the last entered factor is offered next time.
        /// </summary>
        private static float tolerance = 7f;

        public SmoothSelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Smooth, ResLibViewerImages.Smooth, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Requires an edited layer in an edit session that is not Z-aware and holds polygons
            // or polylines.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && !main.EditedFeatureLayer.ZAware && (main.EditedFeatureLayer.ShapeType == GeometryType.Polygon || main.EditedFeatureLayer.ShapeType == GeometryType.Polyline);
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                return;
            }

            double mapTolerance = tolerance;
            var f1 = new GetNumberForm(ResLibViewerStrings.Smooth, ResLibViewerStrings.tolerance, mapTolerance, GetType().FullName);

            if (GuiHelpers.ShowDialogEx(f1) == DialogResult.OK)
            {
                mapTolerance = f1.number;
                // Saved before the range check, so a rejected factor is still the next default.
                tolerance = (float)mapTolerance;
                // Both bounds are inclusive: 2 and 20 pass, while 1.5 or 21 show a warning and
                // stop.
                if (mapTolerance < 2 || mapTolerance > 20)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Message_Invalid_Smoothing_Factor, ResLibViewerStrings.Smooth, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                main.BeginUpdate();
                try
                {
                    // Runs before the selection is copied into an array, so the loop works on a
                    // fixed list.
                    main.FinishFeatureEditSketch();
                    FeatureRow[] selected = main.EditedFeatureLayer.SelectedFeatures.ToArray();
                    if (selected.Length > 0)
                    {
                        foreach (FeatureRow feature in selected)
                        {
                            try
                            {
                                // Rows that are deleted or detached are skipped.
                                if (feature.RowState != System.Data.DataRowState.Deleted && feature.RowState != System.Data.DataRowState.Detached)
                                {
                                    if (feature.Geometry != null && !feature.Geometry.IsZAware)
                                    {
                                        // Polylines and multipolygons each have their own
                                        // smoothing; any other geometry type is left unchanged.
                                        DPolyline dpolygon = feature.Geometry as DPolyline;
                                        if (dpolygon != null)
                                            feature.Geometry = dpolygon.CreateSmoothedVersion(mapTolerance);
                                        else
                                        {
                                            DMultiPolygon dmPolygon = feature.Geometry as DMultiPolygon;
                                            if (dmPolygon != null)
                                                feature.Geometry = dmPolygon.CreateSmoothedVersion(mapTolerance);
                                        }
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // A failure on one feature is logged, and the remaining features
                                // are still smoothed.
                                GlobalLog.LogError(ex, "Could not smooth geometry of feature: " + feature);
                            }
                        }
                    }
                }
                finally
                {
                    main.EndUpdate();
                }
            }
        }
    }
}
