using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Defines a polygonal ring as part of a polygon.
/// </summary>
public sealed class DRingBuilder : DPathBuilder
{
	/// <summary>
	/// Gets the cached label point.
	/// </summary>
	public Cached<(DVector2 pos, DVector2 tangent)> CachedLabelPoint { get; private set; }

	/// <summary>
	/// Gets the cached area.
	/// </summary>
	public Cached<double> CachedArea { get; private set; }

	/// <summary>
	/// Provides access to subclass implementations, when xy are changed.
	/// </summary>
	protected override void xyChanged()
	{
		base.xyChanged();
		// Label point and area depend on the coordinates, so both caches are dropped here;
		// otherwise a later BuildRing would hand stale values to the new ring.
		CachedLabelPoint = null;
		CachedArea = null;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DRingBuilder"/> class.
	/// </summary>
	/// <param name="spatRef">The spatial reference.</param>
	/// <param name="zAware">if set to <c>true</c>, if zAWare.</param>
	/// <param name="startCapacity">The starting capacity.</param>
	[SuppressMessage("Style", "IDE0290", MessageId = "Use primary constructor")]
	public DRingBuilder(ISpatRef spatRef, bool zAware, int startCapacity) : base(spatRef, zAware, startCapacity)
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DRingBuilder"/> class.
	/// </summary>
	/// <param name="ring">The ring.</param>
	[SuppressMessage("Style", "IDE0290", MessageId = "Use primary constructor")]
	public DRingBuilder(DRing ring) : base(ring)
	{
		// The source ring's label point and area caches are carried over, so a builder made from a
		// ring and built unchanged does not recompute them.
		CachedLabelPoint = ring.CachedLabelPoint;
		CachedArea = ring.CachedArea;
	}

	/// <summary>
	/// Builds the ring.
	/// </summary>
	/// <returns></returns>
	public DRing BuildRing()
	{
		// An empty builder yields null instead of an empty ring; callers such as the polygon
		// builder rely on this to drop empty rings.
		if (PointCount == 0)
		{
			return null;
		}

		return new DRing(GetTrimmedPositions(), GetTrimmedHeights(), SpatRef, CachedExtent, CachedExtentParts, CachedZMinMax, CachedLength, CachedLabelPoint, CachedArea);
	}

	/// <inheritdoc />
	public override DGeometry BuildGeometry()
	{
		return BuildRing();
	}

	/// <inheritdoc />
	public override GeometryType GeoType
	{
		get
		{
			return GeometryType.Ring;
		}
	}

	/// <summary>
	/// Sets the position.
	/// </summary>
	/// <param name="idx">The index.</param>
	/// <param name="pos">The position.</param>
	public override void SetPositionSafe(int idx, DVector3 pos)
	{
		base.SetPositionSafe(idx, pos);

		// Keeps the ring closed: the first and last points mirror each other, so moving one always
		// moves the other too.
		if (idx == 0)
		{
			// With a single point both indices are 0, so this just writes the same position again.
			base.SetPositionSafe(PointCount - 1, pos);
		}
		else if (idx == PointCount - 1)
		{
			base.SetPositionSafe(0, pos);
		}
	}
}
