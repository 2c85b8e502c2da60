using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers;

public static class VertexFilterHelper
{
	/// <summary>
	/// Runs the filter over the points from a fresh state; a vertex the filter reports (true) is moved to the
	/// adjusted position. True when any vertex moved; <paramref name="newPoints"/> then holds the result.
	/// </summary>
	public static bool FilterVertices(this IVertexFilter filter, ImmutableArray<DVector2> points, out ImmutableArray<DVector2> newPoints,
		List<ProblemPosition> problems)
	{
		filter.Reset();
		DVector2[] result = null;
		for (int i = 0; i < points.Length; i++)
		{
			if (filter.CheckVertex(points[i], out DVector2 adjusted, problems) && adjusted != points[i])
			{
				result ??= points.ToArray();
				result[i] = adjusted;
			}
		}
		newPoints = result == null ? points : ImmutableArray.Create(result);
		return result != null;
	}
}
