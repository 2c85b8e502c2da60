/*
 * Finds stretches of a skeleton where the half-width value held in each point's Z falls below half
 * a minimum width, and turns them into marker geometry. The first call to
 * GenerateMinLinesAndPolygons runs one walker per supplied start point and advances all of them in
 * rounds until none is unfinished. Path points too close to a walk start are then flagged as done.
 * Each remaining low point seeds a run through neighbouring low points, and the run's lowest point
 * is tracked. markerMode picks the output for each run, and the shared minimumChecked flags keep
 * runs from reusing points.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public partial class Skeleton
    {
        public readonly SkeletonParameter SktParams;
        public DSinglePolygon spittedInputPolygon;
        public Extent extentUnbuffered;

        readonly ISpatRef spatRef = null;
        /// <summary>
        /// Offset added to a point's X and Y before the extent test, so extents are given in
        /// shifted coordinates while points are not.
        /// </summary>
        readonly DVector2 gTransform;

        /// <summary>
        /// Grows while walking: walkers spawned by Advance are appended here and later advanced
        /// like the seeded ones.
        /// </summary>
        readonly List<Walker> walkers = new List<Walker>();
        readonly Walker.IdProvider walkerIdProvider = new Walker.IdProvider();

        readonly List<Line> finishedLines;
        readonly List<Point> walkerStartPoint;
        /// <summary>
        /// Set before walking, so the walk happens at most once per instance even when
        /// GenerateMinLinesAndPolygons is called repeatedly.
        /// </summary>
        bool walkersRun = false;

        public Skeleton(in SkeletonParameter sktParams, ISpatRef spatRef, DVector2 gTransform, List<Line> finishedLines, List<Point> walkerStartPoint)
        {
            SktParams = sktParams;
            this.spatRef = spatRef;
            this.gTransform = gTransform;
            this.finishedLines = finishedLines;
            this.walkerStartPoint = walkerStartPoint;
        }

        /// <summary>
        /// Looks only at the supplied finished lines, so it can answer before any walking.
        /// </summary>
        public bool HasResult()
        {
            return finishedLines.Count > 0;
        }

        /// <summary>
        /// Seeds one walker per start point, then repeats rounds in which each unfinished walker
        /// advances one step. The loop stops after a round that found no unfinished walker.
        /// Cancellation is checked once per round.
        /// </summary>
        void walkSkeleton(ProcessInfo processInfo)
        {
            walkersRun = true;
            foreach (var startPoint in walkerStartPoint)
            {
                var walker = new Walker(processInfo, walkerIdProvider, startPoint);
                walkers.Add(walker);
            }


            int check;
            do
            {
                processInfo.ThrowIfCancellationRequested();
                check = 0;
                // The count is taken before the round, so walkers appended during it first advance
                // in the next round.
                var count = walkers.Count;
                // for all walkers check if the finished, we need them for processing the widgt search
                for (var i = 0; i < count; i++)
                {
                    var w = walkers[i];
                    if (!w.Finished)
                    {
                        processInfo.LogTrace($"------------ operate on walker: {w.Id}");

                        check++;
                        var new_w = w.Advance(processInfo);
                        if (new_w != null)
                        {
                            walkers.Add(new_w);
                        }
                    }
                }
            } while (check != 0);
        }

        /// <summary>
        /// Builds a closed 32-gon around the center's X and Y in steps of pi/16 (11.25 degrees). Y
        /// is subtracted, so vertices run clockwise in a Y-up frame, and Z is ignored. For radius
        /// 10 at the origin, i = 4 gives about (7.07, -7.07).
        /// </summary>
        DMultiPolygon generateCircle(DVector3 center, double radius, ISpatRef spatRef)
        {
            var builder = ImmutableArray.CreateBuilder<DVector2>();
            var closePoint = new DVector2(); ;
            for (int i = 0; i < 32; i++)
            {
                var p = new DVector2();
                p.X = center.X + radius * MathEx.Cos(Math.PI * i / 16);
                p.Y = center.Y - radius * MathEx.Sin(Math.PI * i / 16);
                if (i == 0)
                {
                    closePoint = p;
                }
                builder.Add(p);
            }
            // Repeating the first vertex closes the ring, giving 33 coordinates.
            builder.Add(closePoint);
            return new DMultiPolygon(new DSinglePolygon(DRing.Create(builder.ToImmutable(), spatRef)));
        }


        /// <summary>
        /// Receives the halved width. Points of finished walkers that lie closer to their start
        /// than the factor times that value are flagged as done, so they never seed or join a run.
        /// All other points are reset, so a repeated call reconsiders them. With the defaults 25
        /// and 2, the halved width is 12.5 and points under 25 from the start are skipped.
        /// </summary>
        void initializeWidthCheck(double minWidth, double startWidthCheckFactor)
        {
            // check for all invalid lines the start radius that would be needed for a legal result
            // to avoid aborting parts of the search due to wrong starting radius
            // these failed starting points are marked for skipping in the widthcheck
            foreach (var w in walkers)
            {
                if (w.Finished)
                {
                    foreach (var p in w.PathPoints)
                    {
                        if (p.lenghtFromStart < startWidthCheckFactor * minWidth)
                        {
                            p.minimumChecked = true;
                        }
                        else
                        {
                            p.minimumChecked = false;
                        }
                    }
                }
            }
        }
        public bool GenerateMinLinesAndPolygons(
            ProcessInfo processInfo,
            int markerMode,
            double minWidth,
            double startWidthCheckFactor,
            Extent extent,
            out List<PolygonMarker> minPolygons, 
            out List<LineMarker> minLines, 
            out List<PolygonMarker> minCircles)
        {
            if (!walkersRun)
            {
                walkSkeleton(processInfo);
            }
            // From here minWidth is a half width compared against Z, and markers double values
            // back to widths. The default 25 becomes 12.5.
            minWidth *= 0.5;
            minPolygons = new List<PolygonMarker>();
            minLines = new List<LineMarker>();
            minCircles = new List<PolygonMarker>();

            initializeWidthCheck(minWidth, startWidthCheckFactor);


            // False only when there are no walkers; true even if no marker was produced.
            if (walkers.Count == 0)
            {
                return false;
            }
            foreach (var w in walkers)
            {
                if (w.Finished)
                {
                    processInfo.ThrowIfCancellationRequested();
                    var pathPoints = new List<Point>();
                    foreach (var p in w.PathPoints)
                    {
                        // A seed must be unflagged, lie below the half width, and fall inside the
                        // extent once shifted by gTransform.
                        if (p.minimumChecked == false && p.coord.Z < minWidth
                            && extent.isPointInside(p.coord.X + gTransform.X, p.coord.Y + gTransform.Y))
                        {
                            // Points below the threshold were already flagged by
                            // initializeWidthCheck. The else branch therefore sees only a point
                            // exactly at the threshold, which is flagged without a marker.
                            if (p.lenghtFromStart > startWidthCheckFactor * minWidth)
                            {
                                var walkpoint = p;
                                var minPoint = p;
                                double minValue = double.MaxValue;
                                // Follows neighbours through FindNextMinPoint, each below the half
                                // width and unflagged. Flagging every visited point ends the walk
                                // and keeps later seeds out of this run, while minPoint tracks the
                                // lowest Z.
                                while (walkpoint != null)
                                {
                                    pathPoints.Add(walkpoint);
                                    if (walkpoint.coord.Z < minValue)
                                    {
                                        minValue = walkpoint.coord.Z;
                                        minPoint = walkpoint;
                                    }
                                    walkpoint.minimumChecked = true;
                                    walkpoint = walkpoint.FindNextMinPoint(minWidth);
                                    // check end gab of walk sequence, when we probe an end of two walker, we break the polygon sequence here
                                    if (walkpoint != null)
                                    {
                                        // A next point that has more than one start line is where
                                        // two walks meet. It is left unflagged and out of this
                                        // run, so it can later seed its own.
                                        if (walkpoint.CountStartLinesOfPoint() > 1)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // Mode 2 yields a polygon from the run, falling back to a circle
                                // at the lowest point when no polygon is produced, plus a line
                                // marker. The width is twice the lowest Z.
                                if (markerMode == 2)
                                {
                                    var poly = new PolygonMarker(generateMinPolygon(processInfo, pathPoints), minValue * 2);
                                    if (poly.IsValid())
                                    {
                                        minPolygons.Add(poly);
                                    }
                                    // check for nullsolution, pathpoint list count 1 => no line and we check the point
                                    else
                                    {
                                        var circle = new PolygonMarker(generateMinCircle(minPoint), minValue * 2);
                                        if (circle.IsValid())
                                        {
                                            minPolygons.Add(circle);
                                        }
                                    }
                                    var line = new LineMarker(generateMinLine(pathPoints), minValue * 2);
                                    if (line.IsValid())
                                    {
                                        minLines.Add(line);
                                    }
                                }
                                else if (markerMode == 0)
                                {
                                    // Mode 0 yields a single circle at the lowest point.
                                    var circle = new PolygonMarker(generateMinCircle(minPoint), minValue * 2);
                                    if (circle.IsValid())
                                    {
                                        minCircles.Add(circle);
                                    }
                                }
                                else
                                {
                                    // create a separate result circle for all path points
                                    foreach (var pathPoint in pathPoints)
                                    {
                                        // Each point gets its own circle, sized by its own Z
                                        // rather than by the run minimum.
                                        var circle = new PolygonMarker(generateMinCircle(pathPoint), pathPoint.coord.Z * 2);
                                        if (circle.IsValid())
                                        {
                                            minCircles.Add(circle);
                                        }
                                    }
                                }
                                // The list is reused for the next run of the same walker.
                                pathPoints.Clear();
                            }
                            else
                            {
                                p.minimumChecked = true;
                            }
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Use Create to get the defaults; a default-constructed struct has false or zero in every
    /// field.
    /// </summary>
    public struct SkeletonParameter
    {
        public bool UseNotchFilter;
        public double NotchFilter_2_Factor;
        public double NotchFilter_4_Factor;
        public double ParallelFilter;
        public int LimitNodes;
        public double MinWidth;
        public double StartWidthCheckFactor;

        public static SkeletonParameter Create(
            bool useNotchFilter = true,
            double notchFilter_2_Factor = 0.8,
            double notchFilter_4_Factor = 0.2,
            double parallelFilter = 0.001,
            int limitNodes = 3000,
            double minWidth = 25.0,
            double startWidthCheckFactor = 2.0)
        {
            return new SkeletonParameter()
            {
                UseNotchFilter = useNotchFilter,
                NotchFilter_2_Factor = notchFilter_2_Factor,
                NotchFilter_4_Factor = notchFilter_4_Factor,
                ParallelFilter = parallelFilter,
                LimitNodes = limitNodes,
                MinWidth = minWidth,
                StartWidthCheckFactor = startWidthCheckFactor
            };
        }
    }
}
