/*
 * Merges the selected features of the edited layer into the largest of them. The feature with the
 * greatest polygon area or polyline length keeps its attributes and receives the union computed by
 * MergeCommand.GetMergeGeometry. The other selected features are deleted. Unlike MergeCommand, no
 * dialog is shown. GetStatus allows the command only on edited, non-Z-aware, deletable, non-work
 * layers of multipolygon or polyline shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>a command to merge selections to the bigger one of the main, editable layer.</summary>
    [ToolboxItem(false)]
    public class MergeToBiggerCommand : ButtonBaseCommand
    {
        public MergeToBiggerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) 
            : base(_main, ResLibViewerStrings.MergeToBigger, ResLibViewerImages.mergeToBigger, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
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
            // Fewer than two selected features show a warning and return before BeginUpdate, so no
            // update bracket is opened.
            if (layer.SelectedFeatures.Count < 2)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Not_enough_features_selected_, ResLibViewerStrings.Merge, 
                    icon: MessageBoxExIcon.warning);
                return;
            }

            double biggestSize = 0d;
            FeatureRow biggestFeature = null;

            layer.Main.BeginUpdate();
            try
            {
                layer.Main.FinishFeatureEditSketch();

                foreach (var feature in features)
                {
                    // double.MinValue marks features without a geometry or of another geometry
                    // type, so they can never be chosen.
                    var size = double.MinValue;

                    if (feature.Geometry != null)
                    {
                        // Area is made non-negative before comparing; e.g. polygon areas 5, -8 and
                        // 3 give sizes 5, 8 and 3, so the second feature wins.
                        if (feature.Geometry is DMultiPolygon mp)
                            size = Math.Abs(mp.Area);
                        else if (feature.Geometry is DPolyline pl)
                            size = pl.TotalLength;
                    }

                    // Strictly greater: on a tie the first feature wins, and size 0 never wins,
                    // since biggestSize starts at 0.
                    if (size > biggestSize)
                    {
                        biggestSize = size;
                        biggestFeature = feature;
                    }
                }

                // When no feature has a positive size, this exception is caught below and logged,
                // and it is thrown before any feature is deleted.
                if (biggestFeature == null)
                    throw new Exception("No biggest feature found.");
                
                // The union covers all selected features, including the biggest one.
                var geo = MergeCommand.GetMergeGeometry(features, layer.ShapeType);

                // now delete all important features except the change feature.
                layer.DeleteFeatures(features.Where(f => f != biggestFeature).ToArray());
                
                // This is a reference comparison: the geometry is assigned only when a different
                // object was produced.
                if (geo != biggestFeature.Geometry)
                    biggestFeature.Geometry = geo;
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
