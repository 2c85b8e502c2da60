using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Defines a polygon with 0 or more inner rings.
/// </summary>
public sealed class DSinglePolygonBuilder : DGeometryBuilder
{
	/// <summary>
	/// Defines the exterior ring of the polygon.
	/// </summary>
	public readonly DRingBuilder ExRing;
	
	/// <summary>
	/// Defines the interior rings (no hole rings!) of the polygon.
	/// </summary>
	public readonly List<DRingBuilder> InRings;

	/// <summary>
	/// Initializes a new instance of the <see cref="DSinglePolygonBuilder"/> class.
	/// </summary>
	/// <param name="spatRef">The spatial reference.</param>
	/// <param name="zAware">if set to <c>true</c>, if zAware.</param>
	public DSinglePolygonBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
	{
		ExRing = new DRingBuilder(spatRef, zAware, 4);
		InRings = new List<DRingBuilder>(0);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DSinglePolygonBuilder"/> class.
	/// </summary>
	/// <param name="exRing">The ex ring.</param>
	public DSinglePolygonBuilder(DSinglePolygon exRing) : base(exRing.SpatRef, exRing.IsZAware)
	{
		ExRing = new DRingBuilder(exRing.ExRing);
		InRings = new List<DRingBuilder>(exRing.InRings.Length);
		foreach (var ring in exRing.InRings)
		{
			InRings.Add(new DRingBuilder(ring));
		}
	}

	/// <summary>
	/// Builds the single polygon.
	/// </summary>
	/// <returns></returns>
	public DSinglePolygon BuildSinglePolygon()
	{
		// An empty exterior ring means no polygon at all, even if interior rings hold points.
		if (ExRing.BuildRing() == null)
		{
			return null;
		}

		// Stays default when there are no interior rings, so the polygon gets a default array
		// rather than an empty one.
		ImmutableArray<DRing> rings = default;
		if (InRings.Count > 0)
		{
			var list = new IntelligentArrayList<DRing>(InRings.Count);
			foreach (var inRing in InRings)
			{
				// Empty interior rings are skipped, so the built polygon can have fewer interior
				// rings than this builder holds.
				var ring = inRing.BuildRing();
				if (ring != null)
				{
					list.Add(ring);
				}
			}
			rings = list.MoveOrCopyToImmutable();
		}

		// BuildRing is called a second time here, so the exterior ring is built twice; its result
		// from the check above is not reused.
		return new DSinglePolygon(ExRing.BuildRing(), rings);
	}

	/// <inheritdoc />
	public override DGeometry BuildGeometry()
	{
		return BuildSinglePolygon();
	}

	/// <inheritdoc />
	protected override void spatRefChanged()
	{
		// Child rings each carry their own spatial reference, so a change on the polygon is pushed
		// down to keep them in step.
		ExRing.SpatRef = SpatRef;
		foreach (var ring in InRings)
		{
			ring.SpatRef = SpatRef;
		}
	}

	/// <inheritdoc />
	protected override void zAwareChanged()
	{
		ExRing.IsZAware = IsZAware;
		foreach (var ring in InRings)
		{
			ring.IsZAware = IsZAware;
		}
	}

	/// <inheritdoc />
	public override void Transform(ICoordTransform transform)
	{
		if (transform == null)
			return;

		// The target reference is set on the polygon first, which pushes it to all rings through
		// spatRefChanged before their coordinates are transformed.
		if (transform.SetSpatRef)
			SpatRef = transform.TargetSpatRef;

		ExRing.Transform(transform);
		foreach (var ring in InRings)
		{
			ring.Transform(transform);
		}
	}

	/// <summary>
	/// Gets the path segment.
	/// </summary>
	/// <param name="segId">The segment id.</param>
	public PathSegment GetSegment(SegmentId segId)
	{
		// An interiorId of -1 selects the exterior ring; any other value indexes InRings and must
		// lie in range.
		return segId.interiorId == -1 ? ExRing.GetSegment(segId.segmentId) : InRings[segId.interiorId].GetSegment(segId.segmentId);
	}

	/// <inheritdoc />
	public override GeometryType GeoType => GeometryType.SinglePolygon;
}
