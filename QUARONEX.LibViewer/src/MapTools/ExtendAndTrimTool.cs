/*
 * Trims or extends lines of the edited polyline layer against a marked target line. A right click
 * marks as the target the line part nearest the cursor in any fully checked layer. While a target
 * is marked, mouse moves preview the result for the line under the cursor and a left click applies
 * it, deleting the feature when nothing is left. Without a target, mouse moves highlight the line
 * a right click would mark. The three graphic elements join the map graphics on activation and are
 * removed and emptied on deactivation.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Immutable;
using System.Linq;
using LibGoModule = QUARONEX.LibGo;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public sealed partial class ExtendAndTrimTool : BaseTool
    {
        /// <summary>
        /// Captured from the edited layer at activation; GetStatus deactivates the tool once it no
        /// longer matches.
        /// </summary>
        private FeatureLayer layer;
        /// <summary>
        /// Holds the marked target line; a DLine here switches clicks and mouse moves from picking
        /// to trimming.
        /// </summary>
        private readonly ShapeElement markedSplitLineElement;
        private readonly ShapeElement hoverSplitLineElement;
        private readonly ShapeElement previewGeometryElement;
        /// <summary>
        /// Last mouse position in map coordinates, null until the first move; the key handlers
        /// reuse it to refresh hover and preview.
        /// </summary>
        private DVector2? lastMouseMovePos;

        public ExtendAndTrimTool(MapViewerManager _main,
          bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
          : base(_main, ResLibViewerStrings.Extend_And_Trim, ResLibViewerImages.ExtendAndTrimTool,
                 arrangeable, _button, _menuItem, false, "AdvancedFeatureEditTools")
        {
            this.Category = ResLibViewerStrings.Feature_Editing;

            this.markedSplitLineElement = new ShapeElement("SplitLine", null, this.main.FeatureEditingSettings.SketchLineSymbology);
            this.hoverSplitLineElement = new ShapeElement("HoverSplitLine", null, this.main.FeatureEditingSettings.HelpLineSnapSymbology);
            this.previewGeometryElement = new ShapeElement("ExtendTrimPreview", null, this.main.FeatureEditingSettings.CombinedCutSymbology);
        }

        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// With getActualFirstSplit true, the entries are read in order until one has a positive s;
        /// with false, only the first entry is tested. On false, secInfo holds the last entry read,
        /// or a default when there are none.
        /// </summary>
        private static bool tryGetFirstSplit(SplitInfo splitInfoTestLine, bool getActualFirstSplit,
          out SplitInfo.SecInfo secInfo)
        {
            secInfo = new SplitInfo.SecInfo();

            if (splitInfoTestLine.SplitCount > 0)
            {
                for (int i = 0; i < splitInfoTestLine.SplitCount; i++)
                {
                    secInfo = splitInfoTestLine.getSecInfo(i);

                    if (secInfo.s > 0)
                    {
                        return true;
                    }

                    if (!getActualFirstSplit)
                    {
                        break;
                    }
                }
            }

            return false;
        }

        private (LibGoModule.Data.Feature.FeatureRow feature, DLine line) getSplitLine(MapControl mapControl, DVector2 pos)
        {
            // Takes the combined check states when the multi cursor is shown, otherwise this
            // control's own; only fully checked layers are searched.
            ILayerCheckStateProvider layerNodeStates = (mapControl.Main.ShowMultiCursor ?
              mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates);

            foreach (FeatureLayer layer in mapControl.Main.FeatureLayers)
            {
                if (layerNodeStates.IsFullyChecked(layer))
                {
                    // The first feature, in layer order and then GetFeatures order, that has a
                    // segment in reach wins.
                    foreach (LibGoModule.Data.Feature.FeatureRow feature in layer.GetFeatures(mapControl.MapInfo, pos, this.main.FeatureEditingSettings.SnapDistPixel))
                    {
                        DPolyline polyline = feature.Geometry?.ToPolyline(false, false);

                        if (polyline != null)
                        {
                            // Reach in map units is the pixel snap distance times MinCellSize, for
                            // example 10 and 0.5 give 5. The whole line part holding that segment
                            // is returned.
                            SegmentId? id = polyline.getNearestSegment(pos, this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out _,
                              out _, out _);

                            if (id.HasValue)
                            {
                                DLine line = polyline.Lines[id.Value.exteriorId];

                                return (feature, line);
                            }
                        }
                    }
                }
            }

            return (null, null);
        }

        /// <summary>
        /// Trims or extends the edited layer's line nearest pos (within dist) at targetLine. When the
        /// line crosses targetLine, the piece holding pos between the crossings around it (or a line
        /// end) is cut away; with nothing left the geometry is null, so the caller deletes the
        /// feature. Otherwise the line end nearer to pos is extended along its end segment to the
        /// first crossing with targetLine in front of it. Returns (null, null) when no line is near
        /// pos or nothing can be done. The preview and the click get the same result; the caller
        /// applies it.
        /// </summary>
        private (LibGoModule.Data.Feature.FeatureRow feature, DGeometry geom) getNewGeometry(DLine targetLine, DVector2 pos, double dist, bool preview)
        {
            if (this.layer?.FeatureTable == null)
            {
                return (null, null);
            }
            // Square of half-width dist around pos: pos (100, 50) and dist 5 give the extent from
            // (95, 45) to (105, 55).
            var hitExtent = new Extent(new DVector2(pos.X - dist, pos.Y - dist), new DVector2(pos.X + dist, pos.Y + dist));
            foreach (LibGoModule.Data.Feature.FeatureRow feature in this.layer.FeatureTable.GetFeatures(hitExtent))
            {
                if (feature.Geometry is not DPolyline polyline)
                {
                    continue;
                }
                // Only the first line part found within dist is changed; factor places the click
                // on its nearest segment.
                SegmentId? id = polyline.getNearestSegment(pos, dist, out _, out _, out double factor);
                if (!id.HasValue)
                {
                    continue;
                }
                DLine line = polyline.Lines[id.Value.exteriorId];
                // The target line itself, compared point by point, is never trimmed against
                // itself.
                if (line.Points.SequenceEqual(targetLine.Points))
                {
                    continue;
                }

                var lineSplits = new SplitInfo(line);
                // Fills lineSplits with this part's crossings of the target; any crossing means
                // trimming, none means extending.
                SplitInfo.ComputeIntersections(lineSplits, new SplitInfo(targetLine));
                var pieces = new System.Collections.Generic.List<DLine>();
                if (lineSplits.SplitCount > 0)
                {
                    // Trim: positions along the line are segment index plus the factor on it.
                    double click = id.Value.segmentId + factor;
                    // lower and upper close in on the nearest crossings on each side of the click,
                    // and a crossing exactly at the click is ignored. With 5 points, a click at
                    // 1.5 and crossings at 0.8 and 3.2 keep the pieces 0 to 0.8 and 3.2 to 4.
                    double lower = 0, upper = line.PointCount - 1;
                    foreach (SplitInfo.SecInfo sec in lineSplits.Intersections)
                    {
                        double at = sec.idx + sec.s;
                        if (at < click && at > lower)
                            lower = at;
                        else if (at > click && at < upper)
                            upper = at;
                    }
                    // Without a crossing before the click, lower stays 0 and addPiece adds no
                    // start piece; the end piece behaves the same way when no crossing lies after
                    // the click.
                    addPiece(pieces, line, 0, lower);
                    addPiece(pieces, line, upper, line.PointCount - 1);
                }
                else
                {
                    // Extend the end nearer to pos along its end segment.
                    bool atStart = (line.StartPoint - pos).Length() < (line.EndPoint - pos).Length();
                    // Equal distances pick the end point; the line needs at least two points here.
                    DVector2 end = atStart ? line.StartPoint : line.EndPoint;
                    DVector2 before = atStart ? line.Points[1] : line.Points[line.PointCount - 2];
                    DVector2 dir = DVector2.Normalize(end - before);
                    // One unit past the farthest corner of the target's extent, so the ray reaches
                    // any crossing in front of the end: an end with corners up to 30 away gives
                    // 31.
                    double reach = targetLine.Extent.getCorners().Max(c => (c - end).Length()) + 1;
                    var ray = new DLine(System.Collections.Immutable.ImmutableArray.Create(end, end + dir * reach), line.SpatRef);
                    var raySplits = new SplitInfo(ray);
                    SplitInfo.ComputeIntersections(raySplits, new SplitInfo(targetLine));
                    // A missing crossing ends the whole search with (null, null), without trying
                    // further features.
                    if (!tryGetFirstSplit(raySplits, true, out SplitInfo.SecInfo hit))
                    {
                        return (null, null);
                    }
                    var points = atStart ? line.Points.Insert(0, hit.pos) : line.Points.Add(hit.pos);
                    pieces.Add(new DLine(points, line.SpatRef));
                }

                var lines = new System.Collections.Generic.List<DLine>();
                // The changed part is replaced in place by its pieces; the other parts keep their
                // order.
                for (int i = 0; i < polyline.Lines.Length; i++)
                {
                    if (i == id.Value.exteriorId)
                        lines.AddRange(pieces);
                    else
                        lines.Add(polyline.Lines[i]);
                }
                return (feature, lines.Count == 0 ? null : DPolyline.Create(lines.ToImmutableArray()));
            }
            return (null, null);
        }

        /// <summary>
        /// Adds the part of line between the positions from and to (segment index plus factor), when
        /// it is longer than a point.
        /// </summary>
        private static void addPiece(System.Collections.Generic.List<DLine> pieces, DLine line, double from, double to)
        {
            if (to - from <= 0)
            {
                return;
            }
            var points = System.Collections.Immutable.ImmutableArray.CreateBuilder<DVector2>();
            points.Add(pointAt(line, from));
            // Copies the vertices strictly between from and to: from 0.8 to 3.2 copies indices 1
            // to 3 between the interpolated ends.
            for (int i = (int)Math.Floor(from) + 1; i < to; i++)
            {
                points.Add(line.Points[i]);
            }
            points.Add(pointAt(line, to));
            // A two-point piece is kept only when its ends differ, so no zero-length stub is
            // added.
            if (points[0] != points[points.Count - 1] || points.Count > 2)
            {
                pieces.Add(new DLine(points.ToImmutable(), line.SpatRef));
            }
        }

        private static DVector2 pointAt(DLine line, double at)
        {
            // Clamped so that the last vertex position works: with 5 points, 4 gives segment 3 at
            // factor 1, which is the last point, and 2.25 lies a quarter of the way from point 2
            // to point 3.
            int segment = Math.Min((int)at, line.PointCount - 2);
            return line.Points[segment] + (line.Points[segment + 1] - line.Points[segment]) * (at - segment);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // Drawing stays suspended for the whole handler and is resumed in finally, even if an
            // edit throws.
            this.main.SuspendDrawing();
            try
            {
                base.OnMouseDown(mapControl, e);

                DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                if (e.Button == MouseButtons.Right)
                {
                    // A right click with no line under the cursor clears the target; the hover
                    // highlight is dropped because the marked line now shows it.
                    var (_, targetLine) = this.getSplitLine(mapControl, pos);

                    this.markedSplitLineElement.geometry = targetLine;
                    this.hoverSplitLineElement.geometry = null;
                }
                else if (e.Button == MouseButtons.Left)
                {
                    if (this.markedSplitLineElement.geometry is DLine targetLine)
                    {
                        // Uses the same reach as the preview, so the click applies what the
                        // preview showed.
                        double distPix = this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;

                        var (feature, geom) = this.getNewGeometry(targetLine, pos, distPix, false);
                        if (feature != null)
                        {
                            this.main.BeginUpdate();
                            try
                            {
                                if (geom is null)
                                {
                                    // A null geometry means nothing of the line is left.
                                    this.layer.DeleteFeatures(new[] { feature });
                                }
                                else
                                {
                                    feature.Geometry = geom;
                                }
                            }
                            finally
                            {
                                this.main.EndUpdate();
                            }
                        }

                        // The target stays marked for further clicks; the preview returns on the
                        // next mouse move.
                        this.previewGeometryElement.geometry = null;
                    }
                }

                this.main.RefreshMaps(MapRefresh.Graphics);
            }
            finally
            {
                this.main.ResumeDrawing();
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseMove(mapControl, e);

            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

            this.CheckMouseMove(mapControl, pos);
        }

        private void CheckMouseMove(MapControl mapControl, DVector2 pos)
        {
            this.lastMouseMovePos = pos;
            // Cleared first so that stale graphics vanish when nothing is found at pos.
            this.previewGeometryElement.geometry = null;
            this.hoverSplitLineElement.geometry = null;

            if (this.markedSplitLineElement.geometry is DLine targetLine)
            {
                double distPix = this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;

                // compute preview
                var (feature, geom) = this.getNewGeometry(targetLine, pos, distPix, true);

                if (feature != null)
                {
                    this.previewGeometryElement.geometry = geom;
                }
            }
            else
            {
                var (_, targetLine2) = this.getSplitLine(mapControl, pos);

                this.hoverSplitLineElement.geometry = targetLine2;
            }

            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseLeave(MapControl mapControl, EventArgs e)
        {
            base.OnMouseLeave(mapControl, e);

            this.hoverSplitLineElement.geometry = null;
            this.previewGeometryElement.geometry = null;

            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        protected override void ActivateInternal()
        {
            this.layer = this.main.EditedFeatureLayer;

            this.main.GraphicElements.Add(this.markedSplitLineElement);
            this.main.GraphicElements.Add(this.hoverSplitLineElement);
            this.main.GraphicElements.Add(this.previewGeometryElement);

            base.ActivateInternal();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            this.main.GraphicElements.Remove(this.markedSplitLineElement);
            this.main.GraphicElements.Remove(this.hoverSplitLineElement);
            this.main.GraphicElements.Remove(this.previewGeometryElement);

            // Emptying the marked target means a later activation starts by picking a new one.
            this.markedSplitLineElement.geometry = null;
            this.hoverSplitLineElement.geometry = null;
            this.previewGeometryElement.geometry = null;
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // A single FeatureLayer might have been selected, but we use the layer selected in EditTools, the target of the splits
            if (e.KeyCode == Keys.Delete && this.layer.SelectedFeatures.Count > 0)
            {
                // Delete is consumed whenever features are selected, even when the layer does not
                // allow deleting.
                e.Handled = true;

                if (this.layer.AllowDeleteFeatures)
                {
                    this.layer.AskAndDeleteFeatures(this.layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);

                // Refreshes hover and preview at the last mouse position after the base has
                // handled the key, without waiting for a mouse move.
                if (this.lastMouseMovePos.HasValue && mapControl != null)
                {
                    this.CheckMouseMove(mapControl, this.lastMouseMovePos.Value);
                }
            }
        }

        public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
        {
            base.OnKeyUp(mapControl, e);

            if (this.lastMouseMovePos.HasValue && mapControl != null)
            {
                this.CheckMouseMove(mapControl, this.lastMouseMovePos.Value);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // Deactivates once the captured layer is gone, stops editing or is replaced as the
            // edited layer.
            if ((this.layer == null) || !this.layer.Editing ||
              this.main.EditedFeatureLayer != this.layer)
            {
                this.Deactivate();
            }

            // Enabled only for an editing, non-Z-aware polyline layer that allows new features.
            enabled = enabled && (this.main.EditedFeatureLayer != null) && this.main.EditedFeatureLayer.Editing
               && this.main.EditedFeatureLayer.AllowCreateFeatures && !this.main.EditedFeatureLayer.ZAware
               && this.main.EditedFeatureLayer.ShapeType == LibGoModule.Vector.GeometryType.Polyline;
        }
    }
}
