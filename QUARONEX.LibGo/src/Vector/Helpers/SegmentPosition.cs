namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// SegmentFactor example: 1.45 means segment 1, 45 percent of the way to its end.
/// </summary>
public struct SegmentPosition
{
	/// <summary>
	///   Which segment holds the position
	/// </summary>
	public int SegmentId;

	/// <summary>
	///   Where on the segment the point was found.
	///   0..1 [0 = first, 1 = last point]
	///   1.45 = equals (1..2) + 0.45
	/// </summary>
	public double SegmentFactor;

	/// <summary>The found position</summary>
	public DVector2 Position;
}
