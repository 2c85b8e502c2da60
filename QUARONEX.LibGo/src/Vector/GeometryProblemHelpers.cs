using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Helper methods regarding <see cref="GeometryProblem"/>.
/// </summary>
public static class GeometryProblemHelpers
{
    /// <summary>
    /// Checks if a problem of the given type will not change values.
    /// </summary>
    /// <param name="type">Type of the problem.</param>
    /// <returns>True if a problem of the given type doesn't change values, false otherwise.</returns>
    public static bool MarkUnchanged(this GeometryProblem type)
    {
        // The listed kinds return false, so they are not marked unchanged; every other kind,
        // including any added later to the enumeration, falls to the default and counts as
        // unchanged.
        switch (type)
        {
            case GeometryProblem.DuplicateVertex:
            case GeometryProblem.SliverVertex:
            case GeometryProblem.UnsnappedVertex:
            case GeometryProblem.SelfIntersection:
            case GeometryProblem.RingIntersection:
            case GeometryProblem.MissingVertex:
                return false;
            default:
                return true;
        }
    }
}
