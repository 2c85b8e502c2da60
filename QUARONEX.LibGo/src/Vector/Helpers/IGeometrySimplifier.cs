/*
 * Simplifies points with parallel heights within a distance tolerance and returns new arrays;
 * isRing marks closed input.
 */
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers;

public interface IGeometrySimplifier
{
	void Simplify(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
		bool isRing, CoordinatePrecision precision, out ImmutableArray<DVector2> newPoints,
		out ImmutableArray<double> newHeights);
}
