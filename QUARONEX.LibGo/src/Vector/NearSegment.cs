namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Result of a nearest-point search along a path.
/// </summary>
public struct NearSegment
{
	/// <summary>
	///   Which segment holds both points
	/// </summary>
	public int SegmentId;

	/// <summary>
	///   Which point is near to the other
	///   0..1 [0 = first, 1 = last point]
	///   1.45 = equals (1..2) + 0.45
	/// </summary>
	public double SegmentFactor;

	/// <summary>
	///   Coordinate of point on nearest position.
	/// </summary>
	public DVector2 NearestPoint;

	/// <summary>
	/// Distance from the query point to NearestPoint.
	/// </summary>
	public double Distance;
}
