/*
 * Turns a propagator and simulation settings into passes over a ground observer. GenerateSopPoints
 * builds a lazy, time-ordered parallel pipeline that samples each time step, with a filter between
 * stages. GeneratePaths materializes that pipeline and cuts the samples into passes. Each pass
 * gets a closest point, which InsertClosestPoint refines by parabolic interpolation when the
 * satellite has a field of view. The pass is then trimmed by the GSD and off-nadir test and
 * wrapped into a SopPath by CreatePath, with an optional swath polygon. IsObstructed compares an
 * elevation with an azimuth-indexed horizon mask.
 */
using System.Collections.Concurrent;
using static QUARONEX.LibGo.CoordinateSystems.EcefTransformation;
using static QUARONEX.LibGo.CoordinateSystems.EllipsoidalMeasurements;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp;

public static partial class SatelliteOrbitPropagation
{
    /// <summary>
    /// Nothing runs until the query is enumerated. AsOrdered keeps results in time-step order,
    /// which the gap and heading split in GeneratePaths depends on. Filters sit between stages, so
    /// each later stage only sees times that passed the earlier ones.
    /// </summary>
    public static ParallelQuery<SopPoint> GenerateSopPoints(ProcessInfo processInfo, PropagatorEx propagator, SatelliteInformation satelliteProperties, SimulationParameters parameters, ObserverPosition targetPosition, FilterSettings filter, double[] minElevationAngles)
    {
        return parameters
            .EnumerateTimeJulianSteps()
            .AsParallel()
            .AsOrdered()
            .WithMergeOptions(ParallelMergeOptions.NotBuffered)
            .WithDegreeOfParallelism(processInfo.WorkerThreadCount)
            .WithCancellation(processInfo.Cancellation.Token)
            .ApplyFilter(filter?.GetTimeFilter())
            .Select(time =>
            {
                GreenwichMeanSiderealTime gmst = new GreenwichMeanSiderealTime(time);
                SunRelationInfo sunInfo = new SunRelationInfo(gmst, targetPosition, minElevationAngles);
                return (gmst, sunInfo);
            })
            .ApplyFilter(filter?.GetSunFilter(), t => t.sunInfo)
            .Select(t =>
            {
                // If the filter explicitly turns off the off-nadir limit, the range widens to
                // 0–180. With no filter at all, filter?.MaxOffNadir is null, so the satellite's
                // own limits apply.
                SatellitePosition posHeading = new SatellitePosition(propagator.ComputeOrbitalState(t.gmst.Time), t.gmst, targetPosition,
                    filter?.MaxOffNadir == false ? 180 : satelliteProperties.MaxOffNadirAngle,
                    filter?.MaxOffNadir == false ? 0 : satelliteProperties.MinOffNadirAngle);
                return (t.gmst, t.sunInfo, posHeading);
            })
            .ApplyFilter(filter?.GetHeadingFilter(), t => t.posHeading)
            .Select(t =>
            {
                TopoHorizonInfo posTopo = new TopoHorizonInfo(satelliteProperties, t.posHeading, targetPosition, minElevationAngles);
                return new SopPoint(t.gmst.Time, t.posHeading, posTopo, t.sunInfo);
            })
            .ApplyFilter(filter, t => (satelliteProperties, t));
    }

