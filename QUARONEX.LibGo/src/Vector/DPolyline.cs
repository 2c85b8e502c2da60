/*
 * Represents a geometry made of one or more independent lines kept in an immutable array, and
 * implements the DGeometry operations by delegating to each line and rebuilding the result from
 * the per-line answers. Extent, Z range, total length and validity are computed lazily and cached
 * on the instance, and several derived polylines are handed those caches where the operation
 * leaves them unchanged. Several editing operations return this unchanged when no line comes back
 * as a different instance. Validation first repairs each line on its own, then removes stretches
 * where lines overlap each other and rejoins the remaining pieces. Segment and vertex lookups
 * report positions as the line index (exteriorId) plus an index inside that line, the same form
 * getVertex, getSegment and GetHeight take back.
 */
#region Using directives

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

#endregion

namespace QUARONEX.LibGo.Vector
{
    /// <summary>
    /// Every constructor requires at least one line and throws on empty input, while the Create
    /// factories return null for null or empty input instead of throwing.
    /// </summary>
    public sealed class DPolyline : DGeometry
    {
        #region Variables
        /// <summary>
        /// Parts in stored order; index i here is the exteriorId used by every SegmentId and
        /// VertexId this class produces or accepts. Never empty once constructed.
        /// </summary>
        public readonly ImmutableArray<DLine> Lines;

        /// <summary>
        /// Lazy caches filled on first read of Extent, MinZ/MaxZ and TotalLength; one constructor
        /// can seed them from another polyline, and they are then trusted without recomputation.
        /// </summary>
        public Cached<Extent> CachedExtent { get; private set; } = null;
        public Cached<MinMax> CachedZMinMax { get; private set; } = null;
        public Cached<double> CachedLength { get; private set; } = null;

        /// <summary>
        /// Result of the last validation: this when valid as is, a repaired polyline, or a null
        /// value when nothing valid remains. A null Cached itself means validation has not run yet.
        /// </summary>
        private Cached<DPolyline> cachedValidPolyline = null;
        #endregion

        #region Properties
        public override Extent Extent
        {
            get
            {
                if (CachedExtent == null)
                {
                    // Starts from the first line's extent and widens it with each following line;
                    // Lines is never empty, so index 0 exists.
                    Extent extent = Lines[0].Extent;
                    for (int i = 1; i < Lines.Length; i++)
                        extent.Include(Lines[i].Extent);
                    CachedExtent = new Cached<Extent>(extent);
                }
                return CachedExtent.Value;
            }
        }

        public override IEnumerable<DVector2> OnePointPerPart
        {
            get
            {
                // First vertex of each line, so exactly one point per part.
                foreach (DLine line in Lines)
                    yield return line.Points[0];
            }
        }

        /// <summary>
        /// Lazily yields every vertex of every line, line after line, in stored order.
        /// </summary>
        public override IEnumerable<DVector2> AllPoints
        {
            get
            {
                foreach (DLine line in Lines)
                    foreach (DVector2 pt in line.AllPoints)
                        yield return pt;
            }
        }

        public override IEnumerable<DVector3> AllPoints3D
        {
            get
            {
                foreach (DLine line in Lines)
                    foreach (DVector3 pt in line.AllPoints3D)
                        yield return pt;
            }
        }

        /// <summary>
        /// Each line is itself a path, so the array is returned as the path sequence.
        /// </summary>
        public override IEnumerable<DPath> EnumeratePaths()
        {
            return Lines;
        }

        public override IEnumerable<DVector2> LabelPoints
        {
            get
            {
                foreach (DLine line in Lines)
                    foreach (DVector2 pt in line.LabelPoints)
                        yield return pt;
            }
        }

        /// <summary>
        /// One line delegates directly. Several lines with onlyOne let only the longest line, by
        /// Length, supply the label. Otherwise the labels of all lines are concatenated lazily.
        /// </summary>
        public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            if (Lines.Length == 1)
                return Lines[0].EnumerateLabelPoints(onlyOne, minExtentDiagLenSq);
            if (onlyOne)
                return Lines.MaxBy(p => p.Length).EnumerateLabelPoints(true, minExtentDiagLenSq);
            return Lines.SelectMany(g => g.EnumerateLabelPoints(false, minExtentDiagLenSq));
        }

        /// <summary>
        /// Walks each line in order; each SegmentId carries the line index as exteriorId, -1 as
        /// interiorId, and the segment index reported by the line.
        /// </summary>
        public IEnumerable<(DVector2 labelPos, SegmentId segmentId, double segmentFactor)> EnumerateLabelPointsAlongLines(double offset, double pointEvery)
        {
            int i;
            for (i = 0; i < Lines.Length; i++)
            {
                DLine line = Lines[i];
                foreach (SegmentPosition sPos in line.EnumeratePointsAlongPath(offset, pointEvery))
                {
                    yield return (sPos.Position, new SegmentId(i, -1, sPos.SegmentId), sPos.SegmentFactor);
                }
            }
        }

