using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    /// <summary>
    /// Result geometries, in the coordinates of the input polygon (gTransform added back).
    /// </summary>
    public partial class Skeleton
    {
        /// <summary>
        /// All lines of the skeleton, those from the polygon vertices included.
        /// </summary>
        public DPolyline GenerateResultSkeleton()
        {
            return createPolyline(finishedLines, false);
        }

        /// <summary>
        /// The ridge lines: the skeleton without the lines from the polygon vertices, i.e. the lines
        /// the walkers follow.
        /// </summary>
        public DPolyline GenerateResultRidgeline(ProcessInfo processInfo)
        {
            var ridgeline = createPolyline(finishedLines, true);
            processInfo.LogTrace($"ridgeline with {ridgeline?.Lines.Length ?? 0} lines");
            return ridgeline;
        }

        DPolyline createPolyline(List<Line> lines, bool withoutStartLines)
        {
            var result = new List<DLine>();
            foreach (var line in lines)
            {
                // lines of (nearly) no length, where several events meet in one place, are left out
                var p0 = line.point[0].coord;
                if ((!withoutStartLines || !line.bStart) && line.Lenght2D() > 1e-9 * (1 + Math.Abs(p0.X) + Math.Abs(p0.Y)))
                {
                    result.Add(DLine.Create(toWorld(line.point[0]), toWorld(line.point[1]), spatRef));
                }
            }
            return result.Count > 0 ? new DPolyline(result, spatRef) : null;
        }

        DVector2 toWorld(Point p)
        {
            return new DVector2(p.coord.X + gTransform.X, p.coord.Y + gTransform.Y);
        }

        /// <summary>
        /// The circle of the skeleton radius around the point, i.e. the widest circle in the polygon there.
        /// </summary>
        DMultiPolygon generateMinCircle(Point p)
        {
            return generateCircle(new DVector3(p.coord.X + gTransform.X, p.coord.Y + gTransform.Y, p.coord.Z), p.coord.Z, spatRef);
        }

        /// <summary>
        /// The path through the points; null for fewer than two points.
        /// </summary>
        DGeometry generateMinLine(List<Point> pathPoints)
        {
            if (pathPoints.Count < 2)
            {
                return null;
            }
            var builder = ImmutableArray.CreateBuilder<DVector2>(pathPoints.Count);
            foreach (var p in pathPoints)
            {
                builder.Add(toWorld(p));
            }
            return new DPolyline(builder.MoveToImmutable(), spatRef);
        }

        /// <summary>
        /// The area the circles of the path points sweep along the path: the union of the convex
        /// hulls of each two neighbouring circles; null for fewer than two points.
        /// </summary>
        DMultiPolygon generateMinPolygon(ProcessInfo processInfo, List<Point> pathPoints)
        {
            if (pathPoints.Count < 2)
            {
                return null;
            }
            var hulls = new List<DMultiPolygon>();
            for (int i = 1; i < pathPoints.Count; i++)
            {
                processInfo.ThrowIfCancellationRequested();
                var circlePoints = ImmutableArray.CreateBuilder<DVector2>();
                circlePoints.AddRange(generateMinCircle(pathPoints[i - 1]).Polygons[0].ExRing.Points);
                circlePoints.AddRange(generateMinCircle(pathPoints[i]).Polygons[0].ExRing.Points);
                var hull = GeometryOperator.ComputeConvexHull(new DMultiPoint(circlePoints.ToImmutable(), spatRef))?.GetPolygonComponents();
                if (hull != null)
                {
                    hulls.Add(hull);
                }
            }
            return GeometryOperator.ComputeUnionCascaded(hulls);
        }
    }
}
