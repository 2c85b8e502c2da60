/*
 * Grows the one selected polygon feature of the edited layer by the polygon the user sketches,
 * merging the two by a union. On the first left click with nothing selected, it tries to pick the
 * feature under the cursor, and a sketch only starts when exactly one feature is selected.
 * Depending on the shift key (inverted by a setting) and on delete permission, other overlapping
 * features have the merged area cut out of them, and any left empty are deleted. The layer is
 * captured at activation, and GetStatus deactivates the tool once that layer stops being the
 * edited, editing layer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
namespace QUARONEX.LibViewer.MapTools
{
    public class AddAreaTool : BaseSketchTool
    {
        /// <summary>
        /// Supplies the right-click menu entries for the edited layer in ShowContextMenu.
        /// </summary>
        private readonly FeatureEditToolContext featureEditToolContext = new FeatureEditToolContext();
        /// <summary>
        /// Set in ActivateInternal only while the tool is enabled; every mouse and key handler
        /// reads it.
        /// </summary>
        private FeatureLayer layer;

        public AddAreaTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.AddArea, ResLibViewerImages.Add_Area, arrangeable, _button, _menuItem, true, GeometryType.MultiPolygon, false, false, true,
                 SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, false, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// A disabled tool keeps whatever layer it held before and skips base activation entirely.
        /// </summary>
        protected override void ActivateInternal()
        {
            if (IsEnabled)
            {
                layer = main.EditedFeatureLayer;
                base.ActivateInternal();
            }
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // Only the first left click of a new sketch checks the selection; later vertices go
            // straight to the base sketch handling.
            if (sketch.StepCount == 0 && e.Button == MouseButtons.Left)
            {
                if (layer.SelectedFeatures.Count == 0)
                {
                    // Selects within SnapDistPixel of the click, using the combined layer check
                    // states in multi-cursor mode or this map's own states; any return other than
                    // 1 clears the selection so no multi-selection is left behind.
                    if (layer.SelectFeatures(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates,
                                             mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y),
                                             main.FeatureEditingSettings.SnapDistPixel, true, false) != 1)
                    {
                        layer.ClearFeatureSelection();
                    }
                }

                // Without exactly one selected feature the click is swallowed and no sketch
                // begins.
                if (!CheckFeatureCount())
                {
                    return;
                }
            }

            base.OnMouseDown(mapControl, e);
        }

        /// <summary>
        /// True only for exactly one selected feature; zero or several show a stop message and
        /// return false.
        /// </summary>
        private bool CheckFeatureCount()
        {
            if (layer.SelectedFeatures.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return false;
            }

            if (layer.SelectedFeatures.Count > 1)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Too_many_features_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                return false;
            }

            return true;
        }

        protected override void GeometrySketched(DGeometry geometry)
        {
            // The selection can change while the sketch is drawn, so it is checked again before
            // any edit.
            if (!CheckFeatureCount())
            {
                return;
            }

            DMultiPolygon polygon1 = geometry as DMultiPolygon;
            // A sketch that is not a MultiPolygon is ignored.
            if (polygon1 != null)
            {
                // Updates are batched, and EndUpdate sits in finally so the batch is closed even
                // when the geometry work throws.
                main.BeginUpdate();
                try
                {
                    FeatureRow firstFeature = layer.SelectedFeatures.GetFirst();

                    // A sketch overlapping the feature's edge merges with it into one larger area;
                    // only the polygon parts of the union are kept.
                    DMultiPolygon p = DGeometry.GetPolygonComponents(
                        GeometryOperator.ComputeUnion(firstFeature.Geometry, polygon1, GeoOpCheckMode.Validate));
                    // Cutting runs when shift differs from the invert setting, e.g. shift up with
                    // invert on also cuts; it also needs delete permission because emptied
                    // features are removed.
                    if (CurrentKeyState.IsShiftPressed() != main.FeatureEditingSettings.InvertShiftKeyCutExisting && layer.AllowDeleteFeatures)
                    {
                        List<FeatureRow> disp = new List<FeatureRow>();
                        // Each other feature with a geometry that overlaps the merged area has
                        // that area subtracted; deletions are collected and done after the loop,
                        // so the layer is not changed while it is enumerated.
                        foreach (FeatureRow fr in layer)
                        {
                            if (fr != firstFeature && fr.Geometry != null)
                            {
                                if (GeometryOperator.Overlaps(fr.Geometry, p, GeoOpCheckMode.InputValidate))
                                {
                                    fr.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(fr.Geometry, p));
                                    // A difference that leaves nothing comes back null and marks
                                    // the feature for deletion.
                                    if (fr.Geometry == null)
                                    {
                                        disp.Add(fr);
                                    }
                                }
                            }
                        }

                        layer.DeleteFeatures(disp.ToArray());
                    }

                    // If the union or a cut throws, the catch logs it and this assignment is
                    // skipped, while cuts already applied to other features stay.
                    firstFeature.Geometry = p;
                }
                catch (Exception exp)
                {
                    GlobalLog.LogError(exp, "Could not add geometry!");
                }
                finally
                {
                    main.EndUpdate();
                }
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete with a selection is marked handled even when the layer forbids deletion, so
            // the base tool never receives it.
            if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;
                if (layer.AllowDeleteFeatures)
                {
                    layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Deactivates once the captured layer is null, has stopped editing, or is no longer
            // the edited layer.
            if (layer == null || !layer.Editing || main.EditedFeatureLayer != layer)
            {
                Deactivate();
            }

            // Enabled only for an editing, non-Z-aware MultiPolygon layer.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && !main.EditedFeatureLayer.ZAware &&
                      main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon;
        }

        protected override void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
        {
            ContextMenuStrip cm = new LargeIconContextMenuStrip();
            featureEditToolContext.FillContextMenu(cm, new[] {layer});
            // Shown only when at least one item was added; a shown menu is disposed when it
            // closes, an empty one at once.
            if (cm.Items.Count > 0)
            {
                cm.Show(mapControl, e.X, e.Y);
                cm.DisposeContextMenuWhenClosed();
            }
            else
            {
                cm.Dispose();
            }
        }
    }
}
