
namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	///   Used for add/remove vertices and e.g. to indicate problems on edge-patching caused by self-intersecting polygons
	///   at the first place.
	///   Hence it is no real error type, it is a technical result this case indicates a problem in self-intersecting
	///   partitions outside the patch query
	/// </summary>
	public enum GeometryProblem : byte
	{
		/// <see cref="ExceptionOrganizePolygons" />
		CannotOrganizePolygonProblem = 0,
		/// <summary>
		/// Numbers are fixed since the type is byte based and values may be stored.
		/// </summary>
		CannotComputeDifferenceProblem = 1,
		/// <summary>
		/// Fallback when the cause cannot be classed.
		/// </summary>
		UnknownProblem = 2,

		/// <summary>
		/// Not an error; marks a geometry that was changed successfully.
		/// </summary>
		AdjustedWithoutProblems = 3,

		// ASSUME object does throw
		NullGeometry = 4,

		// Problems well known in GeoAddress Validation
		Degenerated = 5,

		// First should are fixed by simplification
		DuplicateVertex = 6,
		/// <summary>
		/// Fixed by simplification, like DuplicateVertex.
		/// </summary>
		SliverVertex = 7,

		/// <summary>
		/// Vertex off the snapping grid or tolerance.
		/// </summary>
		UnsnappedVertex = 8,

		// Following are not fixed by simplification
		MissingVertex = 9,
		/// <summary>
		/// Not fixed by simplification, like MissingVertex.
		/// </summary>
		SelfIntersection = 10,
		/// <summary>
		/// Overlap of a ring with itself.
		/// </summary>
		SelfOverlap = 11,
		/// <summary>
		/// Two rings intersect each other.
		/// </summary>
		RingIntersection = 12,

		// Esri only
		RingStructure = 13,
		/// <summary>
		/// Ring orientation is against the expected direction.
		/// </summary>
		WindingOrder = 14,
		/// <summary>
		/// Loop variants name which kinds of ring take part, exterior or interior.
		/// </summary>
		RingLoopExSelf = 15,
		/// <summary>
		/// A loop from one exterior ring to another.
		/// </summary>
		RingLoopExEx = 16,
		/// <summary>
		/// A loop from an exterior ring to an interior ring.
		/// </summary>
		RingLoopExIn = 17,
		/// <summary>
		/// A loop within a single interior ring.
		/// </summary>
		RingLoopInSelf = 18,
		/// <summary>
		/// A loop from one interior ring to another.
		/// </summary>
		RingLoopInIn = 19
	}
}