    /// <summary>
    /// Collects every point, then splits them into passes. A split happens wherever consecutive
    /// samples are more than 1.1 steps apart or the heading flips between ascending and descending.
    /// Each pass is closed through OnNextSubPath.
    /// </summary>
    public static List<SopPath> GeneratePaths(ProcessInfo processInfo, PropagatorEx propagator, SatelliteInformation satelliteProperties, SimulationParameters parameters, ObserverPosition targetPosition, FilterSettings filter, double swathLength, double? swathDirection, double minPathSeconds = 30, double[] minElevationAngles = null)
    {
        List<SopPoint> pointList = GenerateSopPoints(processInfo, propagator, satelliteProperties, parameters, targetPosition, filter, minElevationAngles)
            .ToList();

        if (pointList.Count == 0)
        {
            return [];
        }

        List<(List<SopPoint> posHeading, SopPoint closest)> paths = new List<(List<SopPoint> posHeading, SopPoint closest)>();
        List<SopPoint> paths_subList = new List<SopPoint>();

        // Decides whether one run of contiguous samples becomes a path. It may insert an
        // interpolated point into the list before filtering it.
        void OnNextSubPath(List<SopPoint> pointList)
        {
            SopPoint closestPoint;
            if (satelliteProperties.FOV > 0)
            {
                closestPoint = InsertClosestPoint(processInfo, propagator, satelliteProperties, pointList, targetPosition, minElevationAngles);
            }
            else
            {
                // Without a field of view, no refinement is done and the middle sample is taken as
                // the closest point.
                closestPoint = pointList[pointList.Count / 2];
            }

            // The whole run is dropped if its closest point fails the GSD and off-nadir test.
            // Otherwise only the failing samples are removed.
            if (filter.MatchesGsdAndMaxOna((satelliteProperties, closestPoint)))
            {
                pointList = pointList
                    .Where(p => filter.MatchesGsdAndMaxOna((satelliteProperties, p)))
                    .ToList();

                if (pointList.Count > 0)
                {
                    // The duration check is skipped when minPathSeconds does not exceed one step.
                    // For example, with 10 s steps and the default 30 s, a run must span at least
                    // 30 s, which means at least four samples.
                    if (minPathSeconds <= parameters.stepInSec || (pointList[^1].Time - pointList[0].Time).TotalSeconds >= minPathSeconds)
                    {
                        paths.Add((pointList, closestPoint));
                    }
                }
            }
        }

        for (int i = 1; i < pointList.Count; i++)
        {
            SopPoint pNew = pointList[i];
            SopPoint pOld = pointList[i - 1];
            // Each point is added as the older member of a pair, so the final point has to be
            // appended after the loop.
            paths_subList.Add(pOld);

            // Example: with a 10 s step, a 12 s gap exceeds 11 s and starts a new pass. The 10%
            // margin absorbs small timing differences between regular samples.
            bool newPathDetected = pNew.TimeJulian.GetJulianDateInSecond() - pOld.TimeJulian.GetJulianDateInSecond() > parameters.stepInSec * 1.1;
            bool newDescendingStateDetected = IsDescendingPath(pNew.Heading) != IsDescendingPath(pOld.Heading);
            if (newPathDetected || newDescendingStateDetected)
            {
                OnNextSubPath(paths_subList);
                paths_subList = new List<SopPoint>();
            }
        }

        paths_subList.Add(pointList[^1]);
        OnNextSubPath(paths_subList);
        
        return paths
            .Select(p => CreatePath(processInfo, satelliteProperties, p.posHeading, p.closest, targetPosition, swathLength, swathDirection))
            .ToList();
    }

    /// <summary>
    /// Headings strictly between 90 and 270 degrees count as descending. Exactly 90 or 270 count as
    /// ascending.
    /// </summary>
    public static bool IsDescendingPath(double heading)
    {
        return heading > 90 && heading < 270;
    }

    /// <summary>
    /// Scans for the smallest criterion and keeps the first index on ties. For an empty list it
    /// returns 0, with lowestValue left at double.MaxValue.
    /// </summary>
    private static int getClosestPointIndex(List<SopPoint> points, ObserverPosition targetPosition, out double lowestValue)
    {
        int closestPointIndex = 0;
        lowestValue = double.MaxValue;
        for (int k = 0; k < points.Count; k++)
        {
            double closestPointCriterium = getClosestPointCriterium(points[k], targetPosition);
            if (closestPointCriterium < lowestValue)
            {
                lowestValue = closestPointCriterium;
                closestPointIndex = k;
            }
        }

        return closestPointIndex;
    }

