namespace QUARONEX.LibGo.Vector.Helpers;

public static partial class GeometryAddMissingVertices
{
    /// <summary>
    /// Records each point of <paramref name="other"/> that lies within <paramref name="pointCheckTolerance"/> of a
    /// segment of the path, but not on one of its vertices, as a vertex to insert there. Returns the number recorded
    /// and the number of points that did not touch the path.
    /// </summary>
    private static (int, int) AddMissingPointVertices(SplitInfo pathInfo, IAddMissingVertices other,
        double pointCheckTolerance, bool includePathPoints)
    {
        var computed = 0;
        var notAffected = 0;
        var path = pathInfo.Path;
        var points = path.Points;
        var extent = path.Extent;
        foreach (var p in other.EnumeratePoints(includePathPoints))
        {
            if (!extent.isPointInsideWithTolerance(p, pointCheckTolerance))
            {
                notAffected++;
                continue;
            }
            var touched = false;
            for (var i = 0; i < points.Length - 1; i++)
            {
                var dist = GeometryHelpers.GetDistPointSegment(points[i], points[i + 1], p, out _, out var factor);
                if (dist > pointCheckTolerance)
                    continue;
                touched = true;
                if ((points[i] - p).Length() <= pointCheckTolerance || (points[i + 1] - p).Length() <= pointCheckTolerance)
                    continue;
                pathInfo.Add(new SplitInfo.SecInfo(i, factor, p, 0));
                computed++;
            }
            if (!touched)
                notAffected++;
        }
        return (computed, notAffected);
    }
}
