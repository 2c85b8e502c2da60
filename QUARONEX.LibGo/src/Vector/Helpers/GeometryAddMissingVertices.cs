/*
 * Counts missing-vertex work between geometries by passing their wrapped paths to point checks and
 * pairwise SplitInfo intersection computations, and summing the counts these return. Both methods
 * work on IAddMissingVertices wrappers, whose Paths expose the lines and rings as SplitInfo
 * objects.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers;

public static partial class GeometryAddMissingVertices
{
    /// <summary>
    /// Returns (computed intersections, points not affected) for two wrappers. If both wrap the
    /// same geometry, nothing is computed and all its points count as not affected. With
    /// checkExtentFirst, extents that do not meet within pointCheckTolerance return (0, 0) at once.
    /// Otherwise points are checked in both directions, and every path of a is intersected with
    /// every path of b.
    /// </summary>
    public static (int, int) AddMissingVertices(IAddMissingVertices a, IAddMissingVertices b,
        bool checkExtentFirst, double pointCheckTolerance, bool includePathPoints)
    {
        var computedIntersections = 0;
        var notAffected = 0;

        if (!ReferenceEquals(a.Geometry, b.Geometry))
        {
            if (checkExtentFirst)
            {
                var aEx = a.Geometry.Extent;
                var bEx = b.Geometry.Extent;
                if (!Extent.IntersectsWithTolerance(aEx, bEx, pointCheckTolerance))
                    return (computedIntersections, notAffected);
            }

            foreach (var pathInfo in b.Paths)
            {
                var (computed, notAff) = AddMissingPointVertices(pathInfo, a, pointCheckTolerance, includePathPoints);
                computedIntersections += computed;
                notAffected += notAff;
            }

            foreach (var pathInfoA in a.Paths)
            {
                var (computed, notAff) = AddMissingPointVertices(pathInfoA, b, pointCheckTolerance, includePathPoints);
                computedIntersections += computed;
                notAffected += notAff;

                foreach (var pathInfoB in b.Paths)
                {
                    // A path shared by both sides is not intersected with itself; its points are
                    // counted as not affected instead.
                    if (ReferenceEquals(pathInfoA.Path, pathInfoB.Path))
                    {
                        notAffected += pathInfoA.Path.PointCount;
                    }
                    else
                    {
                        computedIntersections += SplitInfo.ComputeIntersections(pathInfoA, pathInfoB, false);
                    }
                }
            }
        }
        else
        {
            notAffected = a.Geometry.PointCount;
        }

        return (computedIntersections, notAffected);
    }

    /// <summary>
    /// Single-geometry variant: each path is checked against the geometry's own points, then
    /// intersected with itself and with each later path, so every unordered pair of paths is
    /// handled once.
    /// </summary>
    public static int AddMissingVerticesForSelfIntersections(IAddMissingVertices a, double pointCheckTolerance,
        bool includePathPoints)
    {
        var computedIntersections = 0;

        var allPaths = a.Paths.ToArray();

        for (var i = 0; i < allPaths.Length; i++)
        {
            computedIntersections += AddMissingPointVertices(allPaths[i], a, pointCheckTolerance, includePathPoints)
                .Item1;

            computedIntersections += allPaths[i].ComputeSelfIntersections();

            for (var j = i + 1; j < allPaths.Length; j++)
            {
                computedIntersections += SplitInfo.ComputeIntersections(allPaths[i], allPaths[j], false);
            }
        }

        return computedIntersections;
    }
}
