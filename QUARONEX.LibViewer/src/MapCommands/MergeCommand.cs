/*
 * Merges the selected features of the edited layer into one feature. In a table dialog listing
 * only the selected rows, the user picks the feature whose attributes survive. The union of all
 * selected geometries is computed, every other selected feature is deleted, and the chosen feature
 * receives the merged geometry. GetMergeGeometry is public and is also used by the merge-to-bigger
 * command. GetStatus limits the command to layers that are being edited, are not Z-aware, allow
 * deletion, are not work layers, and hold multipolygons or polylines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>a command to merge selections with the main, editable layer.</summary>
    [ToolboxItem(false)]
    public class MergeCommand : ButtonBaseCommand
    {
        public MergeCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) 
            : base(_main, ResLibViewerStrings.Merge, ResLibViewerImages.merge_select, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }
        
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                && !main.EditedFeatureLayer.ZAware && main.EditedFeatureLayer.AllowDeleteFeatures
                && !main.EditedFeatureLayer.IsWorkLayer
                && (main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon || main.EditedFeatureLayer.ShapeType == GeometryType.Polyline);
        }

        /// <summary> clicked on from menu</summary>
        public override void OnClick(System.Object sender, EventArgs e)
        {
            MergeSelectedFeatures(main.EditedFeatureLayer);
        }

        public static void MergeSelectedFeatures(FeatureLayer layer)
        {
            if (layer == null || !layer.Editing)
                return;
            
            // just use selected features to create a list
            var features = new List<FeatureRow>(layer.SelectedFeatures.ToArray());
            // With fewer than two selected features there is nothing to merge, so only a warning
            // is shown.
            if (layer.SelectedFeatures.Count < 2)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Not_enough_features_selected_, ResLibViewerStrings.Merge, 
                    icon: MessageBoxExIcon.warning);
            }
            else
            {
                // Restricts the feature table to the selected rows so the dialog lists only merge
                // candidates; the first selected feature is passed in as the initial choice.
                DataView dataViewMyView = (from p in layer.FeatureTable.AsEnumerable()
                                           where layer.SelectedFeatures.Contains((FeatureRow)p) == true
                    select p).AsDataView();
                using (var form = new SelectFeatureListTableForm(layer, dataViewMyView,
                    ResLibViewerStrings.Select_Feature_Attributes,
                    new FeatureRow[] {features[0]}, false, typeof(MergeCommand).FullName))
                {
                    if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                    {
                        // BeginUpdate is paired with EndUpdate in the finally block, so EndUpdate
                        // runs even when the merge throws.
                        layer.Main.BeginUpdate();
                        try
                        {
                            // Any open edit sketch is finished before geometries are read and
                            // features are deleted.
                            layer.Main.FinishFeatureEditSketch();

                            FeatureRow changeFeature = form.SelectedFeature;

                            // The union is computed before deleting, while every selected feature
                            // still has its geometry; e.g. with A, B and C selected and B chosen,
                            // geo is A∪B∪C, A and C are deleted, and B takes geo.
                            var geo = GetMergeGeometry(features, layer.ShapeType);

                            // now delete all important features except the change feature.
                            layer.DeleteFeatures(features.Where(f => f != changeFeature).ToArray());
                            
                            // This is a reference comparison: the geometry is assigned only when a
                            // different object was produced.
                            if (geo != changeFeature.Geometry)
                                changeFeature.Geometry = geo;

                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex, "Could not merge geometries!");
                        }
                        finally
                        {
                            layer.Main.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty sequence; features without a geometry are skipped in
        /// both branches.
        /// </summary>
        public static DGeometry GetMergeGeometry(IEnumerable<FeatureRow> features, GeometryType geometryType)
        {
            if (features == null || !features.Any())
                return null;

            DGeometry geo = null;
            // Polygon types are combined in one unary union of every feature's polygon components,
            // then converted to the requested type.
            if (geometryType == GeometryType.MultiPolygon || geometryType == GeometryType.Polygon)
            {
                var polygons = new List<DMultiPolygon>();
                foreach (var changeFeature in features)
                {
                    if (changeFeature.Geometry != null)
                        polygons.Add(changeFeature.Geometry.GetPolygonComponents());
                }
                geo = DGeometry.ToGeometryType(geometryType, GeometryOperator.ComputeUnaryUnionPolygon(ProcessInfo.NoDialog, polygons), false, false);
            }
            else
            {
                // Other types are unioned pairwise in selection order, so three lines give
                // (g1∪g2)∪g3, and the result is converted to the requested type.
                foreach (var changeFeature in features)
                {
                    if (changeFeature.Geometry != null)
                    {
                        if (geo == null)
                            geo = changeFeature.Geometry;
                        else
                            geo = GeometryOperator.ComputeUnion(geo, changeFeature.Geometry);
                    }
                }
                geo = DGeometry.ToGeometryType(geometryType, geo, false, false);
            }

            // Any polyline result has its parts connected, whichever branch produced it.
            if (geo is DPolyline polyline)
            {
                geo = polyline.ConnectLines();
            }
            
            return geo;
        }
        

    }
}
