/*
 * Represents a closed ring of 2D points, with optional per-point heights, in a spatial reference,
 * and adds ring behaviour on top of the shared path base. That behaviour covers validity repair,
 * area and label caching, point-in-ring tests and conversion to other geometry kinds. Area, label
 * position and the repaired form are computed on first use and stored in Cached wrappers.
 * Derivation methods such as adjusting, densifying and reversing pass the caches that stay correct
 * on to the new ring. Several derivations return this same instance when nothing changes, and the
 * code itself detects such no-ops by reference equality. TryGetLineFromTo and
 * TryGetLineFromToAlongRing cut a sub-line between two positions given as a segment index plus a
 * factor, walking the vertex list forwards or backwards and wrapping across the closing point.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector
{

    public sealed partial class DRing : DPath, IComputeAxisAlignedLineCuts
    {
        /// <summary>
        /// Holds the repaired version of this ring (itself when valid, or null when degenerated).
        /// </summary>
        private Cached<DRing> cachedValidRing;

        /// <summary>
        /// Label pair stored after the first read of LabelPoint; the setter is private, but rings
        /// derived here with unchanged coordinates receive it through the constructor.
        /// </summary>
        public Cached<ValueTuple<DVector2, DVector2>> CachedLabelPoint { get; private set; }
        /// <summary>
        /// Area stored after the first read of Area; the copy constructor shares it, and so do the
        /// adjusted and densified derivations, while reversed and transformed rings start without
        /// it.
        /// </summary>
        public Cached<double> CachedArea { get; private set; }

        /// <summary>
        /// Callers must handle a null result; for example, a triangle given as three points without
        /// its repeated closing point yields null. This method does not test whether the first and
        /// last points match.
        /// </summary>
        public static DRing Create(ImmutableArray<DVector2> points, ISpatRef spatRef)
        {
            // A closed ring needs at least three distinct points plus the repeated closing point;
            // anything shorter yields null rather than a ring.
            return points.IsDefault || points.Length < 4
                ? null
                : new DRing(points, spatRef);
        }

        /// <summary>
        /// Same length rule as the two-argument overload; the heights array is handed to the
        /// constructor as is, and this method does not compare its length with the point count.
        /// </summary>
        public static DRing Create(ImmutableArray<DVector2> points, ImmutableArray<double> heights, ISpatRef spatRef)
        {
            return points.IsDefault || points.Length < 4
                ? null
                : new DRing(points, heights, spatRef);
        }

        /// <summary>
        /// Assigns the source ring's Cached area object, so an area already computed on the source
        /// is available to the copy without recomputation.
        /// </summary>
        public DRing(DRing pRing) : base(pRing)
        {
            // Only the area cache is copied here; the validity and label caches start empty.
            this.CachedArea = pRing.CachedArea;
        }

        /// <summary>
        /// Calling this fills cachedValidRing, so later calls and IsConfirmedValid answer from the
        /// cache. A ring that needed repair returns false, and so does a degenerated ring whose
        /// repair is null.
        /// </summary>
        public override bool IsValid()
        {
            // Valid exactly when repair returns this very instance, not merely an equal ring.
            return this.GetValidRing(null) == this;
        }

        /// <summary>
        /// Reads the cache only and never runs the check, so it is false both for an invalid ring
        /// and for a ring that has not yet been checked or marked.
        /// </summary>
        public override bool IsConfirmedValid()
        {
            return this.cachedValidRing != null && this.cachedValidRing.Value == this;
        }

        /// <summary>
        /// Returns the repaired ring as a geometry, which is null for a degenerated ring;
        /// unmodifiedIsValid is not read by this override.
        /// </summary>
        public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            return this.GetValidRing(problems);
        }

        /// <summary>
        /// Marks the ring as valid without running the duplicate check; afterwards IsValid and
        /// IsConfirmedValid return true whatever the points are.
        /// </summary>
        public override void SetIsValid()
        {
            this.cachedValidRing = new Cached<DRing>(this);
        }

        /// <summary>
        /// Entry point for validity: runs duplicate removal, caches the outcome and returns this
        /// ring, a repaired copy or null. Problems are appended to the caller's list only when a
        /// check actually runs in this call.
        /// </summary>
        public DRing GetValidRing(List<ProblemPosition> problems)
        {
            // The cached answer is reused unless problems are requested and the ring was found
            // invalid; in that case the check runs again so the problem list gets filled.
            if (cachedValidRing == null || problems != null && cachedValidRing.Value != this)
            {
                // Repair step; below, a result that is the same instance means no change and a
                // null result is treated as a degenerated ring.
                DRing validRing = Precision.RemoveDuplicatesFromRing(this, problems);
                // Reference comparison: the repair step returns this same instance when nothing
                // needed removing.
                if (validRing != this)
                {
                    if (validRing != null)
                    {
                        // The repaired ring is marked valid on itself so a later check on it does
                        // not redo the work.
                        validRing.cachedValidRing = new Cached<DRing>(validRing);
                    }
                    else
                        problems?.Add(new ProblemPosition(GeometryProblem.Degenerated, StartPoint));
                    // A null value is cached too, so a degenerated ring reports null again without
                    // a recheck.
                    cachedValidRing = new Cached<DRing>(validRing);
                }
                else
                {
                    // Reached when the repair returned this instance, so the ring is cached as its
                    // own valid form.
                    cachedValidRing = new Cached<DRing>(this);
                }
            }
            // Every path above sets the cache before this read; the value is null for a
            // degenerated ring.
            return cachedValidRing.Value;
        }

        public override GeometryType GeoType => GeometryType.Ring;

        public override int GeometryCount => 1;

        /// <summary>
        /// Computed from the vertex list by GeometryHelpers.ComputeArea on the first read; later
        /// reads return the stored value.
        /// </summary>
        public double Area
        {
            get
            {
                if (this.CachedArea == null)
                {
                    this.CachedArea = new Cached<double>(GeometryHelpers.ComputeArea(this.Points));
                }

                return this.CachedArea.Value;
            }
        }

        /// <summary>
        /// Pair produced by ComputeLabelPosition for this ring, computed once on the first read;
        /// the label members below use only Item1.
        /// </summary>
        public ValueTuple<DVector2, DVector2> LabelPoint
        {
            get
            {
                if (this.CachedLabelPoint == null)
                {
                    this.CachedLabelPoint = ComputeLabelPosition.GetLabelPosition(this);
                }
                return this.CachedLabelPoint.Value;
            }
        }

        public override IEnumerable<DVector2> LabelPoints
        {
            get
            {
                // A ring has exactly one label position; Item2 of the cached pair is not exposed
                // here.
                yield return LabelPoint.Item1;
                yield break;
            }
        }

        /// <summary>
        /// Yields one entry holding the label point, no containing polygon and a default vector;
        /// onlyOne and minExtentDiagLenSq do not change the result for a ring.
        /// </summary>
        public override IEnumerable<ValueTuple<DVector2, DSinglePolygon, DVector2>> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            yield return new(LabelPoint.Item1, null, default);
            yield break;
        }

        /// <summary>
        /// Same single entry as EnumerateLabelPoints, with a rotation of 0, whatever the arguments.
        /// </summary>
        public override IEnumerable<ValueTuple<DVector2, float, DSinglePolygon, DVector2>> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            yield return new(LabelPoint.Item1, 0f, null, default);
            yield break;
        }

        /// <summary>
        /// Appends exactly one part to the caller's list, built from a DLine over this ring;
        /// onlyOneLabel is not read.
        /// </summary>
        public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
        {
            // Labels for a ring follow its outline as a line rather than its interior.
            parts.Add(new(new DLine(this), GeometryType.Polyline, true));
        }

        /// <summary>
        /// Convenience overload with no border tolerance, unlike IsInside.
        /// </summary>
        public bool IsInsideSimple(DVector2 testPos)
        {
            return IsInsideSimple(testPos.X, testPos.Y);
        }

        /// <summary>
        /// Even-odd point-in-ring test without tolerance. Example: for the square
        /// (0,0),(2,0),(2,2),(0,2),(0,0) and the point (1,1), only the edges (2,0)-(2,2) and
        /// (0,2)-(0,0) span y=1. Their crossings lie at x=2 and x=0; 1&lt;2 toggles the state once
        /// and 1&lt;0 does not, so the result is true.
        /// </summary>
        public bool IsInsideSimple(double testx, double testy)
        {
            // Fast reject by bounding box before any per-edge work.
            if (!this.Extent.isPointInside(testx, testy))
            {
                return false;
            }
            bool inside = false;
            // Only vertex ranges whose y-extent spans testy are scanned; the crossings they
            // produce together give the result.
            foreach (var extentPart in ExtentPartLevels.GetPartsWhereYIsInside(testy))
            {
                // Each part supplies the edges from firstIndex to lastIndex; the loop stops at
                // last-1 so that next = i+1 never passes lastIndex.
                var first = extentPart.firstIndex;
                var last = extentPart.lastIndex;
                for (int i = first; i < last; i++)
                {
                    // A query point equal to a vertex is reported as outside; IsInside catches
                    // border cases earlier with a tolerance.
                    if (Points[i].X == testx && Points[i].Y == testy)
                    {
                        return false;
                    }
                    int next = i + 1;
                    // Even-odd crossing test: a horizontal ray to the right toggles the state for
                    // each edge whose ends lie on opposite sides of testy. The strict "greater
                    // than" test counts an edge end lying exactly on the ray only once, and it
                    // also skips horizontal edges, so the division never has a zero denominator.
                    if (Points[i].Y > testy != Points[next].Y > testy
                        && testx < (Points[next].X - Points[i].X) * (testy - Points[i].Y)
                        / (Points[next].Y - Points[i].Y) + Points[i].X)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
        /// <summary>
        /// Treats any point within Precision.PointsIdenticalTol of a segment as a border point, and
        /// includeBorder decides whether such a point counts as inside.
        /// </summary>
        public bool IsInside(DVector2 test, bool includeBorder)
        {
            // The border test comes first because the crossing test has no reliable answer for
            // points on or very near an edge.
            if (IsSegmentNear(test, Precision.PointsIdenticalTol))
            {
                return includeBorder;
            }
            return IsInsideSimple(test);
        }

        public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
        {
            return CreateAdjustedRing(spatRef, zAware);
        }

        /// <summary>
        /// Changes the spatial reference or the z-awareness without moving any coordinates, so the
        /// same point array is reused. Returns this instance when both already match; spatRef is
        /// compared by reference.
        /// </summary>
        public DRing CreateAdjustedRing(ISpatRef spatRef, bool zAware)
        {
            if (spatRef == this.SpatRef && zAware == this.IsZAware)
                return this;

            ImmutableArray<double> newHeights;

            if (zAware)
            {
                // Existing heights are reused as they are.
                if (PointHeights.IsNotDefault())
                {
                    newHeights = PointHeights;
                }
                else
                {
                    // A ring that becomes z-aware without heights gets a height of 0 at every
                    // point.
                    newHeights = ImmutableArrayEx.CreateRepeated(Points.Length, 0.0);
                }
            }
            else
            {
                // Heights must stay default (not empty) so the new ring is not z-aware; an empty
                // array would count as present heights.
                newHeights = default; // MUST BE DEFAULT!
            }

            // Coordinates are unchanged, so extent, length, label point and area caches are
            // carried over; the z range is kept only when z-awareness does not change.
            var ring = new DRing(this.Points,
                newHeights, spatRef,
                this.CachedExtent,
                this.CachedExtentParts,
                zAware == this.IsZAware ? this.CachedZMinMax : null,
                this.CachedLength,
                this.CachedLabelPoint,
                this.CachedArea // Same area since central projection
                );

            return ring;
        }

        public override DGeometry CreateTransformed(ICoordTransform transform)
        {
            return CreateTransformedRing(transform);
        }

        /// <summary>
        /// Projects every point through transform. A given refX is passed on to the point helper
        /// and skips the extent-center lookup. Heights pass through unchanged, and all caches start
        /// empty because the points move. A null transform returns this instance.
        /// </summary>
        public DRing CreateTransformedRing(ICoordTransform transform, double refX = double.NaN)
        {
            if (transform == null)
                return this;

            ISpatRef spatRef = this.SpatRef;
            // When SetSpatRef is false, the result keeps this ring's spatial reference even though
            // its points are transformed.
            if (transform.SetSpatRef)
            {
                // For a geographic target a reference longitude is taken from the transformed
                // extent center, presumably so every point is placed on the same side of the wrap.
                if (double.IsNaN(refX) && transform.TargetSpatRef?.IsGeographic() == true)
                    refX = transform.Transform(this.Extent.Center).X;
                spatRef = transform.TargetSpatRef;
            }

            // Built with the constructor rather than Create, so the four-point check is not
            // applied again.
            return new DRing(
                GeometryHelpers.TransformPoints(Points, transform, refX),
                PointHeights, spatRef);
        }

        public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
        {
            return CreateTransformed3DRing(transform);
        }

        /// <summary>
        /// 3D counterpart of CreateTransformedRing: the helper transforms points and heights
        /// together and returns both new arrays.
        /// </summary>
        public DRing CreateTransformed3DRing(ICoordTransform3D transform, double refX = double.NaN)
        {
            if (transform == null)
                return this;

            ISpatRef spatRef = this.SpatRef;
            if (transform.SetSpatRef)
            {
                // The extent center is lifted to 3D with a height of 0 to obtain the reference X
                // value.
                if (double.IsNaN(refX) && transform.TargetSpatRef?.IsGeographic() == true)
                    refX = transform.Transform3D(new DVector3(this.Extent.Center, 0)).X;
                spatRef = transform.TargetSpatRef;
            }
            GeometryHelpers.Transform3DPoints(Points, PointHeights, transform,
                refX, out var points, out var heights);
            return new DRing(points, heights, spatRef);
        }

        public override DGeometry CreateDensified(double maxDist)
        {
            return CreateDensifiedRing(maxDist);
        }

        /// <summary>
        /// Densifies through the helper with maxDist. A ring built from new points keeps the
        /// extent, z range, length, label point and area caches, but not the extent parts.
        /// </summary>
        public DRing CreateDensifiedRing(double maxDist)
        {
            GeometryHelpers.DensifyPathPoints(
                this.Points, this.PointHeights, maxDist,
                out var points, out var heights);

            // A reference-equal result means no points were inserted, so the instance is reused.
            if (points == this.Points)
            {
                return this;
            }

            // Fewer than four points cannot form a ring, so null is returned; extent parts are
            // dropped because the vertex indices change.
            if (points.IsNotDefault() && points.Length > 3)
            {
                return new DRing(points, heights, this.SpatRef,
                    this.CachedExtent, null, this.CachedZMinMax,
                    CachedLength, CachedLabelPoint, CachedArea // Density does not change form/area.
                    );
            }

            // Reached when the result is default or too short; callers must expect null.
            return null;
        }

        public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
        {
            return CreateGeneralizedRing(tolerance, simplifier);
        }

        /// <summary>
        /// Runs the simplifier with this ring's precision. The same array reference coming back
        /// means nothing was removed, and this instance is returned. Otherwise no caches are
        /// carried over, because both shape and area may change.
        /// </summary>
        public DRing CreateGeneralizedRing(double tolerance, IGeometrySimplifier simplifier)
        {
            simplifier.Simplify(this.Points, this.PointHeights,
                tolerance, true, this.Precision,
                out var points, out var heights);

            if (points == this.Points)
            {
                return this;
            }

            // Simplifying can create duplicates or collapse the ring, so the result passes through
            // Create and repair and may be null.
            return Create(points, heights, SpatRef)
                ?.GetValidRing(null);
        }

        public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
        {
            return this.CreateFilteredRing(filter, problems);
        }

        /// <summary>
        /// When FilterVertices returns true, a ring is built from the filtered points and this
        /// ring's heights array. Otherwise this instance is returned, and the problems list holds
        /// only what the filter added.
        /// </summary>
        public DRing CreateFilteredRing(IVertexFilter filter, List<ProblemPosition> problems)
        {
            if (filter.FilterVertices(this.Points, out var points, problems))
            {
                // Filtered rings start with empty caches and are not checked for validity.
                return new DRing(points, this.PointHeights, this.SpatRef);
            }

            return this;
        }

        /// <summary>
        /// Returns a new ring built from the two arrays the helper produces after inserting the 3D
        /// point at index; all caches start empty.
        /// </summary>
        public DRing AddPointToRing(DVector3 point, int index)
        {
            GeometryHelpers.AddPointToRing(
                this.Points, this.PointHeights, point, index,
                out var points, out var heights);
            return new DRing(points, heights, this.SpatRef);
        }

        /// <summary>
        /// Built through the constructor rather than Create, so this method never turns the result
        /// into null, even when few points remain; caches start empty.
        /// </summary>
        public DRing RemovePointFromRing(int index)
        {
            GeometryHelpers.RemovePointFromRing(
                this.Points, this.PointHeights, index,
                out var points, out var heights);
            return new DRing(points, heights, this.SpatRef);
        }

        /// <summary>
        /// Builder seeded from this ring; edits are made on the builder.
        /// </summary>
        public DRingBuilder CreateRingBuilder()
        {
            return new DRingBuilder(this);
        }

        public override DGeometryBuilder CreateBuilder()
        {
            return this.CreateRingBuilder();
        }

        public override IAddMissingVertices PrepareMissingVertices()
        {
            return new RingMissingVertices(this);
        }

        public override int GetWkbSize(WkbStyle style, int srid)
        {
            // Rings have no WKB form of their own; they are written as part of a polygon.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writing a ring on its own is refused, as in GetWkbSize.
        /// </summary>
        public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Extent, z range and length do not depend on direction; area and label point are reset
        /// because their sign or position may depend on orientation.
        /// </summary>
        public DRing getReversedRing()
        {
            // Points and heights are reversed as a pair so each height stays with its point;
            // extent parts are dropped because the vertex indices change.
            return new DRing(
                this.Points.CreateReversed(),
                this.PointHeights.CreateReversed(),
                this.SpatRef,
                this.CachedExtent, null, this.CachedZMinMax,
                CachedLength, null, null // Invalidated since reversed.
                );
        }

        /// <summary>
        /// A ring never converts to a point; throwException only decides between throwing and
        /// returning null, and multiSingleOnly is not read.
        /// </summary>
        public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
            {
                throw new Exception("Cannot convert Ring to Point.");
            }

            return null;
        }

        /// <summary>
        /// Without multiSingleOnly, returns each stored vertex once as a multipoint. Example: a
        /// square stored as five points, the last repeating the first, gives four points, and
        /// heights are trimmed the same way. The extent and z range are carried over because the
        /// vertex set is the same.
        /// </summary>
        public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to MultiPoint (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            // The closing point is left out so each vertex appears once in the multipoint.
            var pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(this.Points.Length - 1);
            pointsBuilder.SetRange(Points, 0, 0, pointsBuilder.Length);
            ImmutableArray<double> heights;
            if (!PointHeights.IsDefault)
            {
                var heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(this.PointHeights.Length - 1);
                heightsBuilder.SetRange(PointHeights, 0, 0, heightsBuilder.Length);
                heights = heightsBuilder.MoveToImmutable();
            }
            else
            {
                heights = default;
            }
            return new DMultiPoint(pointsBuilder.MoveToImmutable(), heights, this.SpatRef, this.CachedExtent, null, this.CachedZMinMax);
        }

        /// <summary>
        /// Wraps the same vertex list as a line; the conversion is refused under multiSingleOnly.
        /// </summary>
        public override DLine ToLine(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to Line (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return new DLine(this);
        }

        /// <summary>
        /// Same rule as ToLine, with the line then wrapped in a single-part polyline.
        /// </summary>
        public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to Polyline (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return new DPolyline(new DLine(this));
        }

        /// <summary>
        /// Returns this instance whatever the flags are.
        /// </summary>
        public override DRing ToRing(bool multiSingleOnly, bool throwException)
        {
            return this;
        }

        /// <summary>
        /// Makes a polygon whose only ring is this one; this method checks neither orientation nor
        /// validity.
        /// </summary>
        public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to SinglePolygon (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return new DSinglePolygon(this);
        }

        /// <summary>
        /// Wraps a single polygon in a multipolygon; the conversion is refused under
        /// multiSingleOnly.
        /// </summary>
        public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to MultiPolygon (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }

            return new DMultiPolygon(new DSinglePolygon(this));
        }

        /// <summary>
        /// Returns the bounding envelope from GetEnvelope.
        /// </summary>
        public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
        {
            if (multiSingleOnly)
            {
                if (throwException)
                {
                    throw new Exception("Cannot convert Ring to Envelope (Only MultiSingle Conversion was allowed).");
                }
                return null;
            }
            return GetEnvelope();
        }

        /// <summary>
        /// As in ToPoint, the conversion never succeeds, and multiSingleOnly is not read.
        /// </summary>
        public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
            {
                throw new Exception("Cannot convert Ring to MultiPatch.");
            }

            return null;
        }
        /// <summary>
        /// Wraps this ring in a collection regardless of the flags.
        /// </summary>
        public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
        {
            return new DGeometryCollection(this);
        }
        /// <summary>
        /// Cuts the part of the ring between two positions, each a segment index plus a factor
        /// along that segment (0 at its start vertex, 1 at its end vertex), and returns the shorter
        /// way around. Returns null when both positions coincide on one segment or when either way
        /// would have fewer than two points. handleClosedLineAsRing is not read.
        /// </summary>
        public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor,
            int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
        {
            // The last point repeats the first, so a segment id equal to the last index is folded
            // onto segment 0; after this both ids lie in 0..Length-2.
            if (fromSegmentId == Points.Length - 1)
            {
                fromSegmentId = 0;
            }
            if (toSegmentId == Points.Length - 1)
            {
                toSegmentId = 0;
            }
            // Both positions lie on the same segment: the result is the straight piece between
            // them, or null when the two factors are equal and the piece would have zero length.
            if (fromSegmentId == toSegmentId)
            {
                if (fromSegmentFactor != toSegmentFactor)
                {
                    // On a z-aware ring both ends also get interpolated heights.
                    if (this.IsZAware)
                    {
                        return new DLine(
                            ImmutableArray.Create(GetPosition(fromSegmentId, fromSegmentFactor),
                            GetPosition(toSegmentId, toSegmentFactor)),
                            ImmutableArray.Create(GetHeight(fromSegmentId, fromSegmentFactor),
                            GetHeight(toSegmentId, toSegmentFactor)), this.SpatRef);
                    }
                    else
                    {
                        return new DLine(ImmutableArray.Create(GetPosition(fromSegmentId, fromSegmentFactor),
                            GetPosition(toSegmentId, toSegmentFactor)), SpatRef);
                    }
                }
                else
                {
                    return null;
                }
            }



            // Filled by the branches below; when the ids differ, both are set before the
            // comparison at the end.
            DLine firstLine = null;
            DLine secondLine = null;

            // Case from < to: the first way walks forward from the start to the end position. The
            // second walks backward from the start through vertex 0, jumps to the vertex before
            // the closing point and continues down to the end.
            if (fromSegmentId < toSegmentId)
            {
                {
                    // First from -> to
                    int count = toSegmentId - fromSegmentId;
                    // The start position is added unless it equals vertex fromSegmentId+1, which
                    // the loop emits, and the end position unless it equals vertex toSegmentId.
                    // Example: from 1 at 0.5 and to 3 at 0.0 give count 2+1 = 3, namely the start
                    // position, vertex 2 and vertex 3.
                    if (fromSegmentFactor < 1.0)
                        count++;
                    if (toSegmentFactor > 0.0)
                        count++;
                    // Fewer than two points cannot form a line, so the whole call returns null
                    // without trying the other way.
                    if (count >= 2)
                    {
                        var exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                        // Heights are collected only for z-aware rings; otherwise the line gets
                        // default heights.
                        ImmutableArrayFixedSizeBuilder<double> heights;
                        if (IsZAware)
                        {
                            heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                        }
                        else
                        {
                            heights = null;
                        }

                        var idx = 0;
                        if (fromSegmentFactor < 1.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                            }
                            exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                        }

                        // Emits the vertices after fromSegmentId up to and including toSegmentId.
                        for (int e = fromSegmentId + 1;
                            e <= toSegmentId; e++)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[e];
                            }
                            exportPoints[idx++] = this.Points[e];
                        }

                        if (toSegmentFactor > 0.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                            }
                            exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                        }
                        firstLine = new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, SpatRef);
                    }
                    else
                    {
                        return null;
                    }
                }
                {
                    // Second to -> from
                    int count = fromSegmentId + 1 + (this.Points.Length - 2 - toSegmentId);
                    // Here the start position is added when factor is above 0, because vertex
                    // fromSegmentId itself is already walked and would duplicate a factor-0
                    // position.
                    if (fromSegmentFactor > 0.0)
                    {
                        count++;
                    }
                    // The end position is skipped at factor 1, which would repeat vertex
                    // toSegmentId+1 from the backward walk. Example: in a 6-point ring, from 1 at
                    // 0.5 and to 3 at 0.0 give count 2+1+1+1 = 5: the start position, vertices 1
                    // and 0, vertex 4 and the end position, which equals vertex 3.
                    if (toSegmentFactor < 1.0)
                    {
                        count++;
                    }
                    if (count >= 2)
                    {
                        var exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                        ImmutableArrayFixedSizeBuilder<double> heights;
                        if (IsZAware)
                        {
                            heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                        }
                        else
                        {
                            heights = null;
                        }

                        var idx = 0;
                        if (fromSegmentFactor > 0.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                            }
                            exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                        }

                        // Walks back to vertex 0, which equals the closing point, so the next loop
                        // starts at Length-2 to avoid repeating it.
                        for (int i = fromSegmentId;
                            i >= 0; i--)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[i];
                            }
                            exportPoints[idx++] = this.Points[i];
                        }

                        for (int e = this.Points.Length - 2;
                            e > toSegmentId; e--)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[e];
                            }
                            exportPoints[idx++] = this.Points[e];
                        }

                        if (toSegmentFactor < 1.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                            }
                            exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                        }
                        secondLine = new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, this.SpatRef);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else if (fromSegmentId > toSegmentId)
            {
                {
                    // First from -> to, descending
                    int count = fromSegmentId - toSegmentId;
                    // Case from > to, first way backward: the start position is skipped at factor
                    // 0 because it is vertex fromSegmentId, which the loop emits. The end position
                    // is skipped at factor 1 because it would be vertex toSegmentId+1, which the
                    // loop also emits.
                    if (fromSegmentFactor > 0.0)
                    {
                        count++;
                    }
                    if (toSegmentFactor < 1.0)
                    {
                        count++;
                    }
                    if (count >= 2)
                    {
                        var exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                        ImmutableArrayFixedSizeBuilder<double> heights;
                        if (IsZAware)
                        {
                            heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                        }
                        else
                        {
                            heights = null;
                        }

                        var idx = 0;
                        if (fromSegmentFactor > 0.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                            }
                            exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                        }

                        // Emits the vertices from fromSegmentId down to toSegmentId+1.
                        for (int i = fromSegmentId;
                            i > toSegmentId; i--)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[i];
                            }
                            exportPoints[idx++] = this.Points[i];
                        }

                        if (toSegmentFactor < 1.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                            }
                            exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                        }
                        firstLine = new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, this.SpatRef);
                    }
                    else
                    {
                        return null;
                    }
                }

                {
                    // Second from -> ring end -> to
                    int count = this.Points.Length - (fromSegmentId + 1) + toSegmentId;
                    // Second way, forward across the closing point. Example: in a 6-point ring,
                    // from 4 at 0.5 and to 1 at 0.5 give count 6-5+1 = 2, plus 2 for both
                    // positions, making 4: the start position, vertex 5 (the closing point),
                    // vertex 1 and the end position.
                    if (fromSegmentFactor < 1.0)
                    {
                        count++;
                    }
                    if (toSegmentFactor > 0.0)
                    {
                        count++;
                    }
                    if (count >= 2)
                    {
                        var exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                        ImmutableArrayFixedSizeBuilder<double> heights;
                        if (IsZAware)
                        {
                            heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                        }
                        else
                        {
                            heights = null;
                        }

                        var idx = 0;
                        if (fromSegmentFactor < 1.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                            }
                            exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                        }

                        // Runs up to and including the closing point at Length-1.
                        for (int i = fromSegmentId + 1;
                            i < this.Points.Length; i++)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[i];
                            }
                            exportPoints[idx++] = this.Points[i];
                        }

                        // Starts at 1 because index 0 was already written as the closing point
                        // Length-1.
                        for (int i = 1;
                            i <= toSegmentId; i++)
                        {
                            if (heights != null)
                            {
                                heights[idx] = this.PointHeights[i];
                            }
                            exportPoints[idx++] = this.Points[i];
                        }

                        if (toSegmentFactor > 0.0)
                        {
                            if (heights != null)
                            {
                                heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                            }
                            exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                        }
                        secondLine = new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, this.SpatRef);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            // Both halves are built before this point whenever the ids differ, so the shorter of
            // the two directions around the ring is returned.
            return (firstLine.Length < secondLine.Length) ? firstLine : secondLine;
        }

        /// <summary>
        /// Cuts from the start position to the end position in stored vertex order, wrapping across
        /// the closing point when the end comes earlier in that order. Index folding and the rules
        /// for adding the start and end positions match the forward walks of TryGetLineFromTo.
        /// </summary>
        public DLine TryGetLineFromToAlongRing(int fromSegmentId, double fromSegmentFactor,
            int toSegmentId, double toSegmentFactor)
        {
            // Unlike TryGetLineFromTo, this keeps the ring's own direction and never picks the
            // shorter side.
            if (fromSegmentId == Points.Length - 1)
            {
                fromSegmentId = 0;
            }
            if (toSegmentId == Points.Length - 1)
            {
                toSegmentId = 0;
            }
            // Equal ids with a later end factor stay on one segment; equal ids with an earlier or
            // equal end factor fall through to the path that runs around the whole ring.
            if ((fromSegmentId == toSegmentId) && (fromSegmentFactor < toSegmentFactor))
            {
                if (this.IsZAware)
                {
                    return new DLine(
                        ImmutableArray.Create(GetPosition(fromSegmentId, fromSegmentFactor),
                        GetPosition(toSegmentId, toSegmentFactor)),
                        ImmutableArray.Create(GetHeight(fromSegmentId, fromSegmentFactor),
                        GetHeight(toSegmentId, toSegmentFactor)), this.SpatRef);
                }
                else
                {
                    return new DLine(ImmutableArray.Create(GetPosition(fromSegmentId, fromSegmentFactor),
                        GetPosition(toSegmentId, toSegmentFactor)), SpatRef);
                }
            }



            // The end comes later in vertex order, so a single forward walk is enough, counted as
            // in the first way of TryGetLineFromTo.
            if (fromSegmentId < toSegmentId)
            {
                // First from -> to
                int count = toSegmentId - fromSegmentId;
                if (fromSegmentFactor < 1.0)
                    count++;
                if (toSegmentFactor > 0.0)
                    count++;
                ImmutableArrayFixedSizeBuilder<DVector2> exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                ImmutableArrayFixedSizeBuilder<double> heights;
                if (IsZAware)
                {
                    heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                }
                else
                {
                    heights = null;
                }

                var idx = 0;
                if (fromSegmentFactor < 1.0)
                {
                    if (heights != null)
                    {
                        heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                    }
                    exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                }

                for (int i = fromSegmentId + 1;
                    i <= toSegmentId; i++)
                {
                    if (heights != null)
                    {
                        heights[idx] = this.PointHeights[i];
                    }
                    exportPoints[idx++] = this.Points[i];
                }

                if (toSegmentFactor > 0.0)
                {
                    if (heights != null)
                    {
                        heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                    }
                    exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                }
                return new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, this.SpatRef); ;
            }

            {
                // From -> ring end -> To
                int count = this.Points.Length - (fromSegmentId + 1) + toSegmentId;
                // Wrap case, also taken for equal ids when the end factor is not after the start
                // factor. Example: in a 5-point ring, from 2 at 0.5 and to 2 at 0.25 give count
                // 5-3+2 = 4, plus 2, making 6: the start position, vertices 3 and 4, vertices 1
                // and 2, and the end position.
                if (fromSegmentFactor < 1.0)
                {
                    count++;
                }
                if (toSegmentFactor > 0.0)
                {
                    count++;
                }

                var exportPoints = new ImmutableArrayFixedSizeBuilder<DVector2>(count);
                ImmutableArrayFixedSizeBuilder<double> heights;
                if (IsZAware)
                {
                    heights = new ImmutableArrayFixedSizeBuilder<double>(count);
                }
                else
                {
                    heights = null;
                }

                var idx = 0;
                if (fromSegmentFactor < 1.0)
                {
                    if (heights != null)
                    {
                        heights[idx] = GetHeight(fromSegmentId, fromSegmentFactor);
                    }
                    exportPoints[idx++] = GetPosition(fromSegmentId, fromSegmentFactor);
                }

                for (int i = fromSegmentId + 1;
                    i < this.Points.Length; i++)
                {
                    if (heights != null)
                    {
                        heights[idx] = this.PointHeights[i];
                    }
                    exportPoints[idx++] = this.Points[i];
                }

                for (int i = 1;
                    i <= toSegmentId; i++)
                {
                    if (heights != null)
                    {
                        heights[idx] = this.PointHeights[i];
                    }
                    exportPoints[idx++] = this.Points[i];
                }

                if (toSegmentFactor > 0.0)
                {
                    if (heights != null)
                    {
                        heights[idx] = GetHeight(toSegmentId, toSegmentFactor);
                    }
                    exportPoints[idx] = GetPosition(toSegmentId, toSegmentFactor);
                }
                return new DLine(exportPoints.MoveToImmutable(), heights?.MoveToImmutable() ?? default, this.SpatRef);
            }
        }


        /// <summary>
        /// The cast yields null for any geometry that is not a ring; the comparison itself is left
        /// to IsSameRing.
        /// </summary>
        public override bool IsSame(DGeometry other)
        {
            return IsSameRing(other as DRing);
        }

        /// <summary>
        /// Answered with the tolerance-free even-odd test.
        /// </summary>
        public override bool IsPointInsideSimple(DVector2 point)
        {
            return IsInsideSimple(point);
        }

        /// <summary>
        /// Builds a ring from the given points with this ring's spatial reference and no heights,
        /// through the constructor and therefore without Create's length check.
        /// </summary>
        private DRing ur(ImmutableArray<DVector2> p)
        {
            return new DRing(p, this.SpatRef);
        }
    }
}
