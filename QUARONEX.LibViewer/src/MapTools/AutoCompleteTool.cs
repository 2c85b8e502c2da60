/*
 * Creates a new polygon feature that fills the empty space around a clicked point, bounded by the
 * edited layer's existing polygons. The polygons are ordered by the distance of their bounding
 * boxes from the click, and their outlines are added in batches that double in size. After each
 * batch, LinesToPolygonsHelpers tries to build the polygon that contains the click. Once one is
 * found, further outlines whose boxes meet it are added and the polygon is built once more. The
 * result becomes a new selected feature; a click inside an existing polygon, cancellation, or no
 * result adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.MapTools
{
    public sealed class AutoCompleteTool : BaseTool
    {
        /// <summary>
        /// Captured in ActivateInternal; GetStatus deactivates the tool once it stops matching the
        /// edited layer.
        /// </summary>
        private FeatureLayer layer;

        public AutoCompleteTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.AutoComplete, ResLibViewerImages.AutoComplete, arrangeable, _button, _menuItem, false,
                 "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);
            DVector2 mapPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

            List<GeometryDistance> distances = new List<GeometryDistance>();
            CoordinatePrecision cp = layer.FeatureTable.CoordinatePrecision;
            ISpatRef sr = layer.FeatureTable.DestSpatRef;
            bool zAware = layer.FeatureTable.ZAware;
            foreach (FeatureRow fr in layer)
            {
                DMultiPolygon p = fr.Geometry as DMultiPolygon;
                if (p != null)
                {
                    // A click already inside a polygon, within the duplicate-point tolerance, is
                    // refused before any building.
                    if (fr.Geometry.HitTest(mapPos, cp.PointsDuplicateTol))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.There_already_is_a_polygon_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        return;
                    }

                    // Distance to the polygon's bounding box, which is never more than the
                    // distance to the polygon itself, so it serves for ordering and as a cut-off.
                    double d = p.Extent.getMinDistanceToExtent(new Extent(mapPos, mapPos));
                    GeometryDistance gd = new GeometryDistance(p, d);
                    distances.Add(gd);
                }
            }

            // Nearest boxes come first, so early batches hold the polygons most likely to enclose
            // the click.
            distances.Sort(GeometryDistance.CompareMinDistance);

            DMultiPolygon reuslt = null;
            // The batch size doubles each pass; with 12 polygons the first pass adds 5 and the
            // second the remaining 7.
            int span = 5;

            // lines and buildExtent grow across passes, and each build uses every outline
            // collected so far.
            List<DPolyline> lines = new List<DPolyline>(span);
            Extent buildExtent = Extent.Empty;
            using (ProcessInfo.Create(out ProcessInfo pi, Text, null, null, Microsoft.Extensions.Logging.LogLevel.Trace))
            using (IProgressBar pb = pi.Pbc?.Create(Text, ProgressStyle.MarqueeAutomatic))
            {
                for (int i = 0; i < distances.Count;)
                {
                    try
                    {
                        // Cancellation between passes returns without a message.
                        pi.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }

                    // Takes the next batch, capped by the polygons that remain.
                    int actSpan = Math.Min(span, distances.Count - i);
                    span *= 2;
                    for (int j = 0; j < actSpan; j++)
                    {
                        DPolyline line = distances[i].Geometry.ToPolyline(false, false);
                        buildExtent.Include(line.Extent);
                        lines.Add(line);
                        i++;
                    }

                    try
                    {
                        // A second build runs only when the first one found a polygon and added
                        // more outlines; otherwise count stays 0 and y is pushed past the loop
                        // bound.
                        for (int y = 0; y < 2; y++)
                        {
                            // Rebuilt from the whole lines list on every build, so outlines added
                            // after the first build are included in the second.
                            List<DLine> l = SplitInfo.GetSplittedLines(pi, lines, true, buildExtent);

                            PointSpatialIndex<LinesToPolygonsHelpers.PointEntry> psi =
                                LinesToPolygonsHelpers.CreatePointSpatialIndex(buildExtent, cp.PointsDuplicateTol, l);
                            ExtentSpatialIndex<DLine> edi = LinesToPolygonsHelpers.CreateExtentSpatialIndex(buildExtent, cp.PointsDuplicateTol, l);

                            // Null means no polygon closed around the click with the outlines
                            // gathered so far.
                            reuslt = LinesToPolygonsHelpers.GetPolygon(pi, cp, sr, zAware, mapPos, edi, psi);
                            int count = 0;
                            if (reuslt != null && y == 0)
                            {
                                Extent extent = reuslt.Extent;
                                // The distance from the click to the farthest corner of the found
                                // polygon's box; e.g. corners at 3, 4, 5 and 5 units give a
                                // maxDist of 5.
                                double maxDist = extent.getCorners().Max(c => (c - mapPos).Length());
                                // Continues from i, so outlines taken here are not added again by
                                // the next batch; because the list is sorted, the loop can stop at
                                // the first polygon beyond maxDist.
                                for (; i < distances.Count; i++)
                                {
                                    GeometryDistance gd = distances[i];
                                    if (gd.MinDistance > maxDist)
                                    {
                                        break;
                                    }

                                    pi.ThrowIfCancellationRequested();

                                    // Only polygons whose boxes meet the found polygon's box can
                                    // bound it, so only those outlines are added.
                                    if (Extent.Intersects(extent, gd.Geometry.Extent))
                                    {
                                        DPolyline line = gd.Geometry.ToPolyline(false, false);
                                        buildExtent.Include(line.Extent);
                                        lines.Add(line);
                                        count++;
                                    }
                                }
                            }

                            if (count == 0)
                            {
                                y++;
                            }
                        }

                        // A polygon ends the search; otherwise the next, larger batch is added,
                        // and running out of polygons leaves the result null.
                        if (reuslt != null)
                        {
                            break;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }

            if (reuslt != null)
            {
                FeatureRow fr = null;
                main.BeginUpdate();
                try
                {
                    // The setting clears the edited layer's selection, every layer's selection, or
                    // nothing before the feature is created.
                    if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature == ClearSelectionBeforeSketch.EditedLayer)
                    {
                        layer.ClearFeatureSelection();
                    }
                    else if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature == ClearSelectionBeforeSketch.AllLayers)
                    {
                        main.ClearFeatureSelection();
                    }

                    // A null row means no feature was created, so geometry, selection and refresh
                    // are skipped.
                    fr = layer.CreateAndAttachNewFeature(true);
                    if (fr != null)
                    {
                        fr.Geometry = reuslt;
                        layer.SetFeatureSelection(true, false, fr);
                        main.RefreshMapsIfNeeded(layer, layer.UsedDrawPhasesEx);
                        main.RefreshMaps(MapRefresh.Graphics);
                    }
                }
                catch (Exception exp)
                {
                    GlobalLog.LogError(exp);
                }
                finally
                {
                    main.EndUpdate();
                }

                // Opened after EndUpdate, only for a row that is still valid, when the setting
                // asks for it or Alt is held.
                if (fr != null && fr.IsValid() && (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed()))
                {
                    main.EditedFeatureLayer.ShowAttributesForm(fr);
                }
            }
            else
            {
                // Reached when the layer has no polygons or none of them enclosed the click.
                MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
        }

        protected override void ActivateInternal()
        {
            layer = main.EditedFeatureLayer;
            base.ActivateInternal();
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
            if (layer == null || !layer.Editing || main.EditedFeatureLayer != layer)
            {
                Deactivate();
            }

            // Enabled only for an editing, non-Z-aware MultiPolygon layer that also allows
            // creating features.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures &&
                      !main.EditedFeatureLayer.ZAware && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon;
        }

        /// <summary>
        /// Pairs a polygon with its bounding-box distance from the click, so the candidates can be
        /// sorted.
        /// </summary>
        private class GeometryDistance
        {
            public readonly DGeometry Geometry;
            public readonly double MinDistance;

            public GeometryDistance(DGeometry geometry, double minDistance)
            {
                Geometry = geometry;
                MinDistance = minDistance;
            }

            /// <summary>
            /// Orders by ascending distance; equal distances compare as equal.
            /// </summary>
            public static int CompareMinDistance(GeometryDistance a, GeometryDistance b)
            {
                return a.MinDistance.CompareTo(b.MinDistance);
            }
        }
    }
}
