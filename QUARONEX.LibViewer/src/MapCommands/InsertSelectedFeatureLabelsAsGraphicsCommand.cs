/*
 * Turns the labels of selected features into editable text graphics. Each feature layer qualifies
 * only when it shows labels, has a label expression and has selected features. For each such layer
 * a group layer named "Labels_" plus the layer name is built, holding one text graphic per label
 * point of each selected feature. All non-empty groups are then added to the viewer in a single
 * call. When label adjustment is on in the viewing settings, geometries are first clipped to the
 * current map extent, so label points are computed on the visible part only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using static QUARONEX.LibGo.Drawing.Vector.Symbology;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class InsertSelectedFeatureLabelsAsGraphicsCommand : ButtonBaseCommand 
    { 
        public InsertSelectedFeatureLabelsAsGraphicsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
            ToolStripMenuItem _menuItem, params string[] requiredExtensions)
        : base(_main, ResLibViewerStrings.FeatureLabelsToGraphics, ResLibViewerImages.FeatureLabelToGraphics, arrangeable,
            _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary> clicked on from menu</summary>
        public override void OnClick(System.Object sender, EventArgs e)
        {            
            InsertSelectedFeaturesAsGraphics();            
        }        

        private void InsertSelectedFeaturesAsGraphics()
        {
            // Stays null unless label adjustment is enabled and a map control is found; null means
            // geometries are used unclipped.
            DEnvelope adjustExtent = null;
            if (main.ViewingSettings.AdjustLabels)
            {
                var mc = main.GetActiveOrFirstLinkedMapControl();
                if (mc != null)
                    adjustExtent = new DEnvelope(mc.MapInfo.Extent, main.SpatialReference);
            }

            var graphicsLayers = new List<GraphicsGroupLayer>();

            foreach (var l in main.FeatureLayers)
            {
                if (l.Symbology.ShowLabel &&  !string.IsNullOrEmpty(l.LabelExpression) && l.SelectedFeatures.Count > 0)
                {
                    var labels = new GraphicsGroupLayer(main, "Labels_" + l.Name);

                    foreach (var f in l.SelectedFeatures)
                    {
                        if (f.Geometry != null)
                        {
                            var label = l.GetFeatureLabel(f);
                            if (!string.IsNullOrEmpty(label))
                            {
                                var geometry = f.Geometry;

                                if (adjustExtent != null)
                                {
                                    // The extent test skips the intersection for features lying
                                    // wholly outside the view; when the intersection returns null,
                                    // the full geometry is kept.
                                    if (Extent.Intersects(adjustExtent.Extent, geometry.Extent))
                                    {
                                        var intGeo = GeometryOperator.ComputeIntersection(geometry, adjustExtent);
                                        if (intGeo != null)
                                            geometry = intGeo;                                       
                                    }
                                }

                                var symbology = l.getSymbology(f);
                                // Features whose symbology has empty labeling produce no graphics
                                // at all.
                                if (!symbology.Labeling.IsEmpty)
                                {
                                    if (l.LabelPlacementMode == LabelPlacementMode.AlongLines)
                                    {
                                        // Along-lines placement yields points with an angle; for
                                        // points with a non-null area, the copied labeling is
                                        // rotated to that angle and centered on the point,
                                        // otherwise the copy is used unchanged.
                                        foreach (var labelPoint1 in geometry.EnumerateRotatedLabelPoints(l.OneLabelPerFeature, 0f))
                                        {
                                            // A fresh copy is taken per label point because this
                                            // branch rewrites its Labeling with that point's own
                                            // angle.
                                            var symbology1 = symbology.CreateCopy();

                                            if (labelPoint1.area != null)
                                            {
                                                var ls = LabelingSettings.Create(symbology1.Labeling);
                                                ls.Alignment = ContentAlignment.MiddleCenter;
                                                ls.Rotation = labelPoint1.angle;
                                                symbology1.Labeling = ls.GetLabeling();
                                            }

                                            var graphics = new TextLayer(this.main, label, new DPoint(labelPoint1.point, main.SpatialReference), symbology1);
                                            graphics.Text = label;
                                            labels.SubNodes.Add(graphics);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var labelPoint1 in geometry.EnumerateLabelPoints(l.OneLabelPerFeature, 0f))
                                        {
                                            var symbology1 = symbology.CreateCopy();

                                            var graphics = new TextLayer(this.main, label, new DPoint(labelPoint1.point, main.SpatialReference), symbology1);
                                            graphics.Text = label;
                                            labels.SubNodes.Add(graphics);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Groups left empty are dropped, e.g. when every selected feature lacks a
                    // geometry or a label text.
                    if (labels.SubNodes.Count > 0)
                        graphicsLayers.Add(labels);
                }
            }

            // The no-selection warning also appears when features are selected but none of them
            // produced a label graphic.
            if (graphicsLayers.Count > 0)
            {
                main.AddGraphicsLayers(graphicsLayers.ToArray());                
            }
            else
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, this.Text, icon: MessageBoxExIcon.warning);
        }
    }
}
