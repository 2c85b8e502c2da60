/*
 * DEnvelope is a rectangle geometry: a non-empty 2D Extent plus a Z range that only means
 * something when the envelope is Z-aware. Simple queries such as corners, hit tests, bounds and
 * point counts are answered directly from the extent. Path, label, snap and segment queries go to
 * a single polygon that GetPolygon builds on first use and then caches. Conversions to other
 * geometry types form a chain, ToMultiPolygon → ToSinglePolygon → ToRing, and each step can refuse
 * by returning null or throwing. Constructors throw on an empty extent or an inverted Z range,
 * while the static Create overloads return null instead.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.CoordinateSystems;
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed partial class DEnvelope : DGeometry
	{
		/// <summary>
		/// The rectangle every XY property, hit test, transform and conversion reads; each
		/// constructor rejects an empty extent, so it is never empty.
		/// </summary>
		private readonly Extent extent;

		/// <summary>
		/// Filled by the first GetPolygon call from the extent's ring and SpatRef, with no Z
		/// values; it is never rebuilt afterwards.
		/// </summary>
		private DSinglePolygon cachedPolygon;

		public double XMin => extent.Min.X;

		public double YMin => extent.Min.Y;

		/// <summary>
		/// Zero when the envelope is not Z-aware, because the non-Z constructors store 0 for both
		/// ends.
		/// </summary>
		public double ZMin { get; }

		public double XMax => extent.Max.X;

		public double YMax => extent.Max.Y;

		public double ZMax { get; }

		public double Width => extent.Width;

		public double Height => extent.Height;

		public override double MinZ => ZMin;

		public override double MaxZ => ZMax;

		public override Extent Extent => extent;

		/// <summary>
		/// The envelope counts as one part, represented by its Min corner.
		/// </summary>
		public override IEnumerable<DVector2> OnePointPerPart
		{
			get
			{
				yield return extent.Min;
			}
		}

		/// <summary>
		/// Yields the four corners in the order Min, UpperLeft, Max, LowerRight, without repeating
		/// the first corner at the end.
		/// </summary>
		public override IEnumerable<DVector2> AllPoints
		{
			get
			{
				yield return extent.Min;
				yield return extent.UpperLeft;
				yield return extent.Max;
				yield return extent.LowerRight;
			}
		}

		/// <summary>
		/// Yields the four corners at ZMin, then the same four at ZMax only when ZMax &gt; ZMin, so
		/// it gives 4 or 8 points. Non-Z-aware envelopes store 0 for both ends and so give 4, which
		/// matches PointCount.
		/// </summary>
		public override IEnumerable<DVector3> AllPoints3D
		{
			get
			{
				yield return new DVector3(extent.Min, ZMin);
				DVector2 ul = extent.UpperLeft;
				yield return new DVector3(ul, ZMin);
				yield return new DVector3(extent.Max, ZMin);
				ul = extent.LowerRight;
				yield return new DVector3(ul, ZMin);
				if (ZMax > ZMin)
				{
					yield return new DVector3(extent.Min, ZMax);
					ul = extent.UpperLeft;
					yield return new DVector3(ul, ZMax);
					yield return new DVector3(extent.Max, ZMax);
					ul = extent.LowerRight;
					yield return new DVector3(ul, ZMax);
				}
			}
		}

		public override IEnumerable<DPath> EnumeratePaths()
		{
			return GetPolygon().EnumeratePaths();
		}

		public override IEnumerable<DVector2> LabelPoints
		{
			get
			{
				yield return extent.Center;
			}
		}

		public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
		{
			return GetPolygon().EnumerateLabelPoints(onlyOne, minExtentDiagLenSq);
		}

		public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
		{
			return GetPolygon().EnumerateRotatedLabelPoints(onlyOne, minExtentDiagLenSq);
		}

		/// <summary>
		/// onlyOneLabel is ignored; the whole cached polygon becomes one polygon part.
		/// </summary>
		public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
		{
			parts.Add(new LabelGeometryPart(GetPolygon(), GeometryType.Polygon, true));
		}

		/// <summary>
		/// The Z range is passed through even when the envelope is not Z-aware, in which case both
		/// ends are 0.
		/// </summary>
		public override DBoundingBox GetBoundingBox()
		{
			return new DBoundingBox(extent, ZMin, ZMax);
		}

		/// <summary>
		/// When not Z-aware this returns double.MaxValue, which is neutral for a running minimum;
		/// MaxHeight uses double.MinValue for the same purpose.
		/// </summary>
		public override double MinHeight
		{
			get
			{
				if (IsZAware)
				{
					return ZMin;
				}
				return double.MaxValue;
			}
		}

		public override double MaxHeight
		{
			get
			{
				if (IsZAware)
				{
					return ZMax;
				}
				return double.MinValue;
			}
		}

		public override GeometryType GeoType => GeometryType.Envelope;

		/// <summary>
		/// Mirrors AllPoints3D: 8 corners only for a Z-aware envelope with real thickness,
		/// otherwise 4.
		/// </summary>
		public override int PointCount
		{
			get
			{
				if (!IsZAware || !(ZMax > ZMin))
				{
					return 4;
				}
				return 8;
			}
		}

		public override int GeometryCount => 1;

		public static DEnvelope Create(Extent extent, ISpatRef spatRef)
		{
			if (extent.isEmpty)
			{
				return null;
			}
			return new DEnvelope(extent, spatRef);
		}

		/// <summary>
		/// The Z order is checked only when isZAware is set. For example, minZ 5 and maxZ 2 with
		/// isZAware false still produce an envelope, and the constructor then stores 0 for both
		/// ends.
		/// </summary>
		public static DEnvelope Create(Extent extent, double minZ, double maxZ, ISpatRef spatRef, bool isZAware)
		{
			if (extent.isEmpty || (isZAware && minZ > maxZ))
			{
				return null;
			}
			return new DEnvelope(extent, minZ, maxZ, spatRef, isZAware);
		}

		public DEnvelope(Extent extent, ISpatRef spatRef = null)
			: base(spatRef, zAware: false)
		{
			if (extent.isEmpty)
			{
				throw new Exception("Cannot create empty Envelope");
			}
			this.extent = extent;
			ZMin = 0.0;
			ZMax = 0.0;
		}

		/// <summary>
		/// minZ equal to maxZ is accepted and gives a flat Z-aware envelope.
		/// </summary>
		public DEnvelope(Extent extent, double minZ, double maxZ, ISpatRef spatRef)
			: base(spatRef, zAware: true)
		{
			if (extent.isEmpty || minZ > maxZ)
			{
				throw new Exception("Cannot create empty Envelope");
			}
			this.extent = extent;
			ZMin = minZ;
			ZMax = maxZ;
		}

		/// <summary>
		/// The fields are assigned before validation, but the exception still stops an empty or
		/// Z-inverted envelope from being returned.
		/// </summary>
		public DEnvelope(DVector3 min, DVector3 max, ISpatRef spatRef)
			: base(spatRef, zAware: true)
		{
			extent = new Extent(min.getVec2(), max.getVec2());
			ZMin = min.Z;
			ZMax = max.Z;
			if (extent.isEmpty || min.Z > max.Z)
			{
				throw new Exception("Cannot create empty Envelope");
			}
		}

		/// <summary>
		/// The general constructor used by CreateAdjustedEnvelope and the transforms. The Z range
		/// is checked and kept only when isZAware is true; otherwise it is zeroed.
		/// </summary>
		public DEnvelope(Extent extent, double minZ, double maxZ, ISpatRef spatRef, bool isZAware)
			: base(spatRef, isZAware)
		{
			if (extent.isEmpty || (isZAware && minZ > maxZ))
			{
				throw new Exception("Cannot create empty Envelope");
			}
			this.extent = extent;
			if (isZAware)
			{
				ZMin = minZ;
				ZMax = maxZ;
			}
			else
			{
				ZMin = (ZMax = 0.0);
			}
		}

		/// <summary>
		/// The constructors already reject empty extents and inverted Z ranges, so validity is
		/// reported unconditionally, and GetValid hands back this without adding problems.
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
			return GetValidEnvelope(problems);
		}

		public DEnvelope GetValidEnvelope(List<ProblemPosition> problems)
		{
			return this;
		}

		public override bool IsPointInsideSimple(DVector2 point)
		{
			return extent.isPointInside(point);
		}

		public override bool HitTest(DVector2 point, double tolerance)
		{
			return extent.isPointInsideWithTolerance(point, tolerance);
		}

		/// <summary>
		/// The point must first pass the tolerance hit test and then lie within tolerance of one of
		/// the four edge coordinates, checked in the order XMin, XMax, YMin, YMax. Example with
		/// extent (0,0)-(10,10) and tolerance 1: the point (5,9.5) fails both X checks and the YMin
		/// check, then passes YMax at distance 0.5. The point (5,5) is at distance 5 from every
		/// edge and returns false.
		/// </summary>
		public bool BorderHitTest(DVector2 point, double tolerance)
		{
			if (!HitTest(point, tolerance))
			{
				return false;
			}
			double distance = Math.Abs(extent.Min.X - point.X);
			if (!(distance <= tolerance))
			{
				distance = Math.Abs(extent.Max.X - point.X);
				if (!(distance <= tolerance))
				{
					distance = Math.Abs(extent.Min.Y - point.Y);
					if (!(distance <= tolerance))
					{
						distance = Math.Abs(extent.Max.Y - point.Y);
						return distance <= tolerance;
					}
					return true;
				}
				return true;
			}
			return true;
		}

		public override bool HitTest(Extent hitExtent)
		{
			return Extent.Intersects(extent, hitExtent);
		}

		public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
		{
			return CreateAdjustedEnvelope(spatRef, zAware);
		}

		/// <summary>
		/// Returns this when neither setting changes. Turning zAware on gives a flat envelope at 0,
		/// and turning it off discards the Z range.
		/// </summary>
		public DEnvelope CreateAdjustedEnvelope(ISpatRef spatRef, bool zAware)
		{
			if (spatRef == SpatRef && zAware == IsZAware)
			{
				return this;
			}
			return new DEnvelope(extent, ZMin, ZMax, spatRef, zAware);
		}

		public override DGeometry CreateTransformed(ICoordTransform transform)
		{
			return CreateTransformedEnvelope(transform);
		}

		/// <summary>
		/// Only XY is projected, through GeometryHelpers.ProjectExtent with refX. The Z range is
		/// copied unchanged, and the spatial reference changes only when the transform sets one. A
		/// null transform returns this.
		/// </summary>
		public DEnvelope CreateTransformedEnvelope(ICoordTransform transform, double refX = double.NaN)
		{
			if (transform == null)
			{
				return this;
			}
			ISpatRef targetSpatRef = SpatRef;
			if (transform.SetSpatRef)
			{
				targetSpatRef = transform.TargetSpatRef;
			}
			return new DEnvelope(GeometryHelpers.ProjectExtent(extent, transform, refX), ZMin, ZMax, targetSpatRef, IsZAware);
		}

		public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
		{
			return CreateTransformed3DEnvelope(transform);
		}

		/// <summary>
		/// Each of the 4 or 8 corners is transformed, and the result is the bounding box of the
		/// transformed corners, so a non-linear transform can give a larger box than the
		/// transformed rectangle.
		/// </summary>
		public DEnvelope CreateTransformed3DEnvelope(ICoordTransform3D transform, double refX = double.NaN)
		{
			if (transform == null)
			{
				return this;
			}
			ISpatRef targetSpatRef = SpatRef;
			if (transform.SetSpatRef)
			{
				targetSpatRef = transform.TargetSpatRef;
			}
			DBoundingBox empty = DBoundingBox.Empty;
			// When the target is geographic and no refX was given, the extent's center,
			// transformed at Z 0, supplies the reference X that CheckGeographicX uses to adjust
			// each transformed corner's X.
			if (transform.SetSpatRef && double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
			{
				ICoordTransform3D coordTransform3D = transform;
				DVector2 center = extent.Center;
				refX = coordTransform3D.Transform3D(new DVector3(center, 0.0)).X;
			}
			bool hasRefX = !double.IsNaN(refX);
			foreach (DVector3 corner in AllPoints3D)
			{
				DVector3 transformedCorner = transform.Transform3D(corner);
				if (hasRefX)
				{
					GeometryHelpers.CheckGeographicX(ref transformedCorner.X, refX);
				}
				empty.Include(transformedCorner);
			}
			// The new Z range comes from the transformed corners, but the constructor discards it
			// again if this envelope is not Z-aware.
			return new DEnvelope(empty.getExtent(), empty.Min.Z, empty.Max.Z, targetSpatRef, IsZAware);
		}

		/// <summary>
		/// Returns this unchanged whatever maxDist is; CreateGeneralized does the same whatever its
		/// tolerance.
		/// </summary>
		public override DGeometry CreateDensified(double maxDist)
		{
			return this;
		}

		public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
		{
			return this;
		}

		/// <summary>
		/// Snap candidates come from the exterior ring of the cached polygon.
		/// </summary>
		public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
		{
			DSinglePolygon dSinglePolygon = GetPolygon();
			dSinglePolygon.ExRing.AddSnapPositions(pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
		}

		/// <summary>
		/// handleClosedLineAsRing is ignored, and false is always passed to the ring.
		/// </summary>
		public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
		{
			return GetPolygon().ExRing.TryGetLineFromTo(fromSegmentId, fromSegmentFactor, toSegmentId, toSegmentFactor, false);
		}

		/// <summary>
		/// If the references are equal or no transform is possible, the spatial reference is only
		/// relabelled. Otherwise the corners are reprojected one by one, a new extent is built from
		/// them, and the transform is disposed when the using block ends. Z is copied unchanged.
		/// </summary>
		public DEnvelope GetTransformed(ISpatRef destSpatRef)
		{
			if (SpatRefHelpers.IsEqualOrCannotTransform(SpatRef, destSpatRef))
			{
				return CreateAdjustedEnvelope(destSpatRef, IsZAware);
			}
			using (IReprojectionTransform transform = SpatRefHelpers.GetReprojectionTransform(SpatRef, destSpatRef))
			{
				DVector2[] corners = Extent.getCorners();
				for (int i = 0; i < corners.Length; i++)
				{
					corners[i] = transform.Transform(corners[i]);
				}
				return new DEnvelope(new Extent(corners), ZMin, ZMax, destSpatRef, IsZAware);
			}
		}

		/// <summary>
		/// Built directly from the extent, not from the cached polygon.
		/// </summary>
		public DMultiPolygon ToPolygon()
		{
			return new DMultiPolygon(extent, SpatRef);
		}

		public DEnvelopeBuilder CreateEnvelopeBuilder()
		{
			return new DEnvelopeBuilder(this);
		}

		public override DGeometryBuilder CreateBuilder()
		{
			return CreateEnvelopeBuilder();
		}

		public override IAddMissingVertices PrepareMissingVertices()
		{
			return new DummyMissingVertices(this);
		}

		/// <summary>
		/// Size and write both go through the same ToSinglePolygon(false, true) conversion, so they
		/// agree. Both throw where ToRing refuses: a thick Z-aware envelope, or one with zero width
		/// or height.
		/// </summary>
		public override int GetWkbSize(WkbStyle style, int srid)
		{
			return ToSinglePolygon(false, true).GetWkbSize(style, srid);
		}

		public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
		{
			ToSinglePolygon(false, true).WriteWkbBytes(writeBuffer, style, srid);
		}

		/// <summary>
		/// An envelope is never converted to a point, whatever multiSingleOnly is.
		/// </summary>
		public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert Envelope to Point.");
			}
			return null;
		}

		public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to MultiPoint (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			ImmutableArray<DVector2> value;
			// This compares the two zero tests with each other. If both sides are zero, the result
			// is a single point. If neither is zero, it is the four corners. If exactly one is
			// zero, for example extent (0,0)-(10,0), it is the two points Min and Max.
			if (extent.Width == 0.0 == (extent.Height == 0.0))
			{
				if (extent.Width == 0.0)
				{
					value = ImmutableArray.Create(extent.Min);
				}
				else
				{
					value = ImmutableArray.Create(extent.getCorners());
				}
			}
			else
			{
				value = ImmutableArray.Create(extent.Min, extent.Max);
			}
			ImmutableArray<double> zValues;
			if (IsZAware)
			{
				// With thickness the points are doubled, the first copy at ZMin and the second at
				// ZMax. Four corners become 8 points, with heights ZMin×4 followed by ZMax×4.
				if (ZMax > ZMin)
				{
					ImmutableArrayFixedSizeBuilder<DVector2> pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(2 * value.Length);
					pointsBuilder.SetRange(value, 0);
					pointsBuilder.SetRange(value, value.Length);
					ImmutableArrayFixedSizeBuilder<double> heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(pointsBuilder.Length);
					for (int i = 0; i < value.Length; i++)
					{
						heightsBuilder[i] = ZMin;
						heightsBuilder[i + value.Length] = ZMax;
					}
					value = pointsBuilder.MoveToImmutable();
					zValues = heightsBuilder.MoveToImmutable();
				}
				else
				{
					zValues = ImmutableArrayEx.CreateRepeated(value.Length, ZMin);
				}
			}
			else
			{
				// A default array means the multipoint carries no Z values.
				zValues = default(ImmutableArray<double>);
			}
			return new DMultiPoint(value, zValues, SpatRef);
		}

		public override DLine ToLine(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to Line (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			// A line cannot represent two heights, so a thick envelope is refused.
			if (IsZAware && ZMax > ZMin)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope with Height to Line.");
				}
				return null;
			}
			// A closed ring is used when both sides are positive; otherwise the line is the
			// Min–Max segment, which is a zero-length segment when both sides are zero.
			ImmutableArray<DVector2> value = ((extent.Width > 0.0 && extent.Height > 0.0) ? extent.getRingVectors() : ImmutableArray.Create(extent.Min, extent.Max));
			ImmutableArray<double> zValues;
			if (IsZAware)
			{
				zValues = ImmutableArrayEx.CreateRepeated(value.Length, ZMin);
			}
			else
			{
				zValues = default(ImmutableArray<double>);
			}
			return new DLine(value, zValues, SpatRef);
		}

		public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to Polyline (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			// When ToLine refuses without throwing, its null is passed through.
			DLine dLine = ToLine(multiSingleOnly, throwException);
			if (dLine != null)
			{
				return new DPolyline(dLine);
			}
			return null;
		}

		public override DRing ToRing(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to Ring (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			if (IsZAware && ZMax > ZMin)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope with Height to Ring.");
				}
				return null;
			}
			// A ring needs area, so an envelope with zero width or zero height is refused.
			if (extent.Width == 0.0 || extent.Height == 0.0)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope with no Width or Height to Ring.");
				}
				return null;
			}
			// Reuses the cached polygon's ring points. ZMin is added to each point when the
			// envelope is Z-aware.
			ImmutableArray<DVector2> points = GetPolygon().ExRing.Points;
			ImmutableArray<double> zValues;
			if (IsZAware)
			{
				zValues = ImmutableArrayEx.CreateRepeated(points.Length, ZMin);
			}
			else
			{
				zValues = default(ImmutableArray<double>);
			}
			return new DRing(points, zValues, SpatRef);
		}

		public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to SinglePolygon (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			DRing dRing = ToRing(multiSingleOnly, throwException);
			if (dRing != null)
			{
				return new DSinglePolygon(dRing);
			}
			return null;
		}

		public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
		{
			if (multiSingleOnly)
			{
				if (throwException)
				{
					throw new Exception("Cannot convert Envelope to MultiPolygon (Only MultiSingle Conversion was allowed).");
				}
				return null;
			}
			DSinglePolygon dSinglePolygon = ToSinglePolygon(multiSingleOnly, throwException);
			if (dSinglePolygon != null)
			{
				return new DMultiPolygon(dSinglePolygon);
			}
			return null;
		}

		/// <summary>
		/// Returns this whatever the flags are. ToGeometryCollection likewise wraps this without
		/// checking multiSingleOnly.
		/// </summary>
		public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
		{
			return this;
		}

		public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert Envelope to MultiPatch.");
			}
			return null;
		}

		public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
		{
			return new DGeometryCollection(this);
		}

		/// <summary>
		/// Builds the polygon lazily on first use. Later calls return the same instance, which has
		/// no Z values and uses the SpatRef as it was when the polygon was built.
		/// </summary>
		public DSinglePolygon GetPolygon()
		{
			if (cachedPolygon == null)
			{
				cachedPolygon = new DSinglePolygon(new DRing(extent.getRingVectors(), SpatRef));
			}
			return cachedPolygon;
		}

		public override bool IsSame(DGeometry other)
		{
			// The cast uses as, so a geometry that is not an envelope reaches IsSameEnvelope as
			// null.
			return IsSameEnvelope(other as DEnvelope);
		}

		public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
		{
			return CreateFilteredEnvelope(filter, problems);
		}

		public DEnvelope CreateFilteredEnvelope(IVertexFilter filter, List<ProblemPosition> problems)
		{
			// The non-short-circuit | makes both corners go through the filter, so both out values
			// are assigned and problems are gathered for both. When the filter returns true for
			// either corner, the envelope is rebuilt through Create, which returns null if the
			// filtered corners give an empty extent.
			if (filter.CheckVertex(extent.Min, out var newPoint, problems) | filter.CheckVertex(extent.Max, out var newPoint2, problems))
			{
				return Create(new Extent(newPoint, newPoint2), ZMin, ZMax, SpatRef, IsZAware);
			}
			return this;
		}
	}
}
