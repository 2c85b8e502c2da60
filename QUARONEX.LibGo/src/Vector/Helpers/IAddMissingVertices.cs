/*
 * Exposes a geometry, its paths and its points, and produces an adjusted geometry, returning the
 * adjustment count and collecting problem positions.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public interface IAddMissingVertices
{
	IEnumerable<DVector2> EnumeratePoints(bool includePathPoints);

	IEnumerable<SplitInfo> Paths { get; }

	DGeometry Geometry { get; }

	DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems, bool recomputeIntersection);
}
