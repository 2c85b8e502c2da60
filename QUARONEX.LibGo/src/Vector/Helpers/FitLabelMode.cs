namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// Each level includes the lower bits (1, 3, 7), so a stricter mode always also performs the
/// lighter checks.
/// </summary>
[Flags]
public enum FitLabelMode
{
	/// <summary>
	/// Off turns off all fitting checks.
	/// </summary>
	Off = 0,

	/// <summary>
	/// Reduce Font Size if extent's da too small
	/// </summary>
	CheckExtentSize = 1,
	
	/// <summary>
	/// Check if Label is cut by Layer's Geometry
	/// </summary>
	CheckGeometryCut = 3,
	
	/// <summary>
	/// Check if label is within layer's geometry
	/// </summary>
	CheckContainment = 7
}
