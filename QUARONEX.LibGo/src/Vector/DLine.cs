/*
 * Represents an immutable line of at least two planar points with optional per-point heights,
 * built through null-returning Create factories or throwing constructors. Derived lines are new
 * objects: reversed, adjusted, densified, generalized, filtered, transformed, smoothed or edited.
 * Several of them pass still-valid cached extent, Z range, length or label point values into the
 * caching constructor. Validation removes duplicate points with Precision, splits self-overlaps
 * with SplitInfo and reconnects the pieces, storing the outcome in cachedValidLine so later checks
 * reuse it. The class also sizes and writes WKB and converts to other geometry types, refusing
 * types a line cannot become.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DLine : DPath
    {
        /// <summary>
        /// Outcome of the last GetValid run. A null field means no validation has run yet. A Value
        /// equal to this means the line is valid, another geometry means the repaired line, and a
        /// null Value means the line degenerated.
        /// </summary>
        Cached<DGeometry> cachedValidLine;

        /// <summary>
        /// Label point cache carried over by the copy constructor and by adjusted and densified
        /// lines; reversed lines get null.
        /// </summary>
        public Cached<DVector2> CachedLabelPoint { get; private set; }

        /// <summary>
        /// Joins lines end to start by dropping the accumulated line's last point before each later
        /// line is appended, so each joint takes the next line's first point. Null or empty input
        /// returns null, a single line is returned itself, and the first line's spatial reference
        /// and Z awareness are used for the result.
        /// </summary>
        public static DLine ConcatenateLines(params DLine[] lines)
        {
            if (lines == null || lines.Length == 0)
            {
                return null;
            }
            if (lines.Length == 1)
            {
                return lines[0];
            }

            // Each joint is shared, so the total is one plus (PointCount - 1) per line: lines of
            // 3, 4 and 2 points give 1 + 2 + 3 + 1 = 7 points.
            int pointCapacity = 1;
            for (int i = 0; i < lines.Length; i++)
            {
                pointCapacity += (lines[i].PointCount - 1);
            }

            DLineBuilder builder = new DLineBuilder(lines[0].SpatRef, lines[0].IsZAware, pointCapacity);
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    // Removing the previous last point before AddRange keeps the joint from
                    // appearing twice.
                    builder.RemoveAt(builder.PointCount - 1);
                }
                DLine line = lines[i];
                builder.AddRange(line.Points, line.PointHeights);
            }

            return builder.BuildLine();
        }

        /// <summary>
        /// Builds a two-point line without heights.
        /// </summary>
        public static DLine Create(DVector2 from, DVector2 to, ISpatRef spatRef)
        {
            return new DLine(ImmutableArray.Create(from, to), spatRef);
        }

        public static DLine Create(DVector3 from, DVector3 to, ISpatRef spatRef)
        {
            // Splits the 3D endpoints into planar points and a matching two-entry height array.
            return new DLine(ImmutableArray.Create(from.getVec2(), to.getVec2()), ImmutableArray.Create(from.Z, to.Z), spatRef);
        }

        public static DLine Create(ImmutableArray<DVector2> points, ISpatRef spatRef)
        {
            // A default or too-short array yields null here, whereas the constructors throw for
            // the same input.
            if (points.IsDefault || points.Length < 2)
            {
                return null;
            }
            return new DLine(points, spatRef);
        }

        public static DLine Create(ImmutableArray<DVector2> points, ImmutableArray<double> heights, ISpatRef spatRef)
        {
            if (points.IsDefault || points.Length < 2)
            {
                return null;
            }
            return new DLine(points, heights, spatRef);
        }

        /// <summary>
        /// Copy constructor; the label point cache is copied along with the base state.
        /// </summary>
        public DLine(DLine line)
            : base(line)
        {
            this.CachedLabelPoint = line.CachedLabelPoint;
        }

        public DLine(DPath path)
            : base(path)
        {
            // The point count is checked after the base constructor runs, so a short path throws
            // only at this point.
            if (path.Points.Length < 2)
            {
                throw new Exception("Cannot create line with less than 2 points.");
            }
        }

        public DLine(ImmutableArray<DVector2> _verts, ISpatRef spatRef)
            : base(_verts, spatRef)
        {
            if (_verts.Length < 2)
            {
                throw new Exception("Cannot create line with less than 2 points.");
            }
        }

        public DLine(ImmutableArray<DVector2> _verts, ImmutableArray<double> pointHeights, ISpatRef spatRef)
            : base(_verts, pointHeights, spatRef)
        {
            if (_verts.Length < 2)
            {
                throw new Exception("Cannot create line with less than 2 points.");
            }
        }
        
        /// <summary>
        /// Caching constructor: callers pass caches that still fit the new points, or null for
        /// those that no longer do.
        /// </summary>
        public DLine(ImmutableArray<DVector2> _verts, ImmutableArray<double> pointHeights, ISpatRef spatRef, Cached<Extent> cachedExtent, Cached<ExtentPartLevels> cachedExtentParts, Cached<MinMax> cachedZMinMax, Cached<double> cachedLength, Cached<DVector2> cachedLabelPoint)
            : base(_verts, pointHeights, spatRef, cachedExtent, cachedExtentParts, cachedZMinMax, cachedLength)
        {
            if (_verts.Length < 2)
            {
                throw new Exception("Cannot create line with less than 2 points.");
            }
            this.CachedLabelPoint = cachedLabelPoint;
        }

        public DLine(ICollection<DVector3> verts, ISpatRef spatRef, bool zAware)
            : base(verts, spatRef, zAware)
        {
            if (verts.Count < 2)
            {
                throw new Exception("Cannot create line with less than 2 points.");
            }
        }

        public override GeometryType GeoType
        {
            // Reports Path, not a line-specific type.
            get { return GeometryType.Path; }
        }

        public override int GeometryCount => 1;

        public override bool IsValid()
        {
            // Runs a full validation without collecting problems and treats the line as valid only
            // when the result is this line itself.
            return GetValid(null, false) == this;
        }

        public override bool IsConfirmedValid()
        {
            // Only reads the cache, so a line that was never validated reports false even if it is
            // valid.
            return cachedValidLine != null && cachedValidLine.Value == this;
        }

        /// <summary>
        /// Recomputes when nothing is cached, or when a problem list is supplied and the cached
        /// result is a repair, so the list gets filled. A cached valid result is returned without
        /// adding problems.
        /// </summary>
        public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            if (cachedValidLine == null || (problems != null && cachedValidLine.Value != this))
            {
                // Null here means too few distinct points remain, which is handled below as
                // degenerate.
                DLine duplicatesRemoved = Precision.RemoveDuplicatesFromLine(this, problems);
                // With unmodifiedIsValid, a line unchanged by duplicate removal skips the
                // self-intersection check entirely.
                if (unmodifiedIsValid && (duplicatesRemoved == this))
                {
                    cachedValidLine = new Cached<DGeometry>(this);
                    return this;
                }
                DGeometry validLine;
                if (duplicatesRemoved != null)
                {
                    SplitInfo splitInfo = new SplitInfo(duplicatesRemoved);
                    splitInfo.ComputeSelfIntersections();
                    // Only intersections with a nonzero discard value lead to splitting; otherwise
                    // the deduplicated line stands.
                    if (splitInfo.Intersections.Any(i => i.discard != 0))
                    {
                        DPolyline otherParts;
                        // SplitPath returns the problem parts and, through otherParts, the
                        // remaining parts; each remaining part is reported as a SelfOverlap at its
                        // start point.
                        DPolyline problemParts = splitInfo.SplitPath(false, out otherParts);
                        if (otherParts != null)
                        {
                            if (problems != null)
                            {
                                foreach (DLine otherPart in otherParts.Lines)
                                {
                                    problems.Add(new ProblemPosition(GeometryProblem.SelfOverlap, otherPart.StartPoint));
                                }
                            }
                            List<DLine> lines = new List<DLine>();
                            if (problemParts != null)
                            {
                                lines.AddRange(problemParts.Lines);
                            }
                            lines.AddRange(otherParts.Lines);
                            // Both sets of parts go into one polyline so that ConnectLines can
                            // join them back into a single repaired geometry.
                            problemParts = new DPolyline(lines, SpatRef);
                            validLine = problemParts.ConnectLines(false);
                        }
                        else
                        {
                            validLine = duplicatesRemoved;
                        }
                    }
                    else
                    {
                        validLine = duplicatesRemoved;
                    }
                }
                else
                {
                    validLine = null;
                }
                // A repaired result is marked valid so its own GetValid returns it at once; a null
                // result is reported as Degenerated at this line's start point.
                if (validLine != this)
                {
                    if (validLine != null)
                    {
                        validLine.SetIsValid();
                    }
                    else
                    {
                        problems?.Add(new ProblemPosition(GeometryProblem.Degenerated, StartPoint));
                    }
                    cachedValidLine = new Cached<DGeometry>(validLine);
                }
                else
                {
                    cachedValidLine = new Cached<DGeometry>(this);
                }
            }
            return cachedValidLine.Value;
        }

        public override void SetIsValid()
        {
            // Marks this line valid without any checks; later IsValid and IsConfirmedValid calls
            // trust this mark.
            cachedValidLine = new Cached<DGeometry>(this);
        }

        /// <summary>
        /// A line has exactly one label point.
        /// </summary>
        public override IEnumerable<DVector2> LabelPoints
        {
            get
            {
                yield return LabelPoint;
            }
        }

        /// <summary>
        /// Yields one tuple whatever the arguments, with no polygon and a default vector.
        /// </summary>
        public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            yield return (LabelPoint, null, new DVector2());
        }

        public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            // Same single label point, with rotation 0.
            yield return (LabelPoint, 0, null, new DVector2());
        }

        public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
        {
            // Adds one part typed as Polyline; onlyOneLabel has no effect for a line.
            parts.Add(new LabelGeometryPart(this, GeometryType.Polyline, true));
        }

        public IEnumerable<DLine> EnumerateClippedLines(Extent clipExtent, double patternLength)
        {
            // Cast throws InvalidCastException if the base enumeration yields a path that is not a
            // DLine.
            return EnumerateClippedPaths(clipExtent, patternLength).Cast<DLine>();
        }

        public DLine CreateReversedLine()
        {
            // Points and heights are reversed. Extent, Z range and length are carried over, while
            // extent parts and the label point cache are dropped.
            return new DLine(Points.CreateReversed(), PointHeights.CreateReversed(), SpatRef, CachedExtent, null, CachedZMinMax, CachedLength, null);
        }

        public DPolyline createCleanedVersion()
        {
            SplitInfo splitInfo = new SplitInfo(this);
            splitInfo.ComputeSelfIntersections();
            // Splits at self-intersections and returns the resulting pieces as a polyline.
            return splitInfo.SplitPath(true);
        }

        public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
        {
            return CreateAdjustedLine(spatRef, zAware);
        }

        public DLine CreateAdjustedLine(ISpatRef spatRef, bool zAware)
        {
            // Returns this only when both the spatial reference (compared with ==) and Z awareness
            // are unchanged.
            if (spatRef == SpatRef && zAware == IsZAware)
            {
                return this;
            }
            ImmutableArray<double> heights;
            if (zAware)
            {
                if (PointHeights.IsNotDefault())
                {
                    heights = PointHeights;
                }
                else
                {
                    // Becoming Z-aware without heights fills zeros, so a 5-point line gets five
                    // 0.0 heights.
                    heights = ImmutableArrayEx.CreateRepeated<double>(Points.Length, 0);
                }
            }
            else
            {
                heights = default(ImmutableArray<double>);
            }
            // The Z range cache is reused only when Z awareness is unchanged, since heights may
            // have been added or dropped.
            return new DLine(Points, heights, spatRef, CachedExtent, CachedExtentParts, zAware == IsZAware ? CachedZMinMax : null, CachedLength, CachedLabelPoint);
        }

        public override DGeometry CreateDensified(double maxDist)
        {
            return CreateDensifiedLine(maxDist);
        }

        public DLine CreateDensifiedLine(double maxDist)
        {
            ImmutableArray<DVector2> newPoints;
            ImmutableArray<Double> newHeights;
            // The helper inserts points so no segment exceeds maxDist and returns the heights to
            // match.
            GeometryHelpers.DensifyPathPoints(Points, PointHeights, maxDist, out newPoints, out newHeights);
            // ImmutableArray == compares the underlying arrays, so this detects that the helper
            // returned the original points.
            if (newPoints == Points)
            {
                return this;
            }
            // Null is returned when densifying yields a default array or fewer than two points.
            if (newPoints.IsNotDefault() && newPoints.Length > 1)
            {
                return new DLine(newPoints, newHeights, SpatRef, CachedExtent, null, CachedZMinMax, CachedLength, CachedLabelPoint);
            }
            return null;
        }

        public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
        {
            return CreateGeneralizedLine(tolerance, simplifier);
        }

        public DLine CreateGeneralizedLine(double tolerance, IGeometrySimplifier simplifier)
        {
            ImmutableArray<DVector2> newPoints;
            ImmutableArray<double> newHeights;
            // Reuses the original points array when nothing is simplified, which the check below
            // relies on to return this.
            simplifier.Simplify(Points, PointHeights, tolerance, false, Precision, out newPoints, out newHeights);
            if (newPoints == Points)
            {
                return this;
            }
            // Create returns null if fewer than two points survive simplification.
            return DLine.Create(newPoints, newHeights, SpatRef);
        }

        public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
        {
            return CreateFilteredLine(filter, problems);
        }

        public DLine CreateFilteredLine(IVertexFilter filter, List<ProblemPosition> problems)
        {
            ImmutableArray<DVector2> newPoints;
            // FilterVertices returns true when it produced new points; otherwise this line is
            // returned.
            if (VertexFilterHelper.FilterVertices(filter, Points, out newPoints, problems))
            {
                // The original heights array is passed with the filtered points.
                return new DLine(newPoints, PointHeights, SpatRef);
            }
            return this;
        }

        public override DGeometry CreateTransformed(ICoordTransform transform)
        {
            return CreateTransformedLine(transform);
        }

        /// <summary>
        /// Heights are kept unchanged, and the spatial reference changes only when the transform
        /// sets one. For a geographic target without refX, the transformed X of the extent center
        /// becomes the reference X for TransformPoints.
        /// </summary>
        public DLine CreateTransformedLine(ICoordTransform transform, double refX = Double.NaN)
        {
            if (transform == null)
            {
                return this;
            }
            ISpatRef newSpatRef = SpatRef;
            if (transform.SetSpatRef)
            {
                if ((Double.IsNaN(refX)) && (transform.TargetSpatRef != null) && (transform.TargetSpatRef.IsGeographic()))
                {
                    refX = transform.Transform(Extent.Center).X;
                }
                newSpatRef = transform.TargetSpatRef;
            }
            return new DLine(GeometryHelpers.TransformPoints(Points, transform, refX), PointHeights, newSpatRef);
        }

        /// <summary>
        /// Unlike CreateTransformedLine, points that fail to transform split the line instead of
        /// failing it. With 5 points and index 2 failing, the result holds lines [0,1] and [3,4];
        /// if index 1 fails, the single point [0] is dropped and [2,3,4] remains.
        /// </summary>
        public DPolyline CreateAtLeastPartsOfTransformedLine(ICoordTransform transform, double refX = Double.NaN)
        {
            if (transform == null)
            {
                // A null transform wraps this line, unchanged, in a polyline.
                return new DPolyline(this);
            }
            ISpatRef newSpatRef = SpatRef;
            DVector2 transPt;
            if (transform.SetSpatRef)
            {
                if ((Double.IsNaN(refX)) && (transform.TargetSpatRef != null) && (transform.TargetSpatRef.IsGeographic()))
                {
                    // If even the extent center cannot be transformed, refX stays NaN and the X
                    // check below is skipped.
                    if (transform.TryTransform(Extent.Center, out transPt))
                    {
                        refX = transPt.X;
                    }
                }
                newSpatRef = transform.TargetSpatRef;
            }
            ImmutableArray<DVector2> newPoints = Points;
            ImmutableArray<double> newHeights = PointHeights;
            IntelligentArrayList<DVector2> pointList = new IntelligentArrayList<DVector2>(newPoints.Length);
            IntelligentArrayList<double> heightList;
            if (newHeights.IsNotDefault())
            {
                heightList = new IntelligentArrayList<double>(newHeights.Length);
            }
            else
            {
                heightList = null;
            }
            IntelligentArrayList<DLine> lineList = new IntelligentArrayList<DLine>(1);
            // Decided once, so CheckGeographicX adjusts each transformed X against refX only when
            // a reference exists.
            bool hasRefX = !Double.IsNaN(refX);
            for (int i = 0; i < newPoints.Length; i++)
            {
                if (transform.TryTransform(newPoints[i], out transPt))
                {
                    if (hasRefX)
                    {
                        GeometryHelpers.CheckGeographicX(ref transPt.X, refX);
                    }
                    pointList.Add(transPt);
                    // Heights are collected in step with the points, keeping both lists the same
                    // length.
                    heightList?.Add(newHeights[i]);
                }
                else
                {
                    if (pointList.Count > 0)
                    {
                        // A run of only one point cannot form a line and is discarded.
                        if (pointList.Count > 1)
                        {
                            lineList.Add(new DLine(pointList.MoveOrCopyToImmutable(), heightList?.MoveOrCopyToImmutable() ?? default(ImmutableArray<double>), newSpatRef));
                        }
                        pointList.Clear();
                        heightList?.Clear();
                    }
                }
            }
            // The trailing run after the last failed point is flushed the same way.
            if (pointList.Count > 1)
            {
                lineList.Add(new DLine(pointList.MoveOrCopyToImmutable(), heightList?.MoveOrCopyToImmutable() ?? default(ImmutableArray<double>), newSpatRef));
            }
            return DPolyline.Create(lineList.MoveOrCopyToImmutable(), newSpatRef, IsZAware);
        }

        public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
        {
            return CreateTransformed3DLine(transform);
        }

        public DLine CreateTransformed3DLine(ICoordTransform3D transform, double refX = Double.NaN)
        {
            if (transform == null)
            {
                return this;
            }
            ISpatRef newSpatRef = SpatRef;
            if (transform.SetSpatRef)
            {
                if ((Double.IsNaN(refX)) && (transform.TargetSpatRef != null) && (transform.TargetSpatRef.IsGeographic()))
                {
                    // The reference X comes from the extent center transformed at height 0.
                    refX = transform.Transform3D(new DVector3(Extent.Center, 0)).X;
                }
                newSpatRef = transform.TargetSpatRef;
            }
            ImmutableArray<DVector2> newPoints;
            ImmutableArray<double> newHeights;
            // Points and heights are transformed together, so the new heights may differ from the
            // old ones.
            GeometryHelpers.Transform3DPoints(Points, PointHeights, transform, refX, out newPoints, out newHeights);
            return new DLine(newPoints, newHeights, newSpatRef);
        }

        public DLine AddPointToLine(DVector3 point, int index)
        {
            ImmutableArray<DVector2> newPoints;
            ImmutableArray<double> newHeights;
            // The helper builds new arrays with the 3D point inserted at index.
            GeometryHelpers.AddPointToPath(Points, PointHeights, point, index, out newPoints, out newHeights);
            return new DLine(newPoints, newHeights, SpatRef);
        }

        public DLine RemovePointFromLine(int index)
        {
            ImmutableArray<DVector2> newPoints;
            ImmutableArray<double> newHeights;
            GeometryHelpers.RemovePointFromPath(Points, PointHeights, index, out newPoints, out newHeights);
            // If the helper leaves fewer than two points, the constructor throws.
            return new DLine(newPoints, newHeights, SpatRef);
        }

        public DLine CreateSmoothedVersion(double tolerance)
        {
            // Smoothing works on the planar points only, so the result has no heights; Create
            // returns null if fewer than two points come back.
            return DLine.Create(LineInterpolationHelpers.DoSmoothing(Precision, Points, tolerance).ToImmutableArray(), SpatRef);
        }

        public DLineBuilder CreateLineBuilder()
        {
            return new DLineBuilder(this);
        }

        public override DGeometryBuilder CreateBuilder()
        {
            return CreateLineBuilder();
        }

        public override IAddMissingVertices PrepareMissingVertices()
        {
            return new LineMissingVertices(this);
        }

        public override int GetWkbSize(WkbStyle style, int srid)
        {
            // Header plus a 4-byte point count plus 8 bytes per coordinate: 10 Z-aware points take
            // header + 4 + 240 bytes, and 10 planar points take header + 4 + 160.
            return GetWkbHeaderSize(style, srid) + 4 + ((8 * (IsZAware ? 3 : 2)) * Points.Length);
        }

        public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
        {
            // Written as a LineString, with Z values included when the line is Z-aware.
            WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.LineString);
            WritePointsToWkb(writeBuffer, IsZAware);
        }

        public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
        {
            // A line never converts to a point; throwException only chooses between throwing and
            // returning null.
            if (throwException)
            {
                throw new Exception("Cannot convert Line to Point.");
            }
            return null;
        }

        public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
        {
            // A multipoint is refused only when conversion is limited to multi/single wrapping;
            // otherwise the vertices become the points.
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Line to MultiPoint (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return new DMultiPoint(this);
        }

        public override DLine ToLine(bool multiSingleOnly, bool throwException)
        {
            // Returned as is, whatever the flags.
            return this;
        }

        public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
        {
            return new DPolyline(this);
        }

        public override DRing ToRing(bool multiSingleOnly, bool throwException)
        {
            // Ring, polygon and multipatch conversions always fail in the same throw-or-null way.
            if (throwException)
            {
                throw new Exception("Cannot convert Line to Ring.");
            }
            return null;
        }

        public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
            {
                throw new Exception("Cannot convert Line to SinglePolygon.");
            }
            return null;
        }

        public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
            {
                throw new Exception("Cannot convert Line to MultiPolygon.");
            }
            return null;
        }

        public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
        {
            // An envelope is refused only under multiSingleOnly; otherwise the line's envelope is
            // returned.
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Line to Envelope (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return GetEnvelope();
        }

        public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
            {
                throw new Exception("Cannot convert Line to MultiPatch.");
            }
            return null;
        }

        public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
        {
            return new DGeometryCollection(this);
        }

        public override DPolyline GetLineComponents()
        {
            return new DPolyline(this);
        }

        public override bool IsSame(DGeometry other)
        {
            // The as cast turns any non-line into null before IsSameLine compares.
            return IsSameLine(other as DLine);
        }

        public override bool IsPointInsideSimple(DVector2 point)
        {
            // A line has no interior, so no point is ever inside it.
            return false;
        }
    }
}
