/*
 * Shared storage for builders of point-based geometry: a list of XY positions and, when z-aware, a
 * parallel list of heights of the same length. Each mutator changes the lists and then calls
 * xyChanged or zChanged, which clear the cached extent, extent parts and Z range. Subclasses
 * extend these hooks to drop their own caches. Derived builders turn the lists into immutable
 * arrays through GetTrimmedPositions and GetTrimmedHeights.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public abstract class DPointCollectionBuilder : DGeometryBuilder
	{
		protected readonly IntelligentArrayList<DVector2> points;
		/// <summary>
		/// Non-null exactly when the builder is z-aware, which the constructors and zAwareChanged
		/// maintain. All index-based access assumes pointHeights[i] belongs to points[i].
		/// </summary>
		protected IntelligentArrayList<double> pointHeights;

		protected DPointCollectionBuilder(ISpatRef spatRef, bool zAware, int startCapacity) : base(spatRef, zAware)
		{
			points = new IntelligentArrayList<DVector2>(startCapacity);
			if (IsZAware) pointHeights = new IntelligentArrayList<double>(startCapacity);
		}

		protected DPointCollectionBuilder(DPointCollection pointCollection) : base(pointCollection.SpatRef,
			pointCollection.IsZAware)
		{
			points = new IntelligentArrayList<DVector2>(pointCollection.Points);
			if (IsZAware)
			{
				// A z-aware source without stored heights gets a zero height for each point, so
				// both lists stay the same length.
				if (pointCollection.PointHeights.IsNotDefault())
					pointHeights = new IntelligentArrayList<double>(pointCollection.PointHeights);
				else
				{
					pointHeights = new IntelligentArrayList<double>(pointCollection.Points.Length);
					for (var i = 0; i < pointCollection.Points.Length; i++) pointHeights.Add(0);
				}
			}

			CachedExtent      = pointCollection.CachedExtent;
			CachedExtentParts = pointCollection.CachedExtentParts;
			CachedZMinMax     = pointCollection.CachedZMinMax;
		}

		protected DPointCollectionBuilder(DPointCollectionBuilder builder) : base(builder.SpatRef, builder.IsZAware)
		{
			points = new IntelligentArrayList<DVector2>(builder.points);
			// Both builders share one Z flag, so the source's heights list exists whenever this
			// copy needs it.
			if (IsZAware) pointHeights = new IntelligentArrayList<double>(builder.pointHeights);

			CachedExtent      = builder.CachedExtent;
			CachedExtentParts = builder.CachedExtentParts;
			CachedZMinMax     = builder.CachedZMinMax;
		}

		protected override void spatRefChanged()
		{
		}

		public Cached<Extent> CachedExtent { get; private set; }

		public Extent Extent
		{
			get
			{
				// The extent is computed on first read and reused until xyChanged clears it.
				if (CachedExtent == null) CachedExtent = new Cached<Extent>(new Extent(points));

				return CachedExtent.Value;
			}
		}

		public Cached<ExtentPartLevels> CachedExtentParts { get; private set; }

		public Cached<MinMax> CachedZMinMax { get; private set; }

		public int PointCount => points.Count;

		public IEnumerable<DVector2> EnumeratePositions()
		{
			for (var i = 0; i < PointCount; i++) yield return points[i];
		}

		public IEnumerable<DVector3> EnumeratePositions3D()
		{
			if (IsZAware)
			{
				for (var i = 0; i < PointCount; i++) yield return new DVector3(points[i], pointHeights[i]);
			}
			else
			{
				// Without Z, positions come back with a height of zero.
				for (var i = 0; i < PointCount; i++) yield return new DVector3(points[i], 0);
			}
		}

		public void Add(DVector2 pos)
		{
			points.Add(pos);

			xyChanged();

			// A builder that is not z-aware ignores Z here. A z-aware one gets a zero height so
			// the lists stay aligned.
			if (pointHeights != null)
			{
				pointHeights.Add(0);

				zChanged();
			}
		}

		public void Add(double x, double y)
		{
			points.Add(new DVector2(x, y));

			xyChanged();

			if (pointHeights != null)
			{
				pointHeights.Add(0);

				zChanged();
			}
		}

		/// <summary>
		/// Requires a z-aware builder, because the height is written without checking for a heights
		/// list. The same holds for the other overloads that take a height or a DVector3.
		/// </summary>
		public void Add(DVector2 pos, double height)
		{
			points.Add(pos);

			xyChanged();

			pointHeights.Add(height);

			zChanged();
		}

		public void Add(DVector3 pos)
		{
			points.Add(pos.getVec2());

			xyChanged();

			pointHeights.Add(pos.Z);

			zChanged();
		}

		public void Add(double x, double y, double z)
		{
			points.Add(new DVector2(x, y));

			xyChanged();

			pointHeights.Add(z);

			zChanged();
		}

		public void AddRange(ImmutableArray<DVector2> points, ImmutableArray<double> heights)
		{
			// The parameter points shadows the field, so this.points is the target and
			// points.Length counts the added positions.
			this.points.AddRange(points);

			xyChanged();

			if (IsZAware)
			{
				// A default heights array adds one zero per added point. For example, adding three
				// points without heights appends 0, 0, 0.
				if (heights.IsNotDefault())
					pointHeights.AddRange(heights);
				else
					pointHeights.AddMultiple(0, points.Length);

				zChanged();
			}
		}

		public void AddRangeReversed(ImmutableArray<DVector2> points, ImmutableArray<double> heights)
		{
			// Appends in reverse order, with the heights reversed the same way so each height
			// stays with its point.
			this.points.AddRangeReversed(points);

			xyChanged();

			if (IsZAware)
			{
				if (heights.IsNotDefault())
					pointHeights.AddRangeReversed(heights);
				else
					pointHeights.AddMultiple(0, points.Length);

				zChanged();
			}
		}

		public void SetPosition(int idx, DVector2 pos)
		{
			points[idx] = pos;

			xyChanged();
		}

		public void SetPosition(int idx, double x, double y)
		{
			points[idx] = new DVector2(x, y);

			xyChanged();
		}

		public void SetPosition3D(int idx, DVector2 pos, double height)
		{
			points[idx] = pos;

			xyChanged();

			pointHeights[idx] = height;

			zChanged();
		}

		public void SetPosition3D(int idx, DVector3 pos)
		{
			points[idx] = pos.getVec2();

			xyChanged();

			pointHeights[idx] = pos.Z;

			zChanged();
		}

		/// <summary>
		/// Unlike SetPosition3D, this works on any builder: Z is dropped when there is no heights
		/// list.
		/// </summary>
		public virtual void SetPositionSafe(int idx, DVector3 pos)
		{
			points[idx] = pos.getVec2();

			xyChanged();

			if (pointHeights != null)
			{
				pointHeights[idx] = pos.Z;

				zChanged();
			}
		}

		public void SetPosition3D(int idx, double x, double y, double z)
		{
			points[idx] = new DVector2(x, y);

			xyChanged();

			pointHeights[idx] = z;

			zChanged();
		}

		public void InsertAt(int idx, DVector2 pos)
		{
			points.InsertAt(idx, pos);

			xyChanged();

			if (pointHeights != null)
			{
				pointHeights.InsertAt(idx, 0);

				zChanged();
			}
		}

		public void InsertAt(int idx, double x, double y)
		{
			points.InsertAt(idx, new DVector2(x, y));

			xyChanged();

			if (pointHeights != null)
			{
				pointHeights.InsertAt(idx, 0);

				zChanged();
			}
		}

		public void InsertAt(int idx, DVector2 pos, double height)
		{
			points.InsertAt(idx, pos);

			xyChanged();
			pointHeights.InsertAt(idx, height);

			zChanged();
		}

		public void InsertAt(int idx, DVector3 pos)
		{
			points.InsertAt(idx, pos.getVec2());

			xyChanged();
			pointHeights.InsertAt(idx, pos.Z);

			zChanged();
		}

		public void InsertAt(int idx, double x, double y, double z)
		{
			points.InsertAt(idx, new DVector2(x, y));

			xyChanged();
			pointHeights.InsertAt(idx, z);

			zChanged();
		}

		public void RemoveAt(int idx)
		{
			points.RemoveAt(idx);

			xyChanged();

			// The height is removed at the same index, so later points keep their own heights.
			if (IsZAware)
			{
				pointHeights.RemoveAt(idx);

				zChanged();
			}
		}

		public void SetHeight(int idx, double height)
		{
			// Changing a height leaves the XY caches intact.
			pointHeights[idx] = height;

			zChanged();
		}

		public void SetCapacity(int capacity)
		{
			points.Capacity = capacity;

			// Keeps both lists at the same capacity.
			if (pointHeights != null) pointHeights.Capacity = capacity;
		}

		public DVector2 GetPosition(int idx)
		{
			return points[idx];
		}

		public DVector3 GetPosition3D(int idx)
		{
			var pos = points[idx];
			// Requires a z-aware builder; EnumeratePositions3D gives zeros instead on other
			// builders.
			var height = pointHeights[idx];

			return new DVector3(pos, height);
		}

		public double GetHeight(int idx)
		{
			return pointHeights[idx];
		}

		protected ImmutableArray<DVector2> GetTrimmedPositions()
		{
			return points.MoveOrCopyToImmutable();
		}

		protected ImmutableArray<double> GetTrimmedHeights()
		{
			// A default array stands for no heights in the built geometry.
			if (pointHeights != null) return pointHeights.MoveOrCopyToImmutable();

			return default;
		}

		/// <summary>
		/// Subclasses that cache XY-derived data override this and call the base, so the extent
		/// caches still clear.
		/// </summary>
		protected virtual void xyChanged()
		{
			CachedExtent      = null;
			CachedExtentParts = null;
		}

		protected virtual void zChanged()
		{
			CachedZMinMax = null;
		}

		protected override void zAwareChanged()
		{
			if (IsZAware)
			{
				// Switching Z on fills in one zero height per point, and switching it off discards
				// the heights. Repeating the current state changes nothing.
				if (pointHeights == null)
				{
					pointHeights = new IntelligentArrayList<double>(points.Count);
					for (var i = 0; i < points.Count; i++) pointHeights.Add(0);

					zChanged();
				}
			}
			else
			{
				if (pointHeights != null)
				{
					pointHeights = null;

					zChanged();
				}
			}
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			// The caches are cleared first. The heights are untouched, so the Z range cache stays.
			xyChanged();

			for (var i = 0; i < points.Count; i++) points[i] = transform.Transform(points[i]);
		}
	}
}
