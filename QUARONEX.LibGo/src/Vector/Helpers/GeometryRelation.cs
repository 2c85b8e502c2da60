namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// Predicate selector for geometry queries between a first and another geometry.
/// </summary>
public enum GeometryRelation
{
	/// <summary>
	///   Standard test [if the first or the other overlays/hold the others boundings]
	///   Call Intersect Geometry method if intersects
	///   Works also for Points
	/// </summary>
	Intersects,

	/// <summary>
	///   First and Other share at least on common condition/point
	/// </summary>
	Overlaps,

	/// <summary>
	///   Only the first geometry is held completely by other
	/// </summary>
	CompletelyWithin,

	/// <summary>
	///   Only the other geometry is held completely by first
	/// </summary>
	Contains,

	/// <summary>
	///   For IPreparedGeometry
	/// </summary>
	EqualsTopologically,

	/// <summary>
	///   First and other are identically
	/// </summary>
	Identical,

	/// <summary>
	///   Test if at least one line segment is the congruent
	///   Hence the geometry must have segments (e.g. no Points)
	/// </summary>
	ShareLineSegment,

	/// <summary>
	/// Execute a full intersection and test if areal parts are inside and outside
	/// </summary>
	PartsInsideAndOutside,

	/// <summary>
	/// Computes the centroid and tests if it intersects
	/// </summary>
	CentroidIntersects,

	/// <summary>
	/// https://registry.opengis.net/definition/ogc-def/relation/DE-9IM
	/// https://postgis.net/docs/ST_Relate.html
	/// </summary>
	RelateDE9IM
}
