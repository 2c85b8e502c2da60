/*
 * Computes a direction vector at a position on one path segment.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public interface IDirectionComputer
{
	DVector2 ComputeDirection(DPath path, int seg, DVector2 position);
}