    public static SopPoint InsertClosestPoint(ProcessInfo processInfo, PropagatorEx propagator, SatelliteInformation satelliteProperties, List<SopPoint> points, ObserverPosition targetPosition, double[] minElevationAngles)
    {
        int closestPointIndex;
        double lowestValue;
        closestPointIndex = getClosestPointIndex(points, targetPosition, out lowestValue);

        // Interpolation needs a neighbor on each side, so a minimum at either end of the run is
        // returned unchanged.
        if (closestPointIndex > 0 && closestPointIndex < points.Count - 1)
        {
            try
            {
                double timeStep = points[closestPointIndex + 1].TimeJulian.GetJulianDateInSecond() - points[closestPointIndex].TimeJulian.GetJulianDateInSecond();
                double closestPointCriteriumRight = getClosestPointCriterium(points[closestPointIndex + 1], targetPosition);
                double closestPointCriteriumLeft = getClosestPointCriterium(points[closestPointIndex - 1], targetPosition);

                // Fits a parabola through the criteria at offsets -1, 0 and +1 and takes its
                // vertex, measured in steps. Example: left 5, centre 1 and right 3 give
                // (3-5)/(2*(2-5-3)) = 1/6. The new time is therefore a sixth of a step after the
                // sampled minimum.
                double offsetRatio = (closestPointCriteriumRight - closestPointCriteriumLeft) / (2 * (2 * lowestValue - closestPointCriteriumLeft - closestPointCriteriumRight));

                if (offsetRatio != 0)
                {
                    double newTime = points[closestPointIndex].TimeJulian.GetJulianDateInSecond() + timeStep * offsetRatio;
                    // The refined point is recomputed through the same pipeline with no filter, so
                    // it carries the same derived data as the sampled points.
                    SopPoint closestPoint = GenerateSopPoints(processInfo, propagator, satelliteProperties, new SimulationParameters(TimeJulian.FromJulianSecond(newTime), 1, 1), targetPosition, null, minElevationAngles).First();
                    // Inserting after the minimum for positive offsets, and at its index for
                    // negative ones, keeps the list in time order.
                    points.Insert(offsetRatio > 0 ? closestPointIndex + 1 : closestPointIndex, closestPoint);

                    return closestPoint;
                }
            }
            catch (Exception e)
            {
                // On failure, the sampled minimum is returned instead.
                processInfo.LogDebug(e, $"Could not add closest point for {satelliteProperties.Name} on path starting {points[0].Time}.");
            }
        }

        return points[closestPointIndex];
    }

    /// <summary>
    /// Builds the path from its points and closest point. A swath polygon is only attempted for
    /// satellites with a field of view.
    /// </summary>
    public static SopPath CreatePath(ProcessInfo processInfo, SatelliteInformation satelliteProperties, List<SopPoint> points, SopPoint closestPoint, ObserverPosition targetPosition, double swathLength, double? swathDirection)
    {
        DSinglePolygon swathPolygon = null;
        try
        {
            if (satelliteProperties.FOV > 0)
            {
                swathPolygon = GenerateSwathPolygon(closestPoint, satelliteProperties, targetPosition, swathLength, swathDirection);
            }
        }
        catch(OperationCanceledException) { throw; }
        catch(Exception e)
        {
            // Cancellation is rethrown above. Any other failure is logged and leaves the path
            // without a polygon.
            processInfo.LogDebug(e, $"Could not generate swath polygon for {satelliteProperties.Name} on path starting {points[0].Time}.");
            swathPolygon = null;
        }

        return new SopPath(closestPoint, points, swathPolygon);
    }

    public static bool? IsObstructed(double azimuth, double elevation, double[] minElevationAngles)
    {
        // Without a horizon mask there is nothing to compare against, so the result is null rather
        // than true or false.
        if (minElevationAngles == null)
        {
            return null;
        }

        // Maps the azimuth to the nearest of the evenly spaced mask entries. With 36 entries,
        // azimuth 100 gives index 10. Azimuth 355 gives 35.5, which Math.Round rounds to the even
        // value 36, and that wraps to entry 0 below.
        int minElevationAnglesIndex = (int)Math.Round(azimuth / 360.0 * minElevationAngles.Length);
        if (minElevationAnglesIndex == minElevationAngles.Length)
        {
            minElevationAnglesIndex = 0;
        }

        return elevation < minElevationAngles[minElevationAnglesIndex];
    }
}
