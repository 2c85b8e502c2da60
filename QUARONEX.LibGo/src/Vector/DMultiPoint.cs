/*
 * DMultiPoint is a geometry made of unconnected points, each with an optional height, built on
 * DPointCollection. Every point counts as its own part, so the code reports no paths or lines and
 * treats the geometry as always valid. Adjust, transform, filter, add and remove return a new
 * DMultiPoint and leave this one unchanged, or return this same instance when nothing would
 * change. Conversions succeed only for a single point, an envelope or a geometry collection; any
 * other target throws or returns null depending on throwException. WKB output writes a multipoint
 * header and a count, then a nested point record for each point.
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
    public sealed partial class DMultiPoint : DPointCollection
    {
        /// <summary>
        /// Returns null instead of an empty multipoint when the vertex array is default or has no
        /// elements; the constructors pass the array straight to the base class without this check.
        /// </summary>
        public static DMultiPoint Create(ImmutableArray<DVector2> _verts, ISpatRef _spatRef)
        {
            if (_verts.IsDefaultOrEmpty)
                return null;
            return new DMultiPoint(_verts, _spatRef);
        }

        /// <summary>
        /// Only _verts is checked here; heights go to the base class as given.
        /// </summary>
        public static DMultiPoint Create(ImmutableArray<DVector2> _verts, ImmutableArray<double> heights, ISpatRef _spatRef)
        {
            if (_verts.IsDefaultOrEmpty)
                return null;
            return new DMultiPoint(_verts, heights, _spatRef);
        }

        public DMultiPoint(DPointCollection pointCollection) : base(pointCollection)
        {

        }

        public DMultiPoint(ImmutableArray<DVector2> _verts, ISpatRef _spatRef) : base(_verts, _spatRef)
        {

        }

        public DMultiPoint(ImmutableArray<DVector2> _verts, ImmutableArray<double> heights, ISpatRef _spatRef) : base(_verts, heights, _spatRef)
        {

        }

        /// <summary>
        /// Takes extent, extent-part and z-range caches that are already computed, so
        /// CreateAdjustedMultiPoint can build a copy without recomputing them.
        /// </summary>
        public DMultiPoint(ImmutableArray<DVector2> _verts, ImmutableArray<double> heights, ISpatRef _spatRef, Cached<Extent> cachedExtent, Cached<ExtentPartLevels> cachedExtentParts, Cached<MinMax> cachedZMinMax)
            : base(_verts, heights, _spatRef, cachedExtent, cachedExtentParts, cachedZMinMax)
        {

        }

        public DMultiPoint(ICollection<DVector3> verts, ISpatRef spatRef, bool zAware) : base(verts, spatRef, zAware)
        {

        }

        /// <summary>
        /// Each point is its own part, so one point per part is simply the point list.
        /// </summary>
        public override IEnumerable<DVector2> OnePointPerPart => Points;

        /// <summary>
        /// A multipoint has no paths, so this yields nothing.
        /// </summary>
        public override IEnumerable<DPath> EnumeratePaths()
        {
            yield break;
        }

        /// <summary>
        /// Any set of points, duplicates included, is reported valid, so GetValidMultiPoint returns
        /// the instance unchanged and adds nothing to problems.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        public override bool IsConfirmedValid()
        {
            return true;
        }

        public override void SetIsValid()
        {

        }

        public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            return GetValidMultiPoint(problems);
        }

        public DMultiPoint GetValidMultiPoint(List<ProblemPosition> problems)
        {
            return this;
        }

        public override GeometryType GeoType => GeometryType.MultiPoint;
        /// <summary>
        /// Since each point is one part, the part count equals the point count.
        /// </summary>
        public override int GeometryCount => PointCount;

        public override IEnumerable<DGeometry> EnumerateParts()
        {
            return EnumeratePoints();
        }

        public override IEnumerable<DVector2> LabelPoints => Points;
        /// <summary>
        /// Every point becomes a label anchor with no polygon and a zero offset; onlyOne keeps just
        /// the first point, an empty multipoint yields nothing, and minExtentDiagLenSq is not used.
        /// </summary>
        public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            if (onlyOne)
                return Points.Take(1).Select(p => (p, default(DSinglePolygon), DVector2.Zero));
            return Points.Select(p => (p, default(DSinglePolygon), DVector2.Zero));
        }
        /// <summary>
        /// Same as EnumerateLabelPoints, with a rotation of 0 for every point.
        /// </summary>
        public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            if (onlyOne)
                return Points.Take(1).Select(p => (p, 0f, default(DSinglePolygon), DVector2.Zero));
            return Points.Select(p => (p, 0f, default(DSinglePolygon), DVector2.Zero));
        }
        public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
        {
            parts.Add(new LabelGeometryPart(this, GeometryType.MultiPoint, onlyOneLabel));
        }

        /// <summary>
        /// Lazily builds a new DPoint for each index through GetPoint, so every element carries
        /// this geometry's SpatRef and z-awareness.
        /// </summary>
        public IEnumerable<DPoint> EnumeratePoints()
        {
            for (int i = 0; i < Points.Length; i++)
                yield return GetPoint(i);
        }

        public DPoint GetPoint(int i)
        {
            return new DPoint(getV3(i), SpatRef, IsZAware);
        }

        /// <summary>
        /// The extent intersection test rejects distant boxes cheaply; only then is each point
        /// tested, returning true at the first point inside hitExtent.
        /// </summary>
        public override bool HitTest(Extent hitExtent)
        {
            if (Points.Length > 0 &&
              Extent.Intersects(Extent, hitExtent))
            {
                foreach (DVector2 p in Points)
                    if (hitExtent.isPointInside(p))
                        return true;
            }
            return false;
        }

        public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
        {
            return CreateAdjustedMultiPoint(spatRef, zAware);
        }

        public DMultiPoint CreateAdjustedMultiPoint(ISpatRef spatRef, bool zAware)
        {
            // A reference comparison of spatRef plus an unchanged z flag means no adjustment is
            // needed, so the same instance is returned.
            if (spatRef == SpatRef && zAware == IsZAware)
                return this;

            ImmutableArray<double> resultHeights;
            // Switching to z-aware without stored heights gives every point height 0.0, e.g. 3
            // points get [0, 0, 0]; when not z-aware the heights are dropped as default.
            if (zAware)
            {
                if (PointHeights.IsNotDefault())
                    resultHeights = PointHeights;
                else
                    resultHeights = ImmutableArrayEx.CreateRepeated(Points.Length, 0.0);
            }
            else
                resultHeights = default;
            // X/Y coordinates are untouched, so the extent caches carry over; the z range cache is
            // kept only when z-awareness is unchanged, otherwise it is passed as null.
            return new DMultiPoint(Points, resultHeights, spatRef, CachedExtent, CachedExtentParts, zAware == IsZAware ? CachedZMinMax : null);
        }

        public override DGeometry CreateTransformed(ICoordTransform transform)
        {
            return CreateTransformedMultiPoint(transform);
        }

        /// <summary>
        /// A NaN refX means the caller gave none; if the transform sets a geographic target, refX
        /// becomes the transformed X of the extent centre and is passed to TransformPoints. Heights
        /// are copied over as they are, and without SetSpatRef the result keeps the current
        /// SpatRef.
        /// </summary>
        public DMultiPoint CreateTransformedMultiPoint(ICoordTransform transform, double refX = double.NaN)
        {
            if (transform == null)
                return this;

            ISpatRef refSpatRef = SpatRef;
            if (transform.SetSpatRef)
            {
                if (double.IsNaN(refX)
                  && transform.TargetSpatRef != null
                  && transform.TargetSpatRef.IsGeographic())
                    refX = transform.Transform(Extent.Center).X;

                refSpatRef = transform.TargetSpatRef;
            }
            return new DMultiPoint(GeometryHelpers.TransformPoints(Points, transform, refX), PointHeights, refSpatRef);
        }

        public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
        {
            return CreateTransformed3DMultiPoint(transform);
        }

        /// <summary>
        /// 3D variant: the extent centre is placed at height 0 to derive refX, and new heights come
        /// out of Transform3DPoints together with the vertices.
        /// </summary>
        public DMultiPoint CreateTransformed3DMultiPoint(ICoordTransform3D transform, double refX = double.NaN)
        {
            if (transform == null)
                return this;

            ISpatRef refSpatRef = SpatRef;
            if (transform.SetSpatRef)
            {
                if (double.IsNaN(refX)
                  && transform.TargetSpatRef != null
                  && transform.TargetSpatRef.IsGeographic())
                    refX = transform.Transform3D(new DVector3(Extent.Center, 0)).X;

                refSpatRef = transform.TargetSpatRef;
            }
            GeometryHelpers.Transform3DPoints(Points, PointHeights, transform, refX, out ImmutableArray<DVector2> verts, out ImmutableArray<double> heights);
            return new DMultiPoint(verts, heights, refSpatRef);
        }

        public override DGeometry CreateDensified(double maxDist)
        {
            // no change
            return this;
        }

        public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
        {
            // no change
            return this;
        }

        public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
        {
            return CreateFilteredMultiPoint(filter, problems);
        }

        /// <summary>
        /// When FilterVertices reports a change, the filtered vertices are paired with the original
        /// PointHeights; otherwise this instance is returned.
        /// </summary>
        public DMultiPoint CreateFilteredMultiPoint(IVertexFilter filter, List<ProblemPosition> problems)
        {
            if (VertexFilterHelper.FilterVertices(filter, Points, out ImmutableArray<DVector2> newVerts, problems))
                return new DMultiPoint(newVerts, PointHeights, SpatRef);
            return this;
        }

        /// <summary>
        /// Only vertex snapping applies and checkLines is ignored; success means getNearestVertex
        /// returned an index, with snapPos and snapDist taken from its outputs.
        /// </summary>
        public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
        {
            int? ix = getNearestVertex(pos, maxSnapDist, out snapPos, out snapDist);
            return ix != null;
        }

        public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
        {
            // At most one snap position is added, for the vertex getNearestVertex found, marked as
            // a vertex snap.
            int? ix = getNearestVertex(pos, maxSnapDist, out DVector2 posOut, out double distOut);
            if (ix.HasValue)
                snapPositions.Add(new SnapPosition(this, false, ix.Value, 0, posOut, distOut, Snapped.VertexSnap, snapInfo));
        }

        /// <summary>
        /// There are no segments, so no line can be extracted and the result is always null.
        /// </summary>
        public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
        {
            return null;
        }

        /// <summary>
        /// The Z of point goes into the heights array; how index is handled is left to
        /// AddPointToPath.
        /// </summary>
        public DMultiPoint AddPointToMultiPoint(DVector3 point, int index)
        {
            GeometryHelpers.AddPointToPath(Points, PointHeights, point, index, out ImmutableArray<DVector2> vertOut, out ImmutableArray<double> heightOut);
            return new DMultiPoint(vertOut, heightOut, SpatRef);
        }

        public DMultiPoint RemovePointFromMultiPoint(int index)
        {
            GeometryHelpers.RemovePointFromPath(Points, PointHeights, index, out ImmutableArray<DVector2> vertOut, out ImmutableArray<double> heightOut);
            return new DMultiPoint(vertOut, heightOut, SpatRef);
        }

        public DMultiPointBuilder CreateMultiPointBuilder()
        {
            return new DMultiPointBuilder(this);
        }

        public override DGeometryBuilder CreateBuilder()
        {
            return CreateMultiPointBuilder();
        }

        public override IAddMissingVertices PrepareMissingVertices()
        {
            return new MultiPointMissingVertices(this);
        }

        /// <summary>
        /// Size is the outer header, a 4-byte count, then per point 5 bytes for its nested header
        /// plus 8 bytes per coordinate: 3 points give 4 + 3 * 21 = 67 bytes after the header in 2D,
        /// or 4 + 3 * 29 = 91 when z-aware. This must stay in step with WriteWkbBytes.
        /// </summary>
        public override int GetWkbSize(WkbStyle style, int srid)
        {
            return GetWkbHeaderSize(style, srid) +
              4 + (5 + 8 * (IsZAware ? 3 : 2)) * Points.Length;
        }

        public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
        {
            // The outer header carries the srid, followed by the point count as Int32.
            WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.MultiPoint);
            writeBuffer.WriteInt32(Points.Length);
            for (int i = 0; i < Points.Length; i++)
            {
                // Each point gets its own Point header written with srid 0, so the SRID appears
                // only in the outer header.
                WriteWkbHeaderBytes(writeBuffer, style, 0, WkbIdentifier.Point);
                DVector2 p = Points[i];
                writeBuffer.WriteDouble(p.X);
                writeBuffer.WriteDouble(p.Y);

                // A height is written only when z-aware, which relies on PointHeights holding one
                // entry per point.
                if (IsZAware)
                    writeBuffer.WriteDouble(PointHeights[i]);
            }
        }

        /// <summary>
        /// Converts only when there is exactly one point; otherwise it throws or returns null
        /// according to throwException, and multiSingleOnly is not consulted.
        /// </summary>
        public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
        {
            if (Points.Length == 1)
                return new DPoint(getV3(0), SpatRef, IsZAware);
            if (throwException)
                throw new Exception("Cannot convert MultiPoint with more than one point to Point.");
            return null;
        }

        public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
        {
            return this;
        }

        /// <summary>
        /// Line, polyline, ring, polygon, multipolygon and multipatch conversions never succeed:
        /// they throw when throwException is set and return null otherwise.
        /// </summary>
        public override DLine ToLine(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to Line.");
            return null;
        }

        public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to Polyline.");
            return null;
        }

        public override DRing ToRing(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to Ring.");
            return null;
        }

        public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to SinglePolygon.");
            return null;
        }

        public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to MultiPolygon.");
            return null;
        }

        public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
        {
            // An envelope is produced only when multiSingleOnly is false; then GetEnvelope
            // supplies it.
            if (multiSingleOnly)
            {
                if (throwException)
                    throw new Exception("Cannot convert MultiPoint to Envelope (Only MultiSingle Conversion was allowed).");
                return null;
            }
            return GetEnvelope();
        }

        public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert MultiPoint to MultiPatch.");
            return null;
        }

        public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
        {
            return new DGeometryCollection(this);
        }

        public override DMultiPoint GetPointComponents()
        {
            return this;
        }
        
        public override bool IsSame(DGeometry other)
        {
            // A geometry of another type becomes null through the as cast before IsSameMultiPoint
            // compares it.
            return IsSameMultiPoint(other as DMultiPoint);
        }
    }
}
