/*
 * Places map labels as rotated rectangles in map units and keeps the accepted ones in PlacedLabels
 * for overlap tests and for drawing. The public TryAddLabel overloads and TryAddLabelsAlongLines
 * each turn a Labeling into a GdiLabeling at the requested DPI and measure the text. They build
 * the label's closed corner ring with determineRing or the reusable RingComputer, then hand one
 * anchor at a time to tryAddLabel. tryAddLabel tries the anchor and, when shifting is allowed,
 * offsets from possibleLabelPointShifts nearest first, keeping the first candidate that touches
 * labelExtent, stays inside a checked containment polygon and, while overlaps are prevented, meets
 * no placed label. When useSpatialIndex is positive, placed labels also go into a lazily built
 * spatial index that overlap queries use.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace QUARONEX.LibViewer.Rendering
{
    public partial class LabelManager
    {
        /// <summary>
        /// Yields the integer offsets on each square ring at Chebyshev distance radius, for radius
        /// 1 to maxShift: the four axis points, eight points per i below radius, then the four
        /// diagonals, 8·radius offsets per ring, with Z holding the squared Euclidean length. For
        /// radius 2 that is (±2,0) and (0,±2) with Z 4, the eight (±2,±1) and (±1,±2) with Z 5, and
        /// (±2,±2) with Z 8.
        /// </summary>
        static IEnumerable<Index3> EnumeratePossibleLabelShifts(int maxShift)
        {
            for (var radius = 1; radius <= maxShift; radius++)
            {
                var radiusSq = radius * radius;
                yield return new Index3(radius, 0, radiusSq);
                yield return new Index3(-radius, 0, radiusSq);
                yield return new Index3(0, radius, radiusSq);
                yield return new Index3(0, -radius, radiusSq);

                for (var i = 1; i < radius; i++)
                {
                    var lenSq = (i * i) + radiusSq;

                    yield return new Index3(radius, i, lenSq);
                    yield return new Index3(radius, -i, lenSq);
                    yield return new Index3(-radius, i, lenSq);
                    yield return new Index3(-radius, -i, lenSq);

                    yield return new Index3(i, radius, lenSq);
                    yield return new Index3(-i, radius, lenSq);
                    yield return new Index3(i, -radius, lenSq);
                    yield return new Index3(-i, -radius, lenSq);
                }

                yield return new Index3(radius, radius, 2 * radiusSq);
                yield return new Index3(-radius, radius, 2 * radiusSq);
                yield return new Index3(radius, -radius, 2 * radiusSq);
                yield return new Index3(-radius, -radius, 2 * radiusSq);
            }
        }

        /// <summary>
        /// Turns the square rings into a disk: only shifts whose squared length is at most
        /// stepCountRadius squared remain, sorted by that length so tryAddLabel tries nearer
        /// positions first, with ties kept in enumeration order since OrderBy is stable. For 2 this
        /// keeps the 4 unit shifts, the 4 diagonals of length √2 and the 4 axis shifts of length 2,
        /// 12 in all, and drops (2,1) and (2,2). A radius of zero or less gives an empty table, so
        /// only the anchor is tried.
        /// </summary>
        public static Index3[] CreatePossibleShifts(int stepCountRadius)
        {
            if (stepCountRadius <= 0)
                return Array.Empty<Index3>();

            var stepCountRadiusSq = stepCountRadius * stepCountRadius;

            return EnumeratePossibleLabelShifts(stepCountRadius)
                .Where(p => p.Z <= stepCountRadiusSq)
                .OrderBy(p => p.Z)
                .ToArray();
        }

        public readonly SymbolCacheInstance CacheInstance;
        public readonly DrawMapInfo MapInfo;
        public readonly RendererFlags RendererFlags;
        public readonly LabelManagerMode Mode;
        /// <summary>
        /// When positive, placed labels are also entered into placedLabelsSpatialIndex and overlap
        /// candidates come from it; otherwise candidates come from PlacedLabels.
        /// </summary>
        private readonly int useSpatialIndex;
        private ExtentSpatialIndex<PlacedLabel>? _placedLabelsSpatialIndex;
        /// <summary>
        /// One reused list that EnumerateOverlappingLabels fills from the spatial index and
        /// returns, so every such call hands out the same instance.
        /// </summary>
        private UniqueList<PlacedLabel>? _possiblyOverlappingLabels;

        /// <summary>
        /// Together with shiftStepSizePixel this gives the map-unit length of one step of the shift
        /// table: a shift (i, j) moves the anchor by i and j times their product.
        /// </summary>
        private readonly DVector2 dpiScaledCellSize;
        /// <summary>
        /// Candidate label polygons whose extent does not intersect this extent are skipped by
        /// tryAddLabel.
        /// </summary>
        private Extent labelExtent;
        private DEnvelope labelEnvelope;
        private readonly int shiftStepSizePixel;
        /// <summary>
        /// Shift table in the order tryAddLabel tries it; it is used only when AllowShiftLabels is
        /// set in Mode.
        /// </summary>
        private readonly Index3[] possibleLabelPointShifts;

        private ExtentSpatialIndex<PlacedLabel> placedLabelsSpatialIndex
        {
            get
            {
                // Built on first use over the map's full extent, with the duplicate-point
                // tolerance of the map's spatial reference or, without one, the default
                // precision's tolerance.
                if (_placedLabelsSpatialIndex == null)
                {
                    double ptsDupTol = MapInfo.SpatRef?.CoordinatePrecision.PointsDuplicateTol ?? CoordinatePrecision.DefaultUnknownPrecision.PointsDuplicateTol;
                    _placedLabelsSpatialIndex = new ExtentSpatialIndex<PlacedLabel>(MapInfo.FullExtent, MapInfo.Width / 100, ptsDupTol);
                }

                return _placedLabelsSpatialIndex;
            }
        }
        public bool PreventOverlaps => (Mode & LabelManagerMode.PreventOverlaps) != 0;

        /// <summary>
        /// Labels in the order they were accepted; drawing and the Ex enumeration keep this order.
        /// </summary>
        public readonly List<PlacedLabel> PlacedLabels = new List<PlacedLabel>();

        /// <summary>
        /// Places repeated labels along the paths of a geometry and single labels at its points,
        /// after clipping it to the widened map extent, and returns true if any label was placed.
        /// Path labels are sampled every alongPathClip along each clipped path and, unless
        /// rotationMode is None, turned to follow the path by a direction computer chosen from
        /// rotationMode.
        /// </summary>
        public bool TryAddLabelsAlongLines(DGeometry geometry, float repeatLabelEvery, PathDirectionComputationMode rotationMode, string text, Labeling labeling, float dpiFactor, float transparency)
        {
            var dpi = dpiFactor * MapInfo.DPI;

            var gdiLabeling = labeling.GetGdiLabeling(new SymbolSettings(CacheInstance, dpi, RendererFlags), transparency);
            // An empty labeling or a font of size 1 or less places nothing.
            if (gdiLabeling == GdiLabeling.Empty || gdiLabeling.Font.Size <= 1)
                return false;

            // The measured text size is in drawing units; determineRing turns it into map units
            // through the cell size when building rings.
            var ringComputer = new RingComputer(gdiLabeling, gdiLabeling.MeasureString(text, false), MapInfo.CellSize);

            OffsetScaleTransform? trans;
            Extent fullExtent = MapInfo.FullExtent;

            double alongPathClip, sampleDistance;
            // The longer side of the measured text, in the same units as repeatLabelEvery.
            var labelSizeInMapUnits = Math.Max(ringComputer.size.Width, ringComputer.size.Height);

            if (repeatLabelEvery <= 0)
            {
                // Safe default iff somewhere between half and two labels exist
                repeatLabelEvery = 2 * labelSizeInMapUnits;
            }
            else if (repeatLabelEvery <= labelSizeInMapUnits)
            {
                // A spacing no longer than the label is raised to its smallest multiple that
                // exceeds the label. With a label of 50 and spacing 20, Ceiling(2.5) is 3 and
                // gives 60. With a label of 40, the multiple 40 is not longer, so 20 is added
                // again for 60.
                var inmut = repeatLabelEvery;
                repeatLabelEvery = repeatLabelEvery * (int)Math.Ceiling(labelSizeInMapUnits / repeatLabelEvery);
                if (repeatLabelEvery <= labelSizeInMapUnits) repeatLabelEvery += inmut;
            }

            // Without square cells the geometry is moved into a grid space where one cell is one
            // unit, so clipping, sampling (distance 1) and spacing all count in cells. trans is
            // built from the negated offset and the cell size to take each label point back before
            // placement. With square cells the work stays in map units, and spacing and sampling
            // are scaled by CellSize.X.
            if (!MapInfo.HasQuadraticCellSize)
            {
                var xxxReorigin = new DVector2(-MapInfo.Origin.X - 0.5 * MapInfo.CellSize.X, -MapInfo.Extent.Max.Y + 0.5 * MapInfo.CellSize.Y);
                var xxxRescale = new DVector2(1 / MapInfo.CellSize.X, 1 / MapInfo.CellSize.Y);
                var buch = new OffsetScaleTransform(xxxReorigin, xxxRescale);

                var invreorigin = -xxxReorigin;
                var invrescale = DVector2.InvScale(invreorigin, MapInfo.CellSize);
                trans = new OffsetScaleTransform(invrescale, MapInfo.CellSize);

                var xxxMin = buch.Transform(fullExtent.Min);
                var xxxMax = buch.Transform(fullExtent.Max);
                fullExtent = new Extent(xxxMin, xxxMax);

                alongPathClip = repeatLabelEvery;
                sampleDistance = 1;
                geometry = geometry.CreateTransformed(buch);
            }
            else
            {
                trans = null;
                alongPathClip = repeatLabelEvery * MapInfo.CellSize.X;
                sampleDistance = MapInfo.CellSize.X;
            }

            IDirectionComputer? directionComputer;
            if (rotationMode == PathDirectionComputationMode.Simple)
            {
                directionComputer = new SimpleDirectionComputer();
            }
            else if (rotationMode == PathDirectionComputationMode.SimpleUpright)
            {
                directionComputer = new UprightDirectionComputer(new SimpleDirectionComputer());
            }
            else if (rotationMode == PathDirectionComputationMode.Advanced || rotationMode == PathDirectionComputationMode.AdvancedUpright)
            {
                RectangleF rect;
                if (labeling.Rotation == 0)
                {
                    rect = new RectangleF(0, 0, ringComputer.size.Width, ringComputer.size.Height);
                }
                else
                {
                    rect = DrawingHelpers.GetRotatedBounds(new RectangleF(new PointF(0, 0), ringComputer.size), labeling.Rotation);
                }

                // The advanced computer samples over the width of the label's rotated bounding
                // box, scaled into the working units by sampleDistance.
                directionComputer = new AdvancedDirectionComputer((double)rect.Width * sampleDistance);

                if (rotationMode == PathDirectionComputationMode.AdvancedUpright)
                {
                    directionComputer = new UprightDirectionComputer(directionComputer);
                }
            }
            else
            {
                // Any other mode, None included, keeps the labeling's fixed rotation.
                directionComputer = null;
            }

            bool result = false;

            // The clip extent is widened by twice the longer label side in working units, so lines
            // just beyond the extent still give anchors.
            fullExtent.Expand(2 * sampleDistance * labelSizeInMapUnits);

            var clipper = GeometryDrawing.EnumerateClippedGeometry(geometry, fullExtent, alongPathClip);
            foreach (var geo in clipper)
            {
                if (geo is DPath path)
                {
                    // Anchors start one spacing in from the path start and repeat every spacing,
                    // each paired with its remaining distance to the path end.
                    foreach (var (pos, dist) in path.EnumeratePointsAndDistToEndAlongPath(alongPathClip, alongPathClip, true))
                    {
                        //do not search for possibly many endings
                        if (alongPathClip < path.Length / 2 && dist < ringComputer.size.Width * sampleDistance && rotationMode != PathDirectionComputationMode.None)
                        {
                            // Where the path is longer than two spacings and the label rotates, an
                            // anchor is dropped when the remaining distance is shorter than the
                            // part of the label running ahead of it: none for left alignment, half
                            // for centre, all for right. Upright modes mirror this fraction on
                            // segments whose X decreases. For a centred label 80 wide with
                            // sampleDistance 1, anchors with less than 40 left are skipped.
                            var extraOffset = 0f;
                            switch (gdiLabeling.Alignment)
                            {
                                case ContentAlignment.TopCenter:
                                case ContentAlignment.MiddleCenter:
                                case ContentAlignment.BottomCenter:
                                    extraOffset = 0.5f;
                                    break;
                                case ContentAlignment.TopRight:
                                case ContentAlignment.MiddleRight:
                                case ContentAlignment.BottomRight:
                                    extraOffset = 1;
                                    break;
                            }

                            if ((rotationMode == PathDirectionComputationMode.SimpleUpright || rotationMode == PathDirectionComputationMode.AdvancedUpright) && path.Points[pos.SegmentId].X > path.Points[pos.SegmentId + 1].X)
                            {
                                extraOffset = 1 - extraOffset;
                            }

                            if (dist < ringComputer.size.Width * extraOffset * sampleDistance)
                                continue;
                        }

                        var rotation = gdiLabeling.Rotation;
                        if (directionComputer != null)
                        {
                            var direction = directionComputer.ComputeDirection(path, pos.SegmentId, pos.Position);
                            rotation = rotation + (float)(direction.GetAzimuth() + 270);
                        }

                        // The ring is rebuilt only when alignment or rotation differs from the
                        // previous anchor's. tryAddLabel copies its points, so later rewrites of
                        // the array do not change placed labels.
                        ringComputer.UpdateRing(false, gdiLabeling.Alignment, rotation);

                        var point = pos.Position;
                        if (trans != null)
                            point = trans.Transform(point);

                        result |= tryAddLabel(point, false, null, default, default, false, ringComputer.ring, text, gdiLabeling, dpi, transparency, ringComputer.size, ringComputer.offset, ringComputer.rotation);
                    }

                    continue;
                }

                var labelPoint = geo as DPoint;
                if (labelPoint != null)
                {
                    // Point parts of the clipped geometry keep the labeling's own alignment and
                    // rotation.
                    ringComputer.UpdateRing(false, gdiLabeling.Alignment, gdiLabeling.Rotation);
                    var point = labelPoint.Vec2;
                    if (trans != null)
                        point = trans.Transform(point);

                    result |= tryAddLabel(point, false, null, default, default, false, ringComputer.ring, text, gdiLabeling, dpi, transparency, ringComputer.size, ringComputer.offset, ringComputer.rotation);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the closed five-point ring of a label rectangle given in drawing units relative
        /// to the anchor. The corners are rotated about the anchor by rotation degrees with a GDI+
        /// Matrix, then scaled by the cell size with Y negated, since drawing Y grows downward and
        /// map Y upward. With cell size (2, 2) the corner (10, 5) becomes (20, -10). An existing
        /// ring array is overwritten in place and a null one is created; the caller's cellSize is
        /// unchanged because it is passed by value.
        /// </summary>
        private static void determineRing(RectangleF rect, float rotation, DVector2 cellSize, ref DVector2[]? ring)
        {
            var p = new PointF[4];

            p[0] = new PointF(rect.Left, rect.Top);
            p[1] = new PointF(rect.Right, rect.Top);
            p[2] = new PointF(rect.Right, rect.Bottom);
            p[3] = new PointF(rect.Left, rect.Bottom);
            if (rotation != 0)
            {
                using var m = new Matrix();
                m.Rotate(rotation);
                m.TransformPoints(p);
            }

            ring ??= new DVector2[5];
            cellSize.Y *= -1;
            for (int i = 0; i < p.Length; i++)
            {
                ring[i] = new DVector2(cellSize.X * p[i].X, cellSize.Y * p[i].Y);
            }
            ring[4] = ring[0];
        }

        /// <summary>
        /// Caches the label offset and corner ring across the anchors of one line labeling, so the
        /// ring is recomputed only when needed. Rotation starts at float.MinValue and alignment at
        /// 0, which is no ContentAlignment member, so the first UpdateRing computes both. A change
        /// of alignment recomputes the offset and resets rotation to force a new ring.
        /// </summary>
        internal ref struct RingComputer
        {
            public GdiLabeling gdiLabeling;
            public SizeF size;
            public DVector2 cellSize;
            public ContentAlignment alignment;
            public PointF offset;
            public float rotation;
            public DVector2[]? ring;

            public RingComputer(GdiLabeling gdiLabeling, SizeF size, DVector2 cellSize)
            {
                this.gdiLabeling = gdiLabeling;
                this.size = size;
                this.cellSize = cellSize;
                this.alignment = default;
                this.offset = default;
                this.rotation = float.MinValue;
                this.ring = default;
            }

            public void UpdateRing(bool useDefault, ContentAlignment newAlignment, float newRotation)
            {
                // useDefault ignores the passed values and takes the labeling's alignment and
                // rotation.
                if (useDefault)
                {
                    newAlignment = gdiLabeling.Alignment;
                    newRotation = gdiLabeling.Rotation;
                }

                if (newAlignment != alignment)
                {
                    alignment = newAlignment;
                    offset = gdiLabeling.DetermineOffset(size, alignment);
                    rotation = float.MinValue;
                }

                if (newRotation != rotation)
                {
                    rotation = newRotation;
                    LabelManager.determineRing(new RectangleF(offset, size), rotation, cellSize, ref ring);
                }
            }
        }

        /// <summary>
        /// Places one label at a point with the given alignment and rotation. When containment in
        /// stayInsidePoly is checked, a polygon whose extent diagonal is shorter than the label's
        /// longer side, converted with the smaller cell size, is rejected at once. With
        /// CheckExtentSize also set, the label is centred. The ring is then built for the final
        /// alignment and rotation.
        /// </summary>
        public bool TryAddLabel(
            DVector2 labelPoint, bool allowShifting, DSinglePolygon? stayInsidePoly, FitLabelMode fitInsideMode,
            string text, Labeling labeling, ContentAlignment alignment, float rotation, float dpiFactor = 1, float transparency = 0, bool allowHandle = false)
        {
            var dpi = dpiFactor * MapInfo.DPI;

            var gdiLabeling = labeling.GetGdiLabeling(new SymbolSettings(CacheInstance, dpi, RendererFlags), transparency);
            if (gdiLabeling == GdiLabeling.Empty || gdiLabeling.Font.Size <= 1)
                return false;

            var size = gdiLabeling.MeasureString(text, false);
            DVector2 minSizeMap = default;

            if (stayInsidePoly != null && (fitInsideMode & FitLabelMode.CheckContainment) == FitLabelMode.CheckContainment)
            {
                var d = Math.Min(MapInfo.CellSize.X, MapInfo.CellSize.Y);
                // A label 120 by 20 with cell sizes 0.5 and 0.8 gives 60 by 10 map units, so the
                // polygon's extent diagonal must reach 60.
                minSizeMap = new DVector2(size.Width * d, size.Height * d);

                if (stayInsidePoly.Extent.Diag.LengthSq() < MiscHelpers.Square(Math.Max(minSizeMap.X, minSizeMap.Y)))
                    return false;
                if ((fitInsideMode & (FitLabelMode.CheckContainment | FitLabelMode.CheckExtentSize)) == (FitLabelMode.CheckContainment | FitLabelMode.CheckExtentSize))
                    alignment = ContentAlignment.MiddleCenter;
            }

            var offset = gdiLabeling.DetermineOffset(size, alignment);

            DVector2[]? ring = null;
            determineRing(new RectangleF(offset, size), rotation, MapInfo.CellSize, ref ring);

            return tryAddLabel(labelPoint, allowShifting, stayInsidePoly, fitInsideMode, minSizeMap, allowHandle, ring, text, gdiLabeling, dpi, transparency, size, offset, rotation);
        }

        /// <summary>
        /// Places the label of a geometry at its label points: one for the whole geometry with
        /// onlyOne, else one per part. With skipSmallParts, parts whose extent diagonal is shorter
        /// than the label's longer side get none. With rotateInsidePolygon, polygon parts take
        /// their rotated label point and the label is centred and turned to its angle; otherwise
        /// the labeling's own alignment and rotation apply. Polygon parts are handed on as the
        /// polygon to stay inside under fitInsideMode. A shifted label gets a handle to its
        /// anchor with allowHandle. Returns true if at least one label was placed.
        /// </summary>
        public bool TryAddLabel(DGeometry geometry, bool onlyOne, bool skipSmallParts, bool allowHandle, bool allowShifting, bool rotateInsidePolygon,
            FitLabelMode fitInsideMode, string text, Labeling labeling, float dpiFactor, float transparency)
        {
            double minExtentDiagLenSq = 0;
            if (skipSmallParts)
            {
                var gdiLabeling = labeling.GetGdiLabeling(new SymbolSettings(CacheInstance, dpiFactor * MapInfo.DPI, RendererFlags), transparency);
                // This check does not reject tiny fonts; the point overload does that for each
                // label.
                if (gdiLabeling == GdiLabeling.Empty)
                    return false;
                var size = gdiLabeling.MeasureString(text, false);
                var d = Math.Min(MapInfo.CellSize.X, MapInfo.CellSize.Y);
                // The squared longer label side in map units, compared with squared part
                // diagonals; for a label 120 by 20 and cell size 0.5 this is 60² = 3600.
                minExtentDiagLenSq = MiscHelpers.Square(Math.Max(size.Width, size.Height) * d);
            }

            bool result = false;
            if (rotateInsidePolygon)
            {
                foreach (var (point, angle, area, _) in geometry.EnumerateRotatedLabelPoints(onlyOne, minExtentDiagLenSq))
                {
                    result |= area != null
                        ? TryAddLabel(point, allowShifting, area, fitInsideMode, text, labeling, ContentAlignment.MiddleCenter, angle, dpiFactor, transparency, allowHandle)
                        : TryAddLabel(point, allowShifting, null, fitInsideMode, text, labeling, labeling.Alignment, labeling.Rotation, dpiFactor, transparency, allowHandle);
                }
            }
            else
            {
                foreach (var (point, ring, _) in geometry.EnumerateLabelPoints(onlyOne, minExtentDiagLenSq))
                {
                    result |= TryAddLabel(point, allowShifting, ring, fitInsideMode, text, labeling, labeling.Alignment, labeling.Rotation, dpiFactor, transparency, allowHandle);
                }
            }
            return result;
        }

        /// <summary>
        /// Draws the labels whose polygon extent meets mapInfo.Extent onto renderer, scaled by the
        /// ratio of this manager's smallest cell size to the target's, so halving the target's cell
        /// size doubles the factor. Handles of shifted labels with a handle brush are drawn first,
        /// then all texts, so no handle covers a label. The selection is listed once because it is
        /// walked twice.
        /// </summary>
        public void DrawLabels(DrawMapInfo mapInfo, Renderer renderer)
        {
            if (PlacedLabels.Count > 0)
            {
                var factor = (float)(MapInfo.MinCellSize / mapInfo.MinCellSize);

                var all = EnumerateOverlappingLabelsEx(mapInfo.Extent);
                var all2 = all as ICollection<PlacedLabel> ?? all.ToList();
                foreach (var l in all2.Where(l => l.AllowHandle && l.GdiLabeling.BoxHandleBrush != null))
                {
                    l.DrawHandle(mapInfo, renderer, factor);
                }

                foreach (var l in all2)
                {
                    l.DrawLabel(mapInfo, renderer, factor);
                }
            }
        }

        /// <returns>The path of the visible label polygons, or null if there are none.</returns>
        public System.Drawing.Drawing2D.GraphicsPath? GetGraphicsPathOfLabelPolygons(DrawMapInfo mapInfo)
        {
            if (PlacedLabels.Count > 0)
            {
                int count = 0;

                // Winding fill keeps areas where label polygons overlap filled rather than
                // cancelling them out.
                var gp = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
                foreach (var l in EnumerateOverlappingLabelsEx(mapInfo.Extent))
                {
                    count++;
                    // Polygons are converted to the pixel coordinates of mapInfo.
                    gp.AddPolygon(GeometryDrawing.getPixelCoordinates(l.Polygon.ExRing.Points, mapInfo));
                }

                if (count > 0)
                    return gp;
            }

            return null;
        }

        /// <summary>
        /// Returns overlap candidates for an extent. With the spatial index this is the shared
        /// buffer it fills. Without it, this is the labels whose polygon hits the extent when
        /// hitTestWhenNotUsingSpatialIndex is true, else every placed label, leaving exact tests to
        /// the caller.
        /// </summary>
        private IEnumerable<PlacedLabel> EnumerateOverlappingLabels(Extent extent, bool hitTestWhenNotUsingSpatialIndex)
        {
            if (useSpatialIndex > 0)
            {
                _possiblyOverlappingLabels ??= new UniqueList<PlacedLabel>();
                placedLabelsSpatialIndex.GetOverlapping(extent, _possiblyOverlappingLabels);

                return _possiblyOverlappingLabels;
            }
            else if (hitTestWhenNotUsingSpatialIndex)
            {
                return PlacedLabels.Where(pl => pl.Polygon.HitTest(extent));
            }

            return PlacedLabels;
        }

        /// <summary>
        /// Tests the candidate polygon exactly against placed labels. Labels in overlappingLabels,
        /// which belong to one tryAddLabel call, are tried first, so a label that blocked an
        /// earlier shift is checked before the wider query. A newly found blocker is added to that
        /// list, and the Contains check skips those already tested.
        /// </summary>
        private bool OverlapsAlreadyPlacedLabel(DSinglePolygon polygon, UniqueList<PlacedLabel> overlappingLabels)
        {
            foreach (var o in overlappingLabels)
            {
                if (GeometryOverlap.IsSinglePolygonOverlappingSinglePolygon(polygon, o.Polygon))
                    return true;
            }

            foreach (var o in EnumerateOverlappingLabels(polygon.Extent, false))
            {
                if (!overlappingLabels.Contains(o) && GeometryOverlap.IsSinglePolygonOverlappingSinglePolygon(polygon, o.Polygon))
                {
                    overlappingLabels.Add(o);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Places the label (its ring, relative to the anchor in map units) at labelPoint, or with
        /// allowShifting and AllowShiftLabels at the nearest shift (shift table times the step size)
        /// where it overlaps no placed label while overlaps are prevented, and lies inside
        /// stayInsidePoly when containment is checked. A shifted label gets its handle to the
        /// anchor when allowHandle. False when no position fits.
        /// </summary>
        private bool tryAddLabel(DVector2 labelPoint, bool allowShifting, DSinglePolygon? stayInsidePoly, FitLabelMode fitInsideMode,
            DVector2 minSizeMap, bool allowHandle, DVector2[]? ring, string text, GdiLabeling gdiLabeling, float dpi, float transparency,
            SizeF size, PointF offset, float rotation)
        {
            // A missing ring or empty text places nothing.
            if (ring == null || string.IsNullOrEmpty(text))
                return false;
            bool checkContainment = stayInsidePoly != null && (fitInsideMode & FitLabelMode.CheckContainment) == FitLabelMode.CheckContainment;
            // With no shifting allowed, the loop runs only for the unshifted anchor.
            int shiftCount = allowShifting && (Mode & LabelManagerMode.AllowShiftLabels) != 0 ? possibleLabelPointShifts.Length : 0;
            var overlapping = new UniqueList<PlacedLabel>();
            // -1 is the unshifted position.
            for (int i = -1; i < shiftCount; i++)
            {
                // With a DPI-scaled cell size of (0.5, 0.5) and a step of 4 pixels, the shift (1,
                // -2) moves the anchor by (2, -4) map units.
                DVector2 point = i < 0 ? labelPoint : labelPoint + scaleWith(dpiScaledCellSize * shiftStepSizePixel, possibleLabelPointShifts[i]);
                var points = ImmutableArray.CreateBuilder<DVector2>(ring.Length);
                foreach (DVector2 p in ring)
                    points.Add(p + point);
                var polygon = new DSinglePolygon(points.MoveToImmutable(), MapInfo.SpatRef);
                if (!Extent.Intersects(polygon.Extent, labelExtent))
                    continue;
                // Containment requires every ring point, corners and closing point, to pass the
                // simple inside test of the polygon.
                if (checkContainment && !polygon.ExRing.Points.All(p => stayInsidePoly!.IsPointInsideSimple(p)))
                    continue;
                if (PreventOverlaps && OverlapsAlreadyPlacedLabel(polygon, overlapping))
                    continue;
                // Only a shifted label, with i at least 0, can get a handle back to its original
                // anchor.
                var placed = new PlacedLabel(point, allowHandle && i >= 0, labelPoint, text, gdiLabeling, dpi, transparency, size, offset, rotation, polygon);
                PlacedLabels.Add(placed);
                // The index is fed the same polygon extent that later queries compare against,
                // keeping it in step with PlacedLabels.
                if (useSpatialIndex > 0)
                    placedLabelsSpatialIndex.AddEntry(placed, polygon.Extent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The placed labels meeting extent, in the order they were placed.
        /// </summary>
        private IEnumerable<PlacedLabel> EnumerateOverlappingLabelsEx(Extent extent)
        {
            return PlacedLabels.Where(l => Extent.Intersects(l.Polygon.Extent, extent));
        }

        /// <summary>
        /// Multiplies the vector by the shift's X and Y components; Z, the squared length used for
        /// ordering, is ignored.
        /// </summary>
        private static DVector2 scaleWith(in DVector2 vec, in Index3 index)
        {
            return new DVector2(vec.X * index.X, vec.Y * index.Y);
        }
    }
}
