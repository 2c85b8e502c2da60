/*
 * Models a single coordinate as a geometry, with X, Y and an optional Z, and passes z-awareness to
 * the DGeometry base through each constructor. Every point-set query (all points, label points,
 * extent, bounding box, point components) answers with that one position, and path enumeration
 * yields nothing. Transform, adjust, filter and WithZ calls either return this unchanged or build
 * a new DPoint. The coordinate fields are readonly, so a point's position never changes after
 * construction. WKB output writes a header and then the raw doubles, so GetWkbSize and
 * WriteWkbBytes must stay in step, and conversions to line, ring, polygon or multipatch types
 * either throw or return null, depending on throwException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    /// <summary>
    /// Immutable single point. Z is 0 whenever the point is not z-aware, so comparisons and writes
    /// can ignore it.
    /// </summary>
    public sealed partial class DPoint : DGeometry
    {
        #region properties

        /// <summary>
        /// Set only in the constructors; each constructor that creates a 2D point stores 0 in Z.
        /// </summary>
        public readonly double X, Y, Z;

        #endregion

        #region constructors

        /// <summary>
        /// Creates a 2D point: the base receives zAware false and Z is fixed at 0. The spatial
        /// reference may be omitted and then defaults to null.
        /// </summary>
        public DPoint(DVector2 _wpos, ISpatRef spatRef = null) : base(spatRef, false)
        {
            this.X = _wpos.X;
            this.Y = _wpos.Y;
            this.Z = 0.0;
        }

        /// <summary>
        /// Always creates a z-aware point, even when the vector's Z is 0; use the overload with a
        /// zAware flag to choose.
        /// </summary>
        public DPoint(DVector3 _wpos, ISpatRef spatRef) : base(spatRef, true)
        {
            this.X = _wpos.X;
            this.Y = _wpos.Y;
            this.Z = _wpos.Z;
        }

        public DPoint(DVector3 _wpos, ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
        {
            this.X = _wpos.X;
            this.Y = _wpos.Y;
            // Forces Z to 0 for 2D points, so a stray Z is never stored or compared.
            this.Z = zAware ? _wpos.Z : 0.0;
        }


        /// <summary>
        /// Always z-aware, taking the height from the separate z argument.
        /// </summary>
        public DPoint(DVector2 _wpos, double z, ISpatRef spatRef) : base(spatRef, true)
        {
            this.X = _wpos.X;
            this.Y = _wpos.Y;
            this.Z = z;
        }

        /// <summary>
        /// Raw-coordinate counterpart of the 2D vector constructor; Z is 0 and the point is not
        /// z-aware.
        /// </summary>
        public DPoint(double x, double y, ISpatRef spatRef = null) : base(spatRef, false)
        {
            this.X = x;
            this.Y = y;
            this.Z = 0.0;
        }

        public DPoint(double x, double y, double z, ISpatRef spatRef) : base(spatRef, true)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// For example, z = 5 with zAware false stores Z = 0, so the value is dropped rather than
        /// hidden.
        /// </summary>
        public DPoint(double x, double y, double z, ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
        {
            this.X = x;
            this.Y = y;
            this.Z = zAware ? z : 0.0;
        }

        #endregion

        #region overrides

        /// <summary>
        /// A single coordinate is always valid, so validation has nothing to check or repair.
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
            // nothing to do
        }

        /// <summary>
        /// Returns the point as it is, so problems receives no entries and unmodifiedIsValid does
        /// not change the result.
        /// </summary>
        public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
        {
            return GetValidPoint(problems);
        }

        public DPoint GetValidPoint(List<ProblemPosition> problems)
        {
            return this;
        }

        public DVector2 Vec2
        {
            // Builds a new vector on each access and drops Z.
            get { return new DVector2(X, Y); }
        }

        public DVector3 Vec3
        {
            get { return new DVector3(X, Y, Z); }
        }

        public override int PointCount
        {
            get { return 1; }
        }

        public override int GeometryCount
        {
            get { return 1; }
        }

        public override Extent Extent
        {
            // Degenerate extent whose minimum equals its maximum, so its width and height are
            // zero.
            get { return new Extent(X, Y, X, Y); }
        }

        public override IEnumerable<DVector2> OnePointPerPart
        {
            get
            {
                yield return Vec2;
            }
        }

        public override IEnumerable<DVector2> AllPoints
        {
            get 
            {
                yield return Vec2;
            }
        }

        public override IEnumerable<DVector3> AllPoints3D
        {
            get
            {
                yield return Vec3;
            }
        }

        /// <summary>
        /// A point has no segments, so code that walks paths over geometries gets no contribution
        /// from it.
        /// </summary>
        public override IEnumerable<DPath> EnumeratePaths()
        {
            yield break;
        }

        public override IEnumerable<DVector2> LabelPoints
        {
            get
            {
                yield return Vec2;
            }
        }

        /// <summary>
        /// The polygon is null and the vector is default because a point has no polygon part;
        /// onlyOne and minExtentDiagLenSq do not affect the single result.
        /// </summary>
        public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            yield return (Vec2, null, default);
        }

        public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
        {
            // Same as the unrotated label point, with a rotation of 0.
            yield return (Vec2, 0, null, default);
        }

        public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
        {
            parts.Add(new LabelGeometryPart(this, GeometryType.Point, true));
        }

        public override DBoundingBox GetBoundingBox()
        {
            Extent ext = Extent;
            // Uses Z as both the lower and upper height, so a 2D point gives a flat box at 0.
            return new DBoundingBox(
                in ext,
                Z,
                Z
            );
        }

        public override double MinHeight
        {
            get
            {
                // A non-z-aware point returns the extreme opposite values, so it never narrows a
                // min/max aggregation over heights.
                return IsZAware ? Z : double.MaxValue;
            }
        }

        public override double MaxHeight
        {
            get
            {
                return IsZAware ? Z : double.MinValue;
            }
        }

        /// <summary>
        /// Unlike MinHeight, this ignores IsZAware, so a 2D point reports 0 here but
        /// double.MaxValue from MinHeight.
        /// </summary>
        public override double MinZ
        {
            get { return Z; }
        }

        public override double MaxZ
        {
            get { return Z; }
        }

        public override GeometryType GeoType
        {
            get { return GeometryType.Point; }
        }

        public override bool HitTest(Extent hitExtent)
        {
            // Tests only X and Y against the extent; Z plays no part.
            return hitExtent.isPointInside(X, Y);
        }

        public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
        {
            return CreateAdjustedPoint(spatRef, zAware);
        }

        public DPoint CreateAdjustedPoint(
            ISpatRef spatRef, bool zAware)
        {
            // Returns the same instance when nothing changes, which avoids an allocation.
            return spatRef == SpatRef && zAware == IsZAware ? this : new DPoint(Vec3, spatRef, zAware);
        }

        public DPoint WithZ(double z)
        {
            // Always produces a z-aware point, even from a 2D one, and keeps the current spatial
            // reference.
            return new DPoint(X, Y, z, SpatRef);
        }

        public override DGeometry CreateTransformed(ICoordTransform transform)
        {
            return CreateTransformedPoint(transform);
        }

        public DPoint CreateTransformedPoint(ICoordTransform transform)
        {
            // A null transform means identity.
            if (transform == null)
                return this;

            var spatRef = SpatRef;
            // Takes the target spatial reference only when the transform asks for it; otherwise
            // the result keeps this point's reference.
            if (transform.SetSpatRef)
                spatRef = transform.TargetSpatRef;

            DVector2 vert = transform.Transform(Vec2);
            // The 2D transform keeps Z unchanged.
            return new DPoint(vert.X, vert.Y, this.Z, spatRef, this.IsZAware);
        }

        public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
        {
            return CreateTransformed3DPoint(transform);
        }

        public DPoint CreateTransformed3DPoint(ICoordTransform3D transform)
        {
            if (transform == null)
                return this;

            var spatRef = SpatRef;
            if (transform.SetSpatRef)
                spatRef = transform.TargetSpatRef;

            DVector3 vert = transform.Transform3D(Vec3);
            // Keeps the source's z-awareness, so for a 2D point any Z the transform produces is
            // discarded and stored as 0.
            return new DPoint(vert.X, vert.Y, vert.Z, spatRef, this.IsZAware);
        }

        public override DGeometry CreateDensified(double maxDist)
        {
            return this;    // Nothing to do for points.
        }

        public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
        {
            return this;    // Simplifying points makes no sense.
        }

        public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
        {
            return CreateFilteredPoint(filter, problems);
        }

        public DPoint CreateFilteredPoint(IVertexFilter filter, List<ProblemPosition> problems)
        {
            DVector2 outVertex;
            // The filter reports a change through its return value; otherwise the point is
            // returned unmodified.
            if (filter.CheckVertex(Vec2, out outVertex, problems))
                return new DPoint(outVertex.X, outVertex.Y, Z, SpatRef, IsZAware);
            return this;
        }

        public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
        {
            // A point has no segments to span, so no line can be cut from it and the result is
            // always null.
            return null;
        }

        #endregion

        #region Factory Methods

        public DPointBuilder CreatePointBuilder()
        {
            return new DPointBuilder(this);
        }

        public override DGeometryBuilder CreateBuilder()
        {
            return CreatePointBuilder();
        }

        public override IAddMissingVertices PrepareMissingVertices()
        {
            return new PointMissingVertices(this);
        }

        #endregion

        #region WKB I/O

        public override int GetWkbSize(WkbStyle style, int srid)
        {
            // Header plus 8 bytes per coordinate: 16 for 2D and 24 with Z.
            return GetWkbHeaderSize(style, srid) +
                8 * (IsZAware ? 3 : 2);
        }

        public override void WriteWkbBytes(
            QUARONEX.LibGo.Helpers.WriteBuffer writeBuffer,
            WkbStyle style,
            int srid)
        {
            // The header carries the Point identifier, and X is written before Y.
            WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.Point);

            writeBuffer.WriteDouble(X);
            writeBuffer.WriteDouble(Y);

            // Z is written only for z-aware points, which must match GetWkbSize.
            if (IsZAware)
                writeBuffer.WriteDouble(Z);
        }

        #endregion

        #region geometry conversion

        public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
        {
            return this;
        }

        public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
        {
            ImmutableArray<DVector2> tmpPoints = ImmutableArray.Create<DVector2>(Vec2);
            // Gives a default heights array for 2D points, which marks the multipoint as not
            // z-aware.
            ImmutableArray<double> tmpPointHeights = (IsZAware) ? ImmutableArray.Create<double>(Z) : default(ImmutableArray<double>);
            return new DMultiPoint(tmpPoints, tmpPointHeights, SpatRef);
        }

        public override DLine ToLine(bool multiSingleOnly, bool throwException)
        {
            // The same pattern is used by every impossible conversion below: throw when
            // throwException is set, otherwise return null.
            if (throwException)
                throw new Exception("Cannot convert Point to Line.");
            return null;
        }

        public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Point to Polyline.");
            return null;
        }

        public override DRing ToRing(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Point to Ring.");
            return null;
        }

        public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Point to SinglePolygon.");
            return null;
        }

        public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Point to MultiPolygon.");
            return null;
        }

        public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
        {
            // When only multi/single conversions are allowed, an envelope is refused; otherwise
            // the base's GetEnvelope builds it.
            if (multiSingleOnly)
            {
                if (throwException)
                    throw new Exception("Cannot convert Point to Envelope (Only MultiSingle Conversion was allowed).");
                return null;
            }
            return GetEnvelope();
        }

        public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
        {
            if (throwException)
                throw new Exception("Cannot convert Point to MultiPatch.");
            return null;
        }

        public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
        {
            // Wraps this point as the collection's only member.
            return new DGeometryCollection(this);
        }

        #endregion

        public override DMultiPoint GetPointComponents()
        {
            // Capacity 1, and the 3D overload of Add is used only for z-aware points, so the
            // result matches this point's dimensionality.
            DMultiPointBuilder builder = new DMultiPointBuilder(SpatRef, IsZAware, 1);
            if (IsZAware)
                builder.Add(Vec3);
            else builder.Add(Vec2);
            return builder.BuildMultiPoint();
        }

        #region comparison

        public override bool IsSame(DGeometry other)
        {
            // A geometry that is not a DPoint becomes null through the cast, which IsSamePoint
            // reports as not the same.
            return IsSamePoint(other as DPoint);
        }

        public bool IsSamePoint(DPoint other)
        {
            // Identity check first, which also makes a point equal to itself without comparing
            // fields.
            if (ReferenceEquals(other, this))
                return true;

            if (other == null)
                return false;

            // A 2D and a 3D point at the same X and Y are treated as different.
            if (IsZAware != other.IsZAware)
                return false;

            // Exact floating-point comparison, with no tolerance.
            if (X != other.X || Y != other.Y)
                return false;

            // Z counts only when z-aware, because 2D points always store 0.
            if (IsZAware && Z != other.Z)
                return false;

            return true;
        }

        #endregion
    }
}
