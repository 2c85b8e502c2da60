/*
 * Represents a single polyline of 2D vertices, with optional heights, and answers geometric
 * queries on it: length, crossings with vertical and horizontal lines, nearest segment or vertex,
 * hit testing, snapping, and positions spaced along the path. The crossing and nearest-segment
 * queries first reject a probe against the whole Extent. They then narrow to the ExtentPart ranges
 * from ExtentPartLevels that can hold a hit, and test only the segments between each part's
 * firstIndex and lastIndex. The spacing enumerators are lazy iterators that walk segment by
 * segment, carrying leftover distance from one segment to the next. Length is computed once and
 * kept in CachedLength.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public abstract partial class DPath : DPointCollection
    {
        /// <summary>
        /// Holds the computed path length. It stays null until Length is first read, unless a
        /// constructor passes a value in.
        /// </summary>
        public Cached<double> CachedLength { get; private set; }

        /// <summary>
        /// Shares the source path's CachedLength, so a length already computed there is not
        /// computed again.
        /// </summary>
        protected DPath(DPath path) : base(path)
        {
            CachedLength = path.CachedLength;
        }

        /// <summary>
        /// These constructors leave CachedLength null, so Length computes it from Points on first
        /// access.
        /// </summary>
        protected DPath(ImmutableArray<DVector2> _verts, ISpatRef spatRef) : base(_verts, spatRef) {}
        protected DPath(ImmutableArray<DVector2> _verts, ImmutableArray<double> pointHeights, ISpatRef spatRef) : base(_verts, pointHeights, spatRef) {}
        /// <summary>
        /// Takes precomputed caches so a derived path can reuse extents, part levels, height range
        /// and length without computing them again.
        /// </summary>
        protected DPath(ImmutableArray<DVector2> _verts, ImmutableArray<double> pointHeights, ISpatRef spatRef, Cached<Extent> cachedExtent, Cached<ExtentPartLevels> cachedExtentParts, Cached<MinMax> cachedZMinMax, Cached<double> cachedLength) : base(_verts, pointHeights, spatRef, cachedExtent, cachedExtentParts, cachedZMinMax)
        {
            CachedLength = cachedLength;
        }

        protected DPath(ICollection<DVector3> verts, ISpatRef spatRef, bool zAware) : base(verts, spatRef, zAware) { }

        /// <summary>
        /// A path is one part, so its first vertex stands for the whole geometry; this needs at
        /// least one point.
        /// </summary>
        public override IEnumerable<DVector2> OnePointPerPart
        {
            get
            {
                yield return Points[0];
            }
        }

        /// <summary>
        /// A single path enumerates only itself.
        /// </summary>
        public override IEnumerable<DPath> EnumeratePaths()
        {
            yield return this;
        }

        public double Length
        {
            get
            {
                // Null means not yet computed. The sum from GeometryHelpers.ComputeLength is
                // stored so later reads return the cached value.
                if (CachedLength == null)
                    CachedLength = new Cached<double>(GeometryHelpers.ComputeLength(Points));
                return CachedLength.Value;
            }
        }

        /// <summary>
        /// StartPoint and EndPoint index Points directly, so they need a non-empty path.
        /// </summary>
        public DVector2 StartPoint
        {
            get { return Points[0]; }
        }

        public DVector3 StartPoint3D
        {
            get { return getV3(0); }
        }

        public DVector2 EndPoint
        {
            get { return Points[Points.Length - 1]; }
        }

        public DVector3 EndPoint3D
        {
            get { return getV3(Points.Length - 1); }
        }

        /// <summary>
        ///   Gets the amount of cuts of the line at x. Note: This value doesn't
        ///   correspond to a parity bit
        /// </summary>
        public int getCutsAtX(ref List<double> cuts, double testx)
        {
            // Rejects a testx outside the horizontal extent before any segment is examined; the
            // method then returns 0 and leaves cuts untouched.
            Extent extent = Extent;
            if (testx < extent.Min.X || testx > extent.Max.X)
                return 0;
            int i, newIndex, ib, ie;
            int count = 0;
            // Only parts whose extent spans testx are visited. Segment i joins Points[i] and
            // Points[i+1], so i stops one short of lastIndex.
            foreach (ExtentPart part in ExtentPartLevels.GetPartsWhereXIsInside(testx))
            {
                ib = part.firstIndex;
                for (ie = part.lastIndex, i = ib; i < ie; i++)
                {
                    newIndex = i + 1;
                    // A segment crosses when exactly one end lies strictly right of testx. A
                    // vertex exactly on testx counts as left, so two segments meeting there across
                    // the line give one cut, not two. A vertical segment is never counted, which
                    // keeps the division below away from equal X values.
                    if (Points[i].X > testx != Points[newIndex].X > testx)
                    {
                        // Linear interpolation of Y at testx; segment (0,0)-(2,4) with testx 1
                        // gives 4*(1-0)/(2-0)+0 = 2. Cuts are appended, so earlier entries stay in
                        // the list, and the returned count covers only this call's additions.
                        cuts.Add((Points[newIndex].Y - Points[i].Y) * (testx - Points[i].X) / (Points[newIndex].X - Points[i].X) + Points[i].Y);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        ///   Gets the amount of cuts of the line at y. Note: This value doesn't
        ///   correspond to a parity bit
        /// </summary>
        public int getCutsAtY(ref List<double> cuts, double testy)
        {
            // Mirror of getCutsAtX with X and Y swapped. It rejects a testy outside the vertical
            // extent and counts segments with exactly one end strictly above testy.
            Extent extent = Extent;
            if (testy < extent.Min.Y || testy > extent.Max.Y)
                return 0;
            int i, newIndex, ib, ie;
            int count = 0;
            foreach (ExtentPart part in ExtentPartLevels.GetPartsWhereYIsInside(testy))
            {
                ib = part.firstIndex;
                for (ie = part.lastIndex, i = ib; i < ie; i++)
                {
                    newIndex = i + 1;
                    if (Points[i].Y > testy != Points[newIndex].Y > testy)
                    {
                        // Interpolates X at testy; segment (1,0)-(3,2) with testy 1 gives
                        // (3-1)*(1-0)/(2-0)+1 = 2.
                        cuts.Add((Points[newIndex].X - Points[i].X) * (testy - Points[i].Y) / (Points[newIndex].Y - Points[i].Y) + Points[i].X);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Segment i runs from Points[i] to Points[i+1], so a valid i is 0 to Points.Length - 2.
        /// </summary>
        public PathSegment getSegment(int i)
        {
            return new PathSegment(Points[i], Points[i + 1]);
        }

        /// <summary>
        /// Lazily yields one two-point DLine per segment, so n points give n - 1 lines. Heights are
        /// copied only when IsZAware; otherwise a default array is passed.
        /// </summary>
        public IEnumerable<DLine> GetSegmentsAsLines()
        {
            for (int i = 0; i < Points.Length - 1; i++)
            {
                ImmutableArray<DVector2> _wpos = ImmutableArray.Create<DVector2>(Points[i], Points[i + 1]);
                ImmutableArray<double> pointHeights = IsZAware ? ImmutableArray.Create<double>(PointHeights[i], PointHeights[i + 1]) : default(ImmutableArray<double>);
                yield return new DLine(_wpos, pointHeights, SpatRef);
            }
        }

        /// <summary>
        /// Casts a ray from pos to the left along its Y and reports the crossing nearest to pos. If
        /// y lies outside the extent, index is -1 and isec is DVector2.Zero. If no crossing is
        /// found, index is -1 and isec is (double.MinValue, y).
        /// </summary>
        public void getFirstCutLeftOf(DVector2 pos, out int index, out DVector2 isec)
        {
            index = -1;
            isec = DVector2.Zero;
            double x = pos.X;
            double y = pos.Y;
            Extent extent = Extent;
            if (y < extent.Min.Y || y > extent.Max.Y)
                return;
            double newX;
            double bestX = double.MinValue;
            int bestIndex = -1;
            int i, ib, ie, newIndex;

            foreach (ExtentPart part in ExtentPartLevels.GetPartsWhereYIsInside(y))
            {
                // Skips a part whose right edge lies left of the best crossing so far, since it
                // cannot hold a nearer one. Also skips a part whose left edge lies right of pos,
                // since all its crossings would be on the right.
                if (bestX <= part.extent.Max.X && x >= part.extent.Min.X)
                {
                    ib = part.firstIndex;
                    for (ie = part.lastIndex, i = ib; i < ie; i++)
                    {
                        newIndex = i + 1;
                        // Uses the same strict crossing rule as getCutsAtY. A candidate must lie
                        // strictly left of pos and right of the current best; from pos (5,1),
                        // crossings at X 1 and 3 give the index of the X 3 segment and isec (3,1).
                        if (Points[i].Y > y != Points[newIndex].Y > y)
                        {
                            newX = (Points[newIndex].X - Points[i].X) * (y - Points[i].Y) / (Points[newIndex].Y - Points[i].Y) + Points[i].X;
                            if (newX < x && newX > bestX)
                            {
                                bestIndex = i;
                                bestX = newX;
                            }
                        }
                    }
                }
            }
            index = bestIndex;
            isec = new DVector2(bestX, y);
        }

        /// <summary>
        /// Casts a ray upward from (pointX, pointY) and returns the index of the segment with the
        /// lowest crossing strictly above pointY, or null. leftSide tells whether that segment runs
        /// toward smaller X.
        /// </summary>
        public int? getNearestCutAtXAboveY(
            double pointX,
            double pointY,
            out double nearestY,
            out bool leftSide)
        {
            leftSide = true;
            nearestY = double.MaxValue;
            Extent extent = Extent;
            // A point beside the extent or above its top cannot have a crossing above it.
            if (pointX < extent.Min.X || pointX > extent.Max.X || pointY > extent.Max.Y)
                return null;

            double newY;
            int? nearestCut = null;
            int i, ib, ie, newIndex;

            foreach (ExtentPart part in ExtentPartLevels.GetPartsWhereXIsInside(pointX))
            {
                // Parts lying wholly below the point, or wholly above the nearest crossing found
                // so far, are skipped.
                if (pointY <= part.extent.Max.Y && nearestY >= part.extent.Min.Y)
                {
                    ib = part.firstIndex;
                    for (ie = part.lastIndex, i = ib; i < ie; i++)
                    {
                        newIndex = i + 1;
                        if (Points[i].X > pointX != Points[newIndex].X > pointX)
                        {
                            newY = (Points[newIndex].Y - Points[i].Y) * (pointX - Points[i].X) / (Points[newIndex].X - Points[i].X) + Points[i].Y;
                            if (newY < nearestY && newY > pointY)
                            {
                                nearestCut = i;
                                nearestY = newY;
                                // True when the segment runs from larger to smaller X, such as
                                // (4,2) to (0,2). It keeps its initial true when nothing is found.
                                leftSide = Points[i].X > Points[newIndex].X;
                            }
                        }
                    }
                }
            }
            return nearestCut;
        }

        /// <summary>
        /// Searches without a distance limit and discards the closest point.
        /// </summary>
        public double getDistanceToPath(DVector2 p)
        {
            DVector2 closestPoint;
            double distance;
            getNearestSegment(p, out closestPoint, out distance);
            return distance;
        }

        public int getNearestSegment(DVector2 p, out DVector2 nearestPnt, out double smallestDist)
        {
            double segmentFactor;
            // Passes double.MaxValue as the limit and unwraps the nullable index with .Value,
            // which throws InvalidOperationException if no segment is found.
            return getNearestSegment(p, double.MaxValue, out nearestPnt, out smallestDist, out segmentFactor).Value;
        }

        /// <summary>
        /// Returns the index of the segment nearest to p within maxDist, or null. smallestDist
        /// starts at maxDist and shrinks with each hit. The comparison is &lt;=, so a segment
        /// exactly at maxDist counts and ties go to the later segment. segmentFactor stays
        /// double.MinValue when nothing is found.
        /// </summary>
        public int? getNearestSegment(DVector2 p, double maxDist, out DVector2 nearestPnt, out double smallestDist, out double segmentFactor)
        {
            nearestPnt = default(DVector2);
            smallestDist = maxDist;
            int? nearestIndex = null;
            segmentFactor = double.MinValue;
            double dist, sf;
            DVector2 curPnt;

            // Quick rejection against the whole extent enlarged by the tolerance.
            if (Extent.isPointInsideWithTolerance(in p, smallestDist))
            {
                int i, end;
                // The part list is taken once with the starting limit maxDist. The shrinking
                // smallestDist only affects the per-segment comparison.
                foreach (ExtentPart part in ExtentPartLevels.GetPartsWherePointIsInsideWithTolerance(p, smallestDist))
                {
                    i = part.firstIndex;
                    for (end = part.lastIndex; i < end; ++i)
                    {
                        // Precision goes to the distance helper, which returns the distance and
                        // fills the nearest point and its factor along the segment.
                        dist = GeometryHelpers.GetDistPointSegmentWithTolerance(Precision, Points[i], Points[i + 1], p, out curPnt, out sf);
                        if (dist <= smallestDist)
                        {
                            nearestPnt = curPnt;
                            smallestDist = dist;
                            nearestIndex = i;
                            segmentFactor = sf;
                        }
                    }
                }
            }
            return nearestIndex;
        }

        /// <summary>
        /// Lazily yields every segment within maxDist of p, in part order rather than sorted by
        /// distance. One NearSegment value is filled for each segment tested; its SegmentId is set
        /// only when the segment qualifies.
        /// </summary>
        public IEnumerable<NearSegment> EnumerateNearSegments(DVector2 p, double maxDist)
        {
            NearSegment nearSeg = new NearSegment();

            if (Extent.isPointInsideWithTolerance(in p, maxDist))
            {
                foreach (ExtentPart part in ExtentPartLevels.GetPartsWherePointIsInsideWithTolerance(p, maxDist))
                {
                    int i = part.firstIndex;
                    for (int end = part.lastIndex; i < end; ++i)
                    {
                        nearSeg.Distance = GeometryHelpers.GetDistPointSegmentWithTolerance(Precision, Points[i], Points[i + 1], p, out nearSeg.NearestPoint, out nearSeg.SegmentFactor);
                        if (nearSeg.Distance <= maxDist)
                        {
                            nearSeg.SegmentId = i;
                            yield return nearSeg;
                        }
                    }
                }
            }
        }

        public bool IsSegmentNear(DVector2 p, double maxDist)
        {
            // Any stops the iterator at the first qualifying segment, so no further distances are
            // computed.
            return EnumerateNearSegments(p, maxDist).Any();
        }

        /// <summary>
        /// A point hits the path when it lies within tolerance of any segment, boundary included.
        /// </summary>
        public sealed override bool HitTest(DVector2 point, double tolerance)
        {
            return IsSegmentNear(point, tolerance);
        }

        /// <summary>
        /// checkLines chooses between the nearest point on any segment and the nearest vertex only.
        /// The result tells whether anything lay within maxSnapDist.
        /// </summary>
        public sealed override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
        {
            if (checkLines)
            {
                double segmentFactor;
                return getNearestSegment(pos, maxSnapDist, out snapPos, out snapDist, out segmentFactor) != null;
            }
            return getNearestVertex(pos, maxSnapDist, out snapPos, out snapDist) != null;
        }

        /// <summary>
        /// Adds at most one SnapPosition per call. With line snaps allowed, a vertex within
        /// maxSnapDist wins over a point inside a segment, even when the segment point is closer.
        /// Without line snaps, only vertices are considered.
        /// </summary>
        public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
        {
            DVector2 snapPos;
            double snapDist;

            if (allowLineSnaps)
            {
                double segmentFactor;
                int? segmentId = getNearestSegment(pos, maxSnapDist, out snapPos, out snapDist, out segmentFactor);
                if (segmentId != null)
                {
                    // A factor of exactly 0 or 1 means the closest point is a segment end. It is
                    // recorded as a vertex snap carrying the segment id and factor, not a vertex
                    // id.
                    if (segmentFactor == 0.0 || segmentFactor == 1.0)
                    {
                        snapPositions.Add(new SnapPosition(
                            this,
                            allowTracing,
                            segmentId.Value,
                            segmentFactor,
                            snapPos,
                            snapDist,
                            Snapped.VertexSnap, snapInfo
                        ));
                        return;
                    }

                    DVector2 vertexPos;
                    double vertexDist;
                    // The nearest point lies inside a segment, so any vertex in range is looked
                    // for before settling on a line snap.
                    int? vertexId = getNearestVertex(pos, maxSnapDist, out vertexPos, out vertexDist);
                    if (vertexId != null)
                    {
                        snapPositions.Add(new SnapPosition(
                            this,
                            allowTracing,
                            vertexId.Value,
                            0.0,
                            vertexPos,
                            vertexDist,
                            Snapped.VertexSnap,
                            snapInfo
                        ));
                    }
                    else
                    {
                        snapPositions.Add(new SnapPosition(
                            this,
                            allowTracing,
                            segmentId.Value,
                            segmentFactor,
                            snapPos,
                            snapDist,
                            Snapped.LineSnap,
                            snapInfo
                        ));
                    }
                }
            }
            else
            {
                int? vertexId = getNearestVertex(pos, maxSnapDist, out snapPos, out snapDist);
                if (vertexId != null)
                {
                    snapPositions.Add(new SnapPosition(
                        this,
                        allowTracing,
                        vertexId.Value,
                        0.0,
                        snapPos,
                        snapDist,
                        Snapped.VertexSnap, snapInfo
                    ));
                }
            }
        }

        /// <summary>
        /// Turns each vertex list from a clip result into a DLine without heights; derived paths
        /// can override this to build other geometry.
        /// </summary>
        protected virtual IEnumerable<DPath> processClipResultEx(List<ImmutableArray<DVector2>> clipResult)
        {
            foreach (ImmutableArray<DVector2> line in clipResult)
                yield return new DLine(line, SpatRef);
        }

        /// <summary>
        /// Lazily yields segment index and factor pairs: the start of each segment walked, the
        /// position at distance offset, the vertices passed, positions from the pointEvery spacing
        /// loop, and the path end. Because this is an iterator, the negative-offset exception is
        /// raised on the first MoveNext, not when the method is called.
        /// </summary>
        public IEnumerable<SegmentPosition> EnumeratePointsAlongPath(double offset, double pointEvery)
        {
            int i;
            double fraction;
            DVector2 abPos, ab, point, defaultPoint;

            double segLen;
            if (offset < 0)
            {
                throw new ArgumentException("offset is negative, this is not supported.");
            }
            else
            {
                for (i = 0; i < Points.Length - 1; ++i)
                {
                    yield return createSegmentPosition(i, 0.0);

                    fraction = offset;
                    abPos = Points[i];
                    ab = Points[i + 1] - abPos;
                    segLen = ab.Length();

                    // Consumes whole segment lengths until the remaining distance fits inside one
                    // segment. With points (0,0),(4,0),(10,0) and offset 6, segment 0 has length
                    // 4, so fraction becomes 2 on segment 1, and segment 1 at factor 2/6, the
                    // point (6,0), is yielded.
                    while (fraction > segLen)
                    {
                        // No segment remains to move into, so the distance runs past the path end
                        // and enumeration stops.
                        if (i >= Points.Length - 2)
                            yield break;

                        abPos = Points[++i];
                        ab = Points[i + 1] - abPos;
                        // Steps over zero-length segments so the segLen used in the division is
                        // never zero. If stepping reaches the last segment, enumeration stops.
                        if (ab.X == 0.0 && ab.Y == 0.0)
                        {
                            while (ab.X == 0.0 && ab.Y == 0.0)
                            {
                                if (i >= Points.Length - 2)
                                    yield break;
                                abPos = Points[++i];
                                ab = Points[i + 1] - abPos;
                            }
                            if (i >= Points.Length - 2)
                                yield break;
                            abPos = Points[i];
                            ab = Points[i + 1] - abPos;
                        }

                        // fraction loses the length of the segment just left; segLen then becomes
                        // the new segment's length.
                        fraction -= segLen;
                        segLen = ab.Length();

                        // A vertex passed without reaching the target is also yielded, at factor
                        // 0.
                        if (!(fraction <= segLen))
                        {
                            yield return createSegmentPosition(i, 0.0);
                        }
                    }

                    point = abPos + ab * (fraction / segLen);
                    yield return createSegmentPosition(i, fraction / segLen);

                    // From here the spacing uses pointEvery. defaultPoint keeps the position
                    // placed by offset so created can compare it with the last position placed.
                    offset = pointEvery;
                    defaultPoint = point;
                    bool found;
                    do
                    {
                        found = false;
                        // Each do pass restarts fraction at offset, measured from the start of
                        // segment i.
                        fraction = offset;
                        for (; i < Points.Length - 1; ++i)
                        {
                            abPos = Points[i];
                            ab = Points[i + 1] - abPos;
                            segLen = ab.Length();
                            while (fraction > segLen)
                            {
                                if (i >= Points.Length - 2)
                                    yield break;
                                abPos = Points[++i];
                                ab = Points[i + 1] - abPos;
                                if (ab.X == 0.0 && ab.Y == 0.0)
                                {
                                    while (ab.X == 0.0 && ab.Y == 0.0)
                                    {
                                        if (i >= Points.Length - 2)
                                            yield break;
                                        abPos = Points[++i];
                                        ab = Points[i + 1] - abPos;
                                    }
                                    if (i >= Points.Length - 2)
                                        yield break;
                                    abPos = Points[i];
                                    ab = Points[i + 1] - abPos;
                                }

                                fraction -= segLen;
                                segLen = ab.Length();

                                if (fraction <= segLen)
                                {
                                    found = true;
                                    yield return createSegmentPosition(i, fraction / segLen);
                                    point = abPos + ab * (fraction / segLen);
                                    offset = pointEvery;
                                    // The decrement cancels the for loop's increment, so i stays
                                    // on the segment just used.
                                    i--;
                                    break;
                                }

                                yield return createSegmentPosition(i, 0.0);
                            }
                        }
                    } while (found);

                    // When created holds for the last placed point and defaultPoint, the path end
                    // is yielded and enumeration stops.
                    if (created(point, defaultPoint))
                    {
                        yield return createSegmentPosition(Points.Length - 2, 1.0);
                        yield break;
                    }

                    // Carries the unused rest of the current segment into the next offset;
                    // pointEvery 10, segLen 8 and fraction 5 leave offset 10 - 3 = 7.
                    offset -= (segLen - fraction);
                }

                // The path end is reported as the last segment at factor 1.
                yield return createSegmentPosition(Points.Length - 2, 1.0);
            }
        }

        /// <summary>
        /// Walks the path the same way as EnumeratePointsAlongPath. Each position is paired with
        /// Length minus a distance from the start, built from getDistToIndex and the part of the
        /// current segment covered.
        /// </summary>
        public IEnumerable<(SegmentPosition, double)> EnumeratePointsAndDistToEndAlongPath(double offset, double pointEvery, bool singleIfShorterThanDoubleOffset = false)
        {
            int i;
            double fraction;
            DVector2 abPos, ab, point, defaultPoint;

            double segLen, totalLen;
            if (offset < 0)
            {
                throw new ArgumentException("offset is negative, this is not supported.");
            }
            else
            {
                // A path no longer than twice offset yields a single position and stops. The
                // target is the midpoint of the straight line from first to last vertex, moved
                // onto the nearest segment. The paired value, Length - 2 * offset, is zero or
                // negative here; length 8 and offset 5 give -2.
                if (singleIfShorterThanDoubleOffset && Length <= 2.0 * offset)
                {
                    DVector2 middle = Points[0] + (EndPoint - Points[0]) * 0.5;
                    double startFactor;
                    int startId = getNearestSegment(middle, double.MaxValue, out _, out _, out startFactor).Value;
                    yield return ((createSegmentPosition(startId, startFactor), Length - 2.0 * offset));
                    yield break;
                }
                
                for (i = 0; i < Points.Length - 1; ++i)
                {
                    // The first vertex pairs with the full Length; later vertices subtract
                    // getDistToIndex(i).
                    yield return ((createSegmentPosition(i, 0.0), Length - (i == 0 ? 0.0 : getDistToIndex(i))));

                    fraction = offset;
                    abPos = Points[i];
                    ab = Points[i + 1] - abPos;
                    segLen = ab.Length();

                    while (fraction > segLen)
                    {
                        if (i >= Points.Length - 2)
                            yield break;

                        // Read before i advances, then added to the new segment's length for the
                        // value of a passed vertex.
                        totalLen = getDistToIndex(i);

                        abPos = Points[++i];
                        ab = Points[i + 1] - abPos;

                        if (ab.X == 0.0 && ab.Y == 0.0)
                        {
                            while (ab.X == 0.0 && ab.Y == 0.0)
                            {
                                if (i >= Points.Length - 2)
                                    yield break;
                                abPos = Points[++i];
                                ab = Points[i + 1] - abPos;
                            }
                            if (i >= Points.Length - 2)
                                yield break;
                            abPos = Points[i];
                            ab = Points[i + 1] - abPos;
                        }

                        fraction -= segLen;
                        segLen = ab.Length();

                        if (!(fraction <= segLen))
                        {
                            yield return ((createSegmentPosition(i, 0.0), Length - (totalLen + segLen)));
                        }
                    }

                    point = abPos + ab * (fraction / segLen);
                    // fraction / segLen times ab.Length() equals fraction here, since segLen was
                    // taken from ab.
                    yield return ((createSegmentPosition(i, fraction / segLen), Length - (getDistToIndex(i) + (fraction / segLen) * ab.Length())));

                    offset = pointEvery;
                    defaultPoint = point;
                    bool found;
                    do
                    {
                        found = false;
                        fraction = offset;
                        for (; i < Points.Length - 1; ++i)
                        {
                            // Recomputed for each segment the for loop visits, and combined with
                            // segLen for vertices passed inside the while loop.
                            totalLen = getDistToIndex(i);

                            abPos = Points[i];
                            ab = Points[i + 1] - abPos;
                            segLen = ab.Length();
                            while (fraction > segLen)
                            {
                                if (i >= Points.Length - 2)
                                    yield break;

                                abPos = Points[++i];
                                ab = Points[i + 1] - abPos;
                                if (ab.X == 0.0 && ab.Y == 0.0)
                                {
                                    while (ab.X == 0.0 && ab.Y == 0.0)
                                    {
                                        if (i >= Points.Length - 2)
                                            yield break;
                                        abPos = Points[++i];
                                        ab = Points[i + 1] - abPos;
                                    }
                                    if (i >= Points.Length - 2)
                                        yield break;
                                    abPos = Points[i];
                                    ab = Points[i + 1] - abPos;
                                }
                                
                                fraction -= segLen;
                                segLen = ab.Length();

                                if (fraction <= segLen)
                                {
                                    found = true;
                                    // fraction is the distance into segment i, so the value is
                                    // Length minus getDistToIndex(i) plus that distance.
                                    yield return ((createSegmentPosition(i, fraction / segLen), Length - (getDistToIndex(i) + fraction)));
                                    point = abPos + ab * (fraction / segLen);
                                    offset = pointEvery;
                                    i--;
                                    break;
                                }

                                yield return ((createSegmentPosition(i, 0.0), Length - (totalLen + segLen)));
                            }
                        }
                    } while (found);

                    if (created(point, defaultPoint))
                    {
                        // Here the value subtracts the straight-line distance from the last placed
                        // point to EndPoint.
                        yield return ((createSegmentPosition(Points.Length - 2, 1.0), Length - EndPoint.DistanceToVector(point)));
                        yield break;
                    }

                    offset -= (segLen - fraction);
                }

                // The final end position is paired with the length of the last segment.
                yield return ((createSegmentPosition(Points.Length - 2, 1.0), EndPoint.DistanceToVector(Points[Points.Length - 2])));
            }
        }

        /// <summary>
        /// Returns the height at a position on segment segmentId. Factors of exactly 0 and 1 read
        /// the stored vertex height; other factors interpolate linearly, so heights 10 and 20 at
        /// factor 0.25 give 10 + 0.25 * 10 = 12.5.
        /// </summary>
        public double GetHeight(int segmentId, double segmentFactor)
        {
            if (segmentFactor == 0.0)
                return PointHeights[segmentId];
            if (segmentFactor == 1.0)
                return PointHeights[segmentId + 1];
            return PointHeights[segmentId] + segmentFactor * (PointHeights[segmentId + 1] - PointHeights[segmentId]);
        }
    }
}
