/*
 * Replaces the heights of the selected features in the layer being edited with heights sampled
 * from the loaded DEM layers. OnClick first requires a selection and a DEM, giving the user one
 * chance to pick a DEM. It then commits any open sketch and walks a snapshot of the selection
 * inside BeginUpdate/EndUpdate and a cancellable process with a marquee bar. Each live feature
 * gets a new geometry built by CreateWithDemHeight. That public static method rebuilds points,
 * multipoints, polylines, multipolygons and geometry collections using heights from
 * main.GetPointHeight or GetPointHeights, passing the editing settings' default height and adding
 * a vertical offset to each height.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.MapCommands
{
  public  class VertexHeightsToDemCommand : ButtonBaseCommand
    {
        public VertexHeightsToDemCommand(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.VertexHeightsToDEM,
                ResLibViewerImages.vertex_height_dem, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // The command writes Z values, so it is enabled only while a layer is in an edit
            // session and that layer is Z aware.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                && main.EditedFeatureLayer.ZAware;
        }
        public override void OnClick(object sender, EventArgs e)
        {
            if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count  == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text,
                      MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return;
            }
            if (!main.HasDemLayersLoaded)
            {
                    // The check is repeated after ConfirmDemLayerSet because that call can still
                    // leave no DEM loaded, and then the command stops with a warning.
                    main.ConfirmDemLayerSet();
                    if (!main.HasDemLayersLoaded)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Select_DEM_first, Text,
                              MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                
            }
              
            // BeginUpdate is paired with EndUpdate in the finally block, so the update is ended
            // even when CreateWithDemHeight throws partway through the selection.
            main.BeginUpdate();
            try
            {
                // Runs before the selection is read, so any open edit sketch is closed before the
                // geometries are rewritten.
                main.FinishFeatureEditSketch();

                using (ProcessInfo.Create(out ProcessInfo _s, Text,
                    true, null, null, LogLevel.Trace, null))
                {
                    using (var bar = _s.Pbc?.Create(Text, ProgressStyle.Marquee))
                    {
                        // The selection is copied to an array so the loop does not enumerate the
                        // live selection while Geometry is being reassigned.
                        FeatureRow[] selectedFeatureRows = main.EditedFeatureLayer.SelectedFeatures.ToArray();
                        // process selected features
                        double processedCount = 0;
                        // Doubles make the progress a fraction. With 10 features, the third
                        // processed feature reports 2 / 10 = 0.2, because progress is reported
                        // before the increment takes effect.
                        double totalCount = selectedFeatureRows.Length;
                      
                        foreach (FeatureRow selectedFeature in selectedFeatureRows)
                        {
                           
                            // Deleted and detached rows are skipped and do not advance the
                            // progress count.
                            if (selectedFeature.RowState != System.Data.DataRowState.Deleted && 
                                selectedFeature.RowState != System.Data.DataRowState.Detached)
                            {
                                bar?.SetProgress(processedCount++ / totalCount);
                                selectedFeature.Geometry
                                 = CreateWithDemHeight(selectedFeature.Geometry, main, 0d);
                            }

                            // Cancellation is checked only after each feature. Features already
                            // processed keep their new heights.
                            if (_s.Canceled)
                                break;
                        }
                    }
                }
            }
            finally
            {
                main.EndUpdate();
            }
        }

        /// <summary>
        /// verticalOffset is added to every sampled height, and OnClick passes 0. Types not matched
        /// below throw NotSupportedException.
        /// </summary>
        public static DGeometry CreateWithDemHeight(DGeometry intputGeometry, MapViewerManager main, double verticalOffset)
        {
            if (intputGeometry is DPoint point)
            {
                // X, Y and the spatial reference are kept. Only Z becomes the sampled height plus
                // the offset.
                return new DPoint(point.X, point.Y, main.GetPointHeight(point.Vec2, main.FeatureEditingSettings.DefaultHeight) + verticalOffset, point.SpatRef);
            }

            if (intputGeometry is DMultiPoint multiPoint)
            {
                // Convert points array to ImmutableArray<DVector2>
                var points = new List<DVector2>(multiPoint.AllPoints).ToImmutableArray();
                var heights = main.GetPointHeights(points, main.FeatureEditingSettings.DefaultHeight);
                // The Select pass is skipped when the offset is zero. With an offset of 2, heights
                // 10 and 12 become 12 and 14.
                if (verticalOffset != 0d)
                    heights = heights.Select(p => p + verticalOffset).ToImmutableArray();

                return new DMultiPoint(points, heights, multiPoint.SpatRef);
            }

            if (intputGeometry is DPolyline polyline)
            {
                List<DLine> polylinesList = new List<DLine>();
                // Each part is sampled separately. The new DLine takes the polyline's spatial
                // reference, not the part's own.
                foreach (var line in polyline.Lines)
                {
                    var heights = main.GetPointHeights(line.Points, main.FeatureEditingSettings.DefaultHeight);
                    if (verticalOffset != 0d)
                        heights = heights.Select(p => p + verticalOffset).ToImmutableArray();
                    polylinesList.Add(new DLine(line.Points, heights, polyline.SpatRef));
                }
                return new DPolyline(polylinesList.ToImmutableArray());
               
            }

            if (intputGeometry is DMultiPolygon multiPolygon)
            {
                var newPolygons = new List<DSinglePolygon>();
                foreach (var polygon in multiPolygon.Polygons)
                {
                    List<DRing> polygonRingsList = new List<DRing>();
                    // Holes are processed before the exterior ring, but the rebuilt polygon is
                    // still assembled with the exterior ring first and the holes second.
                    foreach(var polygonRing in polygon.InRings)
                    {
                        var inRingHeights =
                            main.GetPointHeights(polygonRing.Points, main.FeatureEditingSettings.DefaultHeight);
                        if (verticalOffset != 0d)
                            inRingHeights = inRingHeights.Select(p => p + verticalOffset).ToImmutableArray();
                        polygonRingsList.Add(new DRing(polygonRing.Points, inRingHeights, multiPolygon.SpatRef));
                    }
                    var exRingHeights 
                        = main.GetPointHeights(polygon.ExRing.Points, main.FeatureEditingSettings.DefaultHeight);
                    if (verticalOffset != 0d)
                        exRingHeights = exRingHeights.Select(p => p + verticalOffset).ToImmutableArray();
                    var newExRing = new DRing(polygon.ExRing.Points, exRingHeights, multiPolygon.SpatRef);

                    newPolygons.Add(new DSinglePolygon(newExRing, polygonRingsList.ToImmutableArray()));
                }

                return new DMultiPolygon(newPolygons.ToImmutableArray());
            }


            // Members are converted recursively, so nested collections work. One unsupported
            // member makes the whole call throw.
            if (intputGeometry is DGeometryCollection collection)
            {
                var newGeometriesList = new List<DGeometry>();
                foreach (var geom in collection.Geometries)
                {
                    newGeometriesList.Add(
                        CreateWithDemHeight(geom, main, verticalOffset));
                }
                return new DGeometryCollection(newGeometriesList.ToImmutableArray(), collection.SpatRef, true);
            }

            // In OnClick this exception leaves the loop, and features converted before it keep
            // their new geometry.
            throw new NotSupportedException();
        }
        
    }
}