        /// <summary>
        /// Same selection rules as EnumerateLabelPoints, with a rotation returned for each label.
        /// </summary>
        public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            if (Lines.Length == 1)
                return Lines[0].EnumerateRotatedLabelPoints(onlyOne, minExtentDiagLenSq);
            if (onlyOne)
                return Lines.MaxBy(p => p.Length).EnumerateRotatedLabelPoints(true, minExtentDiagLenSq);
            return Lines.SelectMany(g => g.EnumerateRotatedLabelPoints(false, minExtentDiagLenSq));
        }

        /// <summary>
        /// Either one label part for the whole polyline, or one part per line with each line asked
        /// for a single label.
        /// </summary>
        public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
        {
            if (onlyOneLabel)
                parts.Add(new LabelGeometryPart(this, GeometryType.Polyline, true));
            else
            {
                foreach (DLine line in Lines)
                    line.AddLabelParts(parts, true);
            }
        }

        /// <summary>
        /// The Z bounds come from MinZ/MaxZ, which fill the Z cache on first use.
        /// </summary>
        public override DBoundingBox GetBoundingBox()
        {
            Extent extent = this.Extent;
            return new DBoundingBox(in extent, MinZ, MaxZ);
        }

        /// <summary>
        /// Without Z the sentinel MaxValue is returned, so a minimum taken over several geometries
        /// is not lowered by it; MaxHeight mirrors this with MinValue.
        /// </summary>
        public override double MinHeight
        {
            get
            {
                if (IsZAware)
                    return MinZ;
                else
                    return double.MaxValue;
            }
        }

        public override double MaxHeight
        {
            get
            {
                if (IsZAware)
                    return MaxZ;
                else
                    return double.MinValue;
            }
        }

        public override double MinZ
        {
            get
            {
                // Both bounds are computed together on first access; MaxZ reads the same cache.
                if (CachedZMinMax == null)
                    computeHeightsMinMax();

                return CachedZMinMax.Value.Min;
            }
        }

        public override double MaxZ
        {
            get
            {
                if (CachedZMinMax == null)
                    computeHeightsMinMax();

                return CachedZMinMax.Value.Max;
            }
        }

        /// <summary>
        /// Seeds min with MaxValue and max with MinValue, then folds in every line's bounds; lines
        /// with Z ranges 2..5 and -1..3 give a cached range of -1..5.
        /// </summary>
        private void computeHeightsMinMax()
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (DLine line in Lines)
            {
                min = Math.Min(min, line.MinZ);
                max = Math.Max(max, line.MaxZ);
            }
            CachedZMinMax = new Cached<MinMax>(new MinMax(min, max));
        }

        public double TotalLength
        {
            get
            {
                // Summed over all lines once; later reads return the cached sum.
                if (CachedLength == null)
                {
                    double l = 0.0;
                    int count = Lines.Length;
                    for (int i = 0; i < count; i++)
                        l += Lines[i].Length;
                    CachedLength = new Cached<double>(l);
                }
                return CachedLength.Value;
            }
        }

        public override GeometryType GeoType
        {
            get { return GeometryType.Polyline; }
        }

        /// <summary>
        /// Not cached: recounted on every read by adding the vertex count of each line.
        /// </summary>
        public override int PointCount
        {
            get
            {
                int count = 0;
                for (int i = 0, c = Lines.Length; i < c; i++)
                    count += Lines[i].Points.Length;
                return count;
            }
        }

        /// <summary>
        /// Counts parts, not vertices.
        /// </summary>
        public override int GeometryCount
        {
            get
            {
                return Lines.Length;
            }
        }

        public override IEnumerable<DGeometry> EnumerateParts()
        {
            return Lines;
        }
        #endregion

        #region Creation
        /// <summary>
        /// Z awareness and spatial reference of a new polyline come from its first line, with false
        /// or null when the array is default or empty.
        /// </summary>
        private static bool getLinesZAware(ImmutableArray<DLine> _lines)
        {
            return _lines.IsNotDefault() && _lines.Length > 0 && _lines[0].IsZAware;
        }

        private static CoordinateSystems.ISpatRef getLinesSpatRef(ImmutableArray<DLine> _lines)
        {
            if (_lines.IsNotDefault() && _lines.Length > 0)
                return _lines[0].SpatRef;
            return null;
        }

        private static bool getLinesZAware(List<DLine> _lines)
        {
            return _lines != null && _lines.Count > 0 && _lines[0].IsZAware;
        }

        public static DPolyline Create(DLine line)
        {
            if (line == null)
                return null;
            else
                return new DPolyline(line);
        }

        /// <summary>
        /// Returns null rather than throwing on a default or empty array; spatial reference and Z
        /// flag are taken from the first line.
        /// </summary>
        public static DPolyline Create(ImmutableArray<DLine> _lines)
        {
            if (_lines.IsDefaultOrEmpty)
                return null;
            else
                return new DPolyline(_lines, _lines[0].SpatRef, _lines[0].IsZAware);
        }

        public static DPolyline Create(ImmutableArray<DLine> _lines, CoordinateSystems.ISpatRef spatRef, bool zAware)
        {
            if (_lines.IsDefaultOrEmpty)
                return null;
            else
                return new DPolyline(_lines, spatRef, zAware);
        }

        /// <summary>
        /// Wraps a single line; there is no null check here, so Create(DLine) is the path that
        /// tolerates null.
        /// </summary>
        public DPolyline(DLine _line)
            : base(_line.SpatRef, _line.IsZAware)
        {
            Lines = ImmutableArray.Create(_line);
        }


        /// <summary>
        /// The base constructor runs before the body, so the helper methods must accept empty input
        /// without failing; the body then throws for it.
        /// </summary>
        public DPolyline(ImmutableArray<DLine> _lines)
            : base(getLinesSpatRef(_lines), getLinesZAware(_lines))
        {
            if (_lines.IsNotDefault() && _lines.Length > 0)
                Lines = _lines;
            else
                throw new Exception("Cannot create empty polyline.");
        }

        public DPolyline(ImmutableArray<DLine> _lines, CoordinateSystems.ISpatRef spatRef)
            : base(spatRef, getLinesZAware(_lines))
        {
            if (_lines.IsNotDefault() && _lines.Length > 0)
                Lines = _lines;
            else
                throw new Exception("Cannot create empty polyline.");
        }

        public DPolyline(ImmutableArray<DLine> _lines, CoordinateSystems.ISpatRef spatRef, bool zAware)
            : base(spatRef, zAware)
        {
            if (_lines.IsNotDefault() && _lines.Length > 0)
                Lines = _lines;
            else
                throw new Exception("Cannot create empty polyline.");
        }

        /// <summary>
        /// The given caches are stored as they are, with no check against the lines, so a caller
        /// must pass only caches that still match the new geometry.
        /// </summary>
        public DPolyline(ImmutableArray<DLine> _lines, CoordinateSystems.ISpatRef spatRef, bool zAware, Cached<Extent> cachedExtent, Cached<MinMax> cachedZMinMax, Cached<double> cachedLength)
            : base(spatRef, zAware)
        {
            if (_lines.IsNotDefault() && _lines.Length > 0)
                Lines = _lines;
            else
                throw new Exception("Cannot create empty polyline.");
            CachedExtent = cachedExtent;
            CachedZMinMax = cachedZMinMax;
            CachedLength = cachedLength;
        }

        /// <summary>
        /// Copies the list into an immutable array; Z awareness comes from the first list entry.
        /// </summary>
        public DPolyline(List<DLine> _lines, CoordinateSystems.ISpatRef spatRef)
            : base(spatRef, getLinesZAware(_lines))
        {
            if (_lines != null && _lines.Count > 0)
                Lines = _lines.ToImmutableArray();
            else
                throw new Exception("Cannot create empty polyline.");
        }

        /// <summary>
        /// Builds a one-line polyline without Z directly from raw points.
        /// </summary>
        public DPolyline(ImmutableArray<DVector2> _points, CoordinateSystems.ISpatRef spatRef = null)
            : base(spatRef, false)
        {
            Lines = ImmutableArray.Create(new DLine(_points, spatRef));
        }
        #endregion

        #region Validation
        /// <summary>
        /// Valid only when validation returns this exact instance; a repaired copy or null both
        /// count as invalid.
        /// </summary>
        public override bool IsValid()
        {
            return GetValidPolyline(null) == this;
        }

        /// <summary>
        /// Reports only validity already established by validation or SetIsValid, without running
        /// any check.
        /// </summary>
        public override bool IsConfirmedValid()
        {
            return cachedValidPolyline != null && cachedValidPolyline.Value == this;
        }

        public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            return GetValidPolyline(problems, unmodifiedIsValid);
        }

        /// <summary>
        /// Marks this and each of its lines valid without checking; later GetValidPolyline calls
        /// without a problem list return this directly.
        /// </summary>
        public override void SetIsValid()
        {
            cachedValidPolyline = new Cached<DPolyline>(this);
            foreach (DLine line in Lines)
                line.SetIsValid();
        }

        /// <summary>
        /// Recomputes when validation never ran, or when a problem list is given and the cached
        /// result is not this, so a cached repair is redone and its problems get reported into the
        /// list.
        /// </summary>
        public DPolyline GetValidPolyline(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            if (cachedValidPolyline == null || problems != null && cachedValidPolyline.Value != this)
            {
                // A single line needs no check between lines; its own validation decides the
                // outcome.
                if (Lines.Length == 1)
                {
                    DGeometry valid = Lines[0].GetValid(problems, unmodifiedIsValid);
                    if (valid == Lines[0])
                        cachedValidPolyline = new Cached<DPolyline>(this);
                    else if (valid == null)
                        cachedValidPolyline = new Cached<DPolyline>(null);
                    else
                    {
                        // A repaired line is converted to a polyline whose validity is cached both
                        // here and on the new polyline itself, so it is not validated again.
                        DPolyline poly = valid.ToPolyline(true, true);
                        cachedValidPolyline = poly.cachedValidPolyline = new Cached<DPolyline>(poly);
                    }
                }
                else
                {
                    // Phase one validates each line. validLines stays null until the first changed
                    // line, then receives the unchanged lines before it, so the all-valid case
                    // allocates nothing.
                    bool allLinesValid = true;
                    List<DLine> validLines = null;
                    for (int l1 = 0; l1 < Lines.Length; l1++)
                    {
                        DLine line1 = Lines[l1];
                        DGeometry valLine1 = line1.GetValid(problems, unmodifiedIsValid);
                        allLinesValid &= (valLine1 == line1);

                        if (!allLinesValid)
                        {
                            if (validLines == null)
                            {
                                validLines = new List<DLine>(Lines.Length);
                                for (int ll = 0; ll < l1; ll++)
                                    validLines.Add(Lines[ll]);
                            }
                            // A repaired line may come back as a single line or already split into
                            // a polyline; both are added. A null result drops that line.
                            if (valLine1 is DLine validLine)
                                validLines.Add(validLine);
                            else if (valLine1 is DPolyline pol)
                                validLines.AddRange(pol.Lines);
                        }
                    }

                    // With unmodifiedIsValid and every line unchanged, the overlap check between
                    // lines is skipped and this is accepted.
                    if (unmodifiedIsValid & allLinesValid)
                    {
                        cachedValidPolyline = new Cached<DPolyline>(this);
                        return this;
                    }

                    // Phase two works on the original or repaired lines and looks for stretches
                    // where a line overlaps any later line.
                    ImmutableArray<DLine> lines = allLinesValid ? Lines : validLines.ToImmutableArray();
                    bool anySelfOverlaps = false;
                    List<DLine> validLines2 = null;
                    for (int l1 = 0; l1 < lines.Length; l1++)
                    {
                        // Each line is intersected with every later one, so each pair is checked
                        // once; only the intersections recorded on line l1 decide how l1 is split.
                        SplitInfo splitInfo = new SplitInfo(lines[l1]);
                        for (int l2 = l1 + 1; l2 < lines.Length; l2++)
                            SplitInfo.ComputeIntersections(splitInfo, new SplitInfo(lines[l2]), false);

                        // A non-zero discard marks an overlapping stretch; SplitPath drops it and
                        // hands back the removed pieces separately.
                        if (splitInfo.Intersections.Any(isec => isec.discard != 0))
                        {
                            DPolyline removedOverlaps;
                            DPolyline splittedPath = splitInfo.SplitPath(false, out removedOverlaps);
                            if (removedOverlaps != null)
                            {
                                // One SelfOverlap problem is reported at the start point of each
                                // removed piece.
                                if (problems != null)
                                {
                                    foreach (DLine line in removedOverlaps.Lines)
                                        problems.Add(new ProblemPosition(GeometryProblem.SelfOverlap, line.StartPoint));
                                }

                                anySelfOverlaps = true;

                                allLinesValid = false;

                                // Same lazy copy as in phase one: earlier lines are added once the
                                // first overlap appears, and later lines are appended unchanged.
                                if (validLines2 == null)
                                {
                                    validLines2 = new List<DLine>(lines.Length);
                                    for (int ll = 0; ll < l1; ll++)
                                        validLines2.Add(lines[ll]);
                                }
                                if (splittedPath != null)
                                    validLines2.AddRange(splittedPath.Lines);
                            }
                            else if (validLines2 != null)
                                validLines2.Add(lines[l1]);
                        }
                        else if (validLines2 != null)
                            validLines2.Add(lines[l1]);
                    }

                    // validLines2 holds the complete list only when some overlap was removed;
                    // otherwise lines is kept as it is.
                    if (anySelfOverlaps)
                        lines = validLines2.ToImmutableArray();

                    if (allLinesValid)
                        cachedValidPolyline = new Cached<DPolyline>(this);
                    else
                    {
                        // Create returns null if nothing remains. After overlap removal the pieces
                        // are rejoined without reversing any line, and the result is marked valid
                        // so it is not checked again.
                        DPolyline validPolyline = Create(lines, SpatRef, IsZAware);
                        if (anySelfOverlaps)
                            validPolyline = validPolyline?.ConnectLines(false);
                        validPolyline?.SetIsValid();
                        cachedValidPolyline = new Cached<DPolyline>(validPolyline);
                    }
                }
            }

            return cachedValidPolyline.Value;
        }
        #endregion

        #region Internal Topology
        /// <summary>
        /// A polyline encloses no area, so no point is inside it.
        /// </summary>
        public override bool IsPointInsideSimple(DVector2 point)
        {
            return false;
        }

        public override bool HitTest(DVector2 point, double tolerance)
        {
            // With several lines the combined extent, widened by the tolerance, rejects far points
            // before any line is tested; a single line goes straight to its own test.
            if (Lines.Length > 1 && !Extent.isPointInsideWithTolerance(point, tolerance))
            { }
            else
            {
                foreach (DLine line in Lines)
                    if (line.HitTest(point, tolerance))
                        return true;
            }
            return false;
        }
        public override bool HitTest(Extent hitExtent)
        {
            if (Lines.Length > 1 && !Extent.Intersects(Extent, hitExtent))
            { }
            else
            {
                foreach (DLine line in Lines)
                    if (line.HitTest(hitExtent))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Splits every line at its own crossings and at crossings with every later line. If no
        /// line has any split, the ordinary validation result is returned; otherwise the pieces of
        /// all lines are pooled and overlapping parts removed before a new polyline is built.
        /// </summary>
        public DPolyline createCleanedVersion()
        {
            // A single line is cleaned by the line itself.
            if (Lines.Length == 1)
                return Lines[0].createCleanedVersion();

            SplitInfo[] splitInfos = new SplitInfo[Lines.Length];
            int l1_count = Lines.Length;
            for (int l1 = 0; l1 < l1_count; l1++)
            {
                splitInfos[l1] = new SplitInfo(Lines[l1]);
                splitInfos[l1].ComputeSelfIntersections();
            }
            for (int l1 = 0; l1 < l1_count; l1++)
                for (int l2 = l1 + 1; l2 < l1_count; l2++)
                    SplitInfo.ComputeIntersections(splitInfos[l1], splitInfos[l2], false);

            List<DLine> retLines = new List<DLine>(l1_count);
            int totalSplitCount = 0;
            for (int l1 = 0; l1 < l1_count; l1++)
            {
                totalSplitCount += splitInfos[l1].SplitCount;
                DPolyline p = splitInfos[l1].SplitPath(true);
                if (p != null)
                    retLines.AddRange(p.Lines);
            }
            if (totalSplitCount == 0)
                return GetValidPolyline(null);
            retLines = SplitInfo.CleanOverlappingParts(ProcessInfo.NoDialog, retLines);
            return Create(retLines.ToImmutableArray(), SpatRef, IsZAware);
        }

        /// <summary>
        /// Returns this when there is one line; otherwise one new single-line polyline per part, in
        /// stored order.
        /// </summary>
        public DPolyline[] getSingleLinePolylines()
        {
            if (Lines.Length == 1)
                return new DPolyline[] { this };
            int numLines = Lines.Length;
            DPolyline[] polylines = new DPolyline[numLines];
            for (int i = 0; i < numLines; i++)
                polylines[i] = new DPolyline(Lines[i]);
            return polylines;
        }

        public SegmentId? getNearestSegment(DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor)
        {
            nearestPnt = default(DVector2);
            smallestDist = maxDist;
            nearestSegmentFactor = -1;
            SegmentId? nearestSegment = null;
            // interiorId stays -1; exteriorId follows the line index and is increased for every
            // line, including lines skipped by the extent test.
            SegmentId segId = new SegmentId() { exteriorId = 0, interiorId = -1 };
            foreach (DLine line in Lines)
            {
                if (line.Extent.isPointInsideWithTolerance(pnt, smallestDist))
                {
                    int? segIdInner = line.getNearestSegment(pnt, smallestDist, out DVector2 curInterPnt, out double curSmallestDist, out double curSegmentFactor);
                    if (segIdInner != null && curSmallestDist < smallestDist)
                    {
                        segId.segmentId = segIdInner.Value;
                        nearestPnt = curInterPnt;
                        smallestDist = curSmallestDist;
                        nearestSegmentFactor = curSegmentFactor;
                        nearestSegment = segId;
                    }
                }
                segId.exteriorId++;
            }
            return nearestSegment;
        }

        /// <summary>
        /// Same tightening search as getNearestSegment, over vertices instead of segments.
        /// </summary>
        public VertexId? getNearestVertex(DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist)
        {
            nearestPnt = default(DVector2);
            smallestDist = maxDist;
            VertexId? nearestVertex = null;
            VertexId segId = new VertexId() { exteriorId = 0, interiorId = -1 };
            foreach (DLine line in Lines)
            {
                if (line.Extent.isPointInsideWithTolerance(pnt, smallestDist))
                {
                    int? segIdInner = line.getNearestVertex(pnt, smallestDist, out DVector2 curInterPnt, out double curSmallestDist);
                    if (segIdInner != null && curSmallestDist < smallestDist)
                    {
                        segId.vertexId = segIdInner.Value;
                        nearestPnt = curInterPnt;
                        smallestDist = curSmallestDist;
                        nearestVertex = segId;
                    }
                }
                segId.exteriorId++;
            }
            return nearestVertex;
        }

        /// <summary>
        /// No bounds check: exteriorId selects the line and vertexId the point within it.
        /// </summary>
        public DVector2 getVertex(VertexId vertexId)
        {
            return Lines[vertexId.exteriorId].Points[vertexId.vertexId];
        }

        public DVector3 getVertex3(VertexId vertexId)
        {
            return Lines[vertexId.exteriorId].getV3(vertexId.vertexId);
        }

        /// <summary>
        /// Extent check first; then the first line with a segment within maxDist settles the
        /// answer.
        /// </summary>
        public bool IsSegmentNear(DVector2 pos, double maxDist)
        {
            if (this.Extent.isPointInsideWithTolerance(pos, maxDist))
            {
                foreach (DLine line in Lines)
                    if (line.IsSegmentNear(pos, maxDist))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Searches without a distance limit; reading Value throws InvalidOperationException if no
        /// line reports a segment.
        /// </summary>
        public SegmentId getNearestSegment(DVector2 pnt, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor)
        {
            return getNearestSegment(pnt, double.MaxValue, out nearestPnt, out smallestDist, out nearestSegmentFactor).Value;
        }

        /// <summary>
        /// checkLines snaps to the nearest point on any segment, otherwise only to existing
        /// vertices. When nothing is found, snapPos is the default vector and snapDist equals
        /// maxSnapDist.
        /// </summary>
        public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
        {
            if (checkLines)
            {
                SegmentId? seg = getNearestSegment(pos, maxSnapDist, out snapPos, out snapDist, out double _);
                return seg != null;
            }
            VertexId? vertex = getNearestVertex(pos, maxSnapDist, out snapPos, out snapDist);
            return vertex != null;

        }
        public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
        {
            foreach (DLine line in Lines)
                line.AddSnapPositions(pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
        }

        /// <summary>
        /// Always returns null for polylines.
        /// </summary>
        public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
        {
            return null;
        }

        public PathSegment getSegment(SegmentId lineId)
        {
            return Lines[lineId.exteriorId].getSegment(lineId.segmentId);
        }
        #endregion

        #region Adjust and Transform
        public override DGeometry CreateAdjusted(CoordinateSystems.ISpatRef spatRef, bool zAware)
        {
            return CreateAdjustedPolyline(spatRef, zAware);
        }

        /// <summary>
        /// Returns this when spatial reference, Z flag and every adjusted line are unchanged by
        /// reference. Otherwise the extent and length caches are reused, and the Z range only when
        /// Z awareness is unchanged.
        /// </summary>
        public DPolyline CreateAdjustedPolyline(CoordinateSystems.ISpatRef spatRef, bool zAware)
        {
            bool allSame = spatRef == SpatRef && zAware == IsZAware;
            ImmutableArrayFixedSizeBuilder<DLine> lines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = Lines[i].CreateAdjustedLine(spatRef, zAware);
                allSame &= lines[i] == Lines[i];
            }
            if (allSame)
                return this;
            return new DPolyline(lines.MoveToImmutable(), spatRef, zAware,
                CachedExtent,
                zAware == IsZAware ? CachedZMinMax : null,
                CachedLength);
        }

        public override DGeometry CreateTransformed(CoordinateSystems.ICoordTransform transform)
        {
            return CreateTransformedPolyline(transform);
        }

        public DPolyline CreateTransformedPolyline(CoordinateSystems.ICoordTransform transform, double refX = double.NaN)
        {
            // No transform means no change, so this is returned.
            if (transform == null)
                return this;
            CoordinateSystems.ISpatRef spatRef = this.SpatRef;
            if (transform.SetSpatRef)
            {
                // For a geographic target with no refX given, the transformed X of the extent
                // center is computed once and passed to every line, so all lines receive the same
                // reference value.
                if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
                    refX = transform.Transform(this.Extent.Center).X;
                spatRef = transform.TargetSpatRef;
            }
            ImmutableArrayFixedSizeBuilder<DLine> lines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Lines[i].CreateTransformedLine(transform, refX);
            // The spatial reference stays the old one unless the transform sets one; Z awareness
            // comes from the first transformed line.
            return new DPolyline(lines.MoveToImmutable(), spatRef);
        }

        public override DGeometry CreateTransformed3D(CoordinateSystems.ICoordTransform3D transform)
        {
            return CreateTransformed3DPolyline(transform);
        }

        /// <summary>
        /// Same as the 2D version, with the extent center lifted to Z 0 before transforming.
        /// </summary>
        public DPolyline CreateTransformed3DPolyline(CoordinateSystems.ICoordTransform3D transform, double refX = double.NaN)
        {
            if (transform == null)
                return this;
            CoordinateSystems.ISpatRef spatRef = this.SpatRef;
            if (transform.SetSpatRef)
            {
                if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
                    refX = transform.Transform3D(new DVector3(Extent.Center, 0)).X;
                spatRef = transform.TargetSpatRef;
            }
            ImmutableArrayFixedSizeBuilder<DLine> lines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Lines[i].CreateTransformed3DLine(transform, refX);
            return new DPolyline(lines.MoveToImmutable(), spatRef);
        }

        /// <summary>
        /// Reversing changes only the vertex order, so the extent, Z range and length caches are
        /// carried over.
        /// </summary>
        public DPolyline CreateReversedPolyline()
        {
            ImmutableArrayFixedSizeBuilder<DLine> lines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Lines[i].CreateReversedLine();
            return new DPolyline(lines.MoveToImmutable(), SpatRef, IsZAware,
                CachedExtent,
                CachedZMinMax,
                CachedLength);
        }

        public override DGeometry CreateDensified(double maxDist)
        {
            return CreateDensifiedPolyline(maxDist);
        }

        public DPolyline CreateDensifiedPolyline(double maxDist)
        {
            // The flag becomes true once any line comes back as a different instance; if none did,
            // this is returned.
            bool allSame = false;
            IntelligentArrayList<DLine> densLines = new IntelligentArrayList<DLine>(Lines.Length);
            foreach (DLine line in Lines)
            {
                DLine densLine = line.CreateDensifiedLine(maxDist);
                if (densLine != line)
                    allSame = true;
                // Lines that densify to null are dropped; if every line drops, null is returned.
                if (densLine != null)
                    densLines.Add(densLine);
            }

            if (allSame)
            {
                // The old caches are handed on to the densified polyline.
                if (densLines.Count > 0)
                    return new DPolyline(densLines.MoveOrCopyToImmutable(), SpatRef, IsZAware,
                       CachedExtent,
                       CachedZMinMax,
                       CachedLength);
                else
                    return null;
            }
            else
                return this;
        }

        public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
        {
            return CreateGeneralizedPolyline(tolerance, simplifier);
        }

        public DPolyline CreateGeneralizedPolyline(double tolerance, IGeometrySimplifier simplifier)
        {
            // Same pattern as densification but without reusing caches; Create returns null when
            // no line survives.
            bool allSame = false;
            IntelligentArrayList<DLine> gLines = new IntelligentArrayList<DLine>(Lines.Length);
            foreach (DLine line in Lines)
            {
                DLine gLine = line.CreateGeneralizedLine(tolerance, simplifier);
                if (gLine != line)
                    allSame = true;
                if (gLine != null)
                    gLines.Add(gLine);
            }

            if (allSame)
                return Create(gLines.MoveOrCopyToImmutable(), SpatRef, IsZAware);
            else
                return this;
        }

        public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
        {
            return CreateFilteredPolyline(filter, problems);
        }

        /// <summary>
        /// Same pattern; the problems list is passed to the filter of each line.
        /// </summary>
        public DPolyline CreateFilteredPolyline(IVertexFilter filter, List<ProblemPosition> problems)
        {
            bool allSame = false;
            IntelligentArrayList<DLine> fLines = new IntelligentArrayList<DLine>(Lines.Length);
            foreach (DLine line in Lines)
            {
                DLine fLine = line.CreateFilteredLine(filter, problems);
                if (fLine != line)
                    allSame = true;
                if (fLine != null)
                    fLines.Add(fLine);
            }

            if (allSame)
                return Create(fLines.MoveOrCopyToImmutable(), SpatRef, IsZAware);
            else
                return this;
        }

        /// <summary>
        /// Only the line at exteriorId changes, with vertexId passed to it as the insertion index;
        /// the other lines are shared with this polyline.
        /// </summary>
        public DPolyline AddPoint(DVector3 point, VertexId index)
        {
            ImmutableArrayFixedSizeBuilder<DLine> newLines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < Lines.Length; i++)
            {
                if (i == index.exteriorId)
                    newLines[i] = Lines[i].AddPointToLine(point, index.vertexId);
                else
                    newLines[i] = Lines[i];
            }
            return new DPolyline(newLines.MoveToImmutable(), SpatRef);
        }

        public DPolyline RemovePoint(VertexId index)
        {
            ImmutableArrayFixedSizeBuilder<DLine> newLines = new ImmutableArrayFixedSizeBuilder<DLine>(Lines.Length);
            for (int i = 0; i < Lines.Length; i++)
            {
                if (i == index.exteriorId)
                    newLines[i] = Lines[i].RemovePointFromLine(index.vertexId);
                else
                    newLines[i] = Lines[i];
            }
            return new DPolyline(newLines.MoveToImmutable(), SpatRef);
        }

        /// <summary>
        /// Repeatedly merges pairs that GeometryHelpers can join until no pair connects;
        /// allowReversion is passed on to decide whether a line may be reversed to join.
        /// </summary>
        public DPolyline ConnectLines(bool allowReversion = true)
        {
            if (Lines.Length < 2)
                return this;

            List<DLine> resultLines = new List<DLine>(Lines);
            for (int i = 0; i < resultLines.Count; i++)
            {
                for (int j = i + 1; j < resultLines.Count; j++)
                {
                    DLine connectedLine = GeometryHelpers.ConnectIfPossible(resultLines[i], resultLines[j], allowReversion);
                    if (connectedLine != null)
                    {
                        resultLines[i] = connectedLine;
                        resultLines.RemoveAt(j);
                        // After a merge, j is reset so the scan restarts at i+1 and the grown line
                        // is tested again against every remaining line. For A, B, C where C joins
                        // A and then B joins A+C, C is removed at j=2, the scan restarts and B
                        // joins at j=1, leaving one line.
                        j = i;
                    }
                }
            }
            return new DPolyline(resultLines, SpatRef);
        }

        /// <summary>
        /// Each line is intersected with splitline and cut at the crossings; every resulting piece,
        /// and every uncut line, becomes its own single-line polyline.
        /// </summary>
        public List<DPolyline> SplitLine(DLine splitline, bool keepOverlappingParts = false)
        {
            List<DPolyline> resultLines = new List<DPolyline>();
            foreach (DLine line in Lines)
            {
                // A fresh SplitInfo for splitline per line, so intersections recorded for one line
                // do not carry into the next.
                SplitInfo splitLineSI = new SplitInfo(splitline);
                SplitInfo sI = new SplitInfo(line);
                SplitInfo.ComputeIntersections(splitLineSI, sI, false);
                if (sI.SplitCount > 0)
                {
                    DPolyline result = sI.SplitPath(keepOverlappingParts);
                    if (result != null)
                        foreach (DLine _line in result.Lines)
                            resultLines.Add(new DPolyline(_line));
                }
                else
                    resultLines.Add(new DPolyline(line));
            }

            return resultLines;
        }

        /// <summary>
        /// A point farther than Precision.PointsIdenticalTol from a line does not split it; each
        /// nearby point adds a split at its nearest segment and the factor along that segment.
        /// </summary>
        public List<DPolyline> SplitLine(List<DVector2> splitPoints)
        {
            List<DPolyline> resultLines = new List<DPolyline>();
            foreach (DLine line in Lines)
            {
                SplitInfo sI = new SplitInfo(line);
                foreach (DVector2 splitPoint in splitPoints)
                {
                    int? nearestSegment = line.getNearestSegment(splitPoint, Precision.PointsIdenticalTol, out _, out _, out double nearestSegmentFactor);
                    if (nearestSegment != null)
                        sI.Add(new SplitInfo.SecInfo(nearestSegment.Value, nearestSegmentFactor, splitPoint, 0));
                }
                if (sI.SplitCount > 0)
                {
                    DPolyline result = sI.SplitPath(false);
                    if (result != null)
                        foreach (DLine _line in result.Lines)
                            resultLines.Add(new DPolyline(_line));
                }
                else
                    resultLines.Add(new DPolyline(line));
            }

            return resultLines;
        }

        /// <summary>
        /// Clips each line to clipExtent. newLines is created only at the first line that changed,
        /// filled with the lines before it; if no line changed, this is returned.
        /// </summary>
        public DPolyline GetClippedPolyline(Extent clipExtent, double patternLength)
        {
            List<DLine> newLines = null;
            for (int i = 0; i < Lines.Length; i++)
            {
                DLine line = Lines[i];
                List<DLine> clippedLines = line.EnumerateClippedLines(clipExtent, patternLength).ToList();

                // A single result that is the line itself means that line needs no clipping.
                if (clippedLines.Count == 1 && clippedLines[0] == line)
                {
                    // the whole line is used
                    if (newLines != null)
                        newLines.Add(line);
                }
                else
                {
                    if (newLines == null)
                    {
                        newLines = new List<DLine>();
                        for (int j = 0; j < i; j++)
                            newLines.Add(Lines[j]);
                    }
                    // some parts are used or all are split into segments
                    newLines.AddRange(clippedLines);
                }
            }
            if (newLines != null)
                return DPolyline.Create(newLines.ToImmutableArray(), SpatRef, IsZAware);
            else
                return this;
        }
        #endregion

        #region Smooth
        /// <summary>
        /// Smooths each line, drops lines that come back null, and returns null when none remain.
        /// </summary>
        public DPolyline CreateSmoothedVersion(double tolerance)
        {
            IntelligentArrayList<DLine> newLines = new IntelligentArrayList<DLine>(Lines.Length);

            for (int i = 0; i < Lines.Length; ++i)
            {
                DLine newLine = Lines[i].CreateSmoothedVersion(tolerance);

                if (newLine != null)
                    newLines.Add(newLine);
            }

            if (newLines.Count == 0)
                return null;
            else
                return new DPolyline(newLines.MoveOrCopyToImmutable(), SpatRef);
        }
        #endregion

        #region IO
        public DPolylineBuilder CreatePolylineBuilder()
        {
            return new DPolylineBuilder(this);
        }

        public override DGeometryBuilder CreateBuilder()
        {
            return CreatePolylineBuilder();
        }

        public override IAddMissingVertices PrepareMissingVertices()
        {
            return new PolylineMissingVertices(this);
        }

        /// <summary>
        /// Header, 4 bytes for the line count, then each line sized with SRID 0 so the nested lines
        /// carry no SRID of their own; this matches the layout WriteWkbBytes produces.
        /// </summary>
        public override int GetWkbSize(WkbStyle style, int srid)
        {
            int overhead = GetWkbHeaderSize(style, srid);
            int size = overhead + 4;
            foreach (DLine line in Lines)
                size += line.GetWkbSize(style, 0);
            return size;
        }

        public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
        {
            // Written as a WKB MultiLineString: header, Int32 line count, then each line without
            // SRID.
            WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.MultiLineString);
            writeBuffer.WriteInt32(Lines.Length);
            foreach (DLine line in Lines)
                line.WriteWkbBytes(writeBuffer, style, 0);
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Conversions to point, ring, polygon and multipatch types do not succeed: they throw or
        /// return null as requested.
        /// </summary>
        public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Polyline to Point.");
            else
                return null;
        }

        public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                    throw new Exception("Cannot convert Polyline to MultiPoint (Only MultiSingle Conversion was allowed).");
                else
                    return null;
            }

            // A single line becomes a multipoint directly; several lines have their points
            // concatenated in line order.
            if (Lines.Length == 1)
                return new DMultiPoint(Lines[0]);

            IntelligentArrayList<DVector2> points = new IntelligentArrayList<DVector2>(PointCount);
            foreach (DLine line in Lines)
                points.AddRange(line.Points);
            ImmutableArray<DVector2> immutablePoints = points.MoveOrCopyToImmutable();

            // Heights stay a default array when the polyline has no Z; otherwise each line's
            // heights follow the same order as the points.
            ImmutableArray<double> immutableHeights = default(ImmutableArray<double>);
            if (IsZAware)
            {
                IntelligentArrayList<double> pointHeights = new IntelligentArrayList<double>(points.Count);
                foreach (DLine line in Lines)
                    pointHeights.AddRange(line.PointHeights);
                immutableHeights = pointHeights.MoveOrCopyToImmutable();
            }
            return new DMultiPoint(immutablePoints, immutableHeights, SpatRef);
        }

        /// <summary>
        /// Only a one-part polyline converts to a line; that line is returned as is.
        /// </summary>
        public override DLine ToLine(bool multiSingleOnly, bool throwException)
        {
            if (Lines.Length == 1)
                return Lines[0];
            else
            {
                if (throwException)
                    throw new Exception("Cannot convert Polyline with more than one line to a Line.");
                else
                    return null;
            }
        }

        public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
        {
            return this;
        }

        public override DRing ToRing(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Polyline to Ring.");
            else
                return null;
        }

        public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Polyline to SinglePolygon.");
            else
                return null;
        }

        public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Polyline to MultiPolygon.");
            else
                return null;
        }

        /// <summary>
        /// Envelope from the polyline's bounds, refused when only multi/single conversion is
        /// allowed.
        /// </summary>
        public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                    throw new Exception("Cannot convert Polyline to Envelope (Only MultiSingle Conversion was allowed).");
                else
                    return null;
            }

            return this.GetEnvelope();
        }

        public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Polyline to MultiPatch.");
            else
                return null;
        }

        /// <summary>
        /// Wraps this polyline as the sole member of a new collection.
        /// </summary>
        public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
        {
            return new DGeometryCollection(this);
        }
        #endregion

        #region Miscellaneous
        public override DPolyline GetLineComponents()
        {
            return this;
        }

        public override bool IsSame(DGeometry other)
        {
            return IsSamePolyline(other as DPolyline);
        }

        /// <summary>
        /// Order-sensitive: lines are compared pairwise by index, so the same lines in another
        /// order do not match. Reference equality returns true at once, and a null or non-polyline
        /// other gives false.
        /// </summary>
        public bool IsSamePolyline(DPolyline other)
        {
            if (other == this)
                return true;
            else if (other == null)
                return false;
            else
            {
                if (Lines.Length != other.Lines.Length)
                    return false;

                if (IsZAware != other.IsZAware)
                    return false;

                for (int i = 0; i < Lines.Length; i++)
                {
                    if (!Lines[i].IsSameLine(other.Lines[i]))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// exteriorId picks the line; the segment index and factor are passed to that line.
        /// </summary>
        public double GetHeight(SegmentId segmentId, double segmentFactor)
        {
            return Lines[segmentId.exteriorId].GetHeight(segmentId.segmentId, segmentFactor);
        }
        #endregion
    }
}
