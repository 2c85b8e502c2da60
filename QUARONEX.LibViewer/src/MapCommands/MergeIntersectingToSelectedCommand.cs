/*
 * Merges into the single selected feature of the edited layer every other feature of that layer
 * whose geometry overlaps it. Those features are deleted, and the selected feature receives the
 * union. GetStatus applies the same conditions as the other merge commands: the layer is being
 * edited, is not Z-aware, allows deletion, is not a work layer, and holds multipolygons or
 * polylines.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class MergeIntersectingToSelectedCommand : ButtonBaseCommand
    {
        public MergeIntersectingToSelectedCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) 
            : base(_main, ResLibViewerStrings.Merge_Intersecting_Features_to_Selected, ResLibViewerImages.MergeIntersecting, arrangeable, _button, _menuItem, true, 
                "AdvancedFeatureEditTools")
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
            var layer = main.EditedFeatureLayer;
            if (layer == null || !layer.Editing)
                return;

            // Exactly one selected feature is required; zero or several selected features only
            // show a warning.
            if (layer.SelectedFeatures.Count != 1)
            {
                MessageBoxEx.Show(ResLibViewerStrings.One_feature_has_to_be_selected_, ResLibViewerStrings.Merge, 
                    icon: MessageBoxExIcon.warning);
                return;
            }

            var changeFeature = layer.SelectedFeatures.GetFirst();
            var geo = changeFeature.Geometry;
            // geo stays the original geometry for the overlap tests while resultGeo accumulates
            // the unions, so a feature that overlaps only another merged feature, and not the
            // selected one, is not included.
            var resultGeo = geo;
            
            layer.Main.BeginUpdate();
            try
            {
                layer.Main.FinishFeatureEditSketch();

                // The loop runs over an array snapshot of the layer, so deleting features inside
                // it does not change what is enumerated.
                foreach (var feature in layer.ToArray())
                {
                    if (feature != changeFeature && GeometryOperator.Overlaps(feature.Geometry, geo))
                    {
                        // Each union is converted back to the layer's shape type before the next
                        // feature is tested, and each merged feature is deleted at once.
                        resultGeo = DGeometry.ToGeometryType(layer.ShapeType, 
                            GeometryOperator.ComputeUnion(resultGeo, feature.Geometry), false, false);
                        layer.DeleteFeatures(new []{feature});
                    }
                }

                if (resultGeo is DPolyline polyline)
                {
                    resultGeo = polyline.ConnectLines();
                }

                // When resultGeo is still the original geometry object, the assignment is skipped.
                if (resultGeo != geo)
                    changeFeature.Geometry = resultGeo;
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
