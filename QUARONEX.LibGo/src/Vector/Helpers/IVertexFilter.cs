/*
 * Checks vertices one at a time, returning an adjusted position and collecting problems; Reset
 * restarts the filter.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public interface IVertexFilter
{
	void Reset();

	bool CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition> problems);
}
