/*
 * Holds per-satellite sensor settings and a TLE source, and stores them to and from XML through a
 * property bag filtered to [PropGrid] members. TleCache loads TLE sets keyed by a satellite's
 * TleUrl and refreshes them after a set age. SopPath uses a satellite's off-nadir angle and field
 * of view to build a swath multipolygon from its path points, computing it once.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

public class SatelliteInformationModel : SatelliteInformation
{
    /// <summary>
    /// Has no [PropGrid] attribute, so it is left out of the property bag and XML round trip.
    /// </summary>
    public string Color { get; set; }
}

public class SatelliteInformation : IXmlExportable
{
    public enum SatelliteType
    {
        Optical,
        Radar,
        Navigation,
        Communication,
        Other,
        LEO, EarthResources, OpticalEarthObservation, Sensor
    }

    [PropGrid] public string Name { get; set; }
    [PropGrid] public string SatelliteName { get; set; }
    [PropGrid] public SatelliteType Type { get; set; } = SatelliteType.Other;

    [PropGrid] public bool IsGroup { get; set; }
    [PropGrid] public double MaxOffNadirAngle { get; set; }

    [PropGrid] public double MinOffNadirAngle { get; set; }

    [PropGrid] public double FOV { get; set; }

    [PropGrid] public double IFOV_deg { get; set; }

    [PropGrid] public string TleUrl { get; set; }

    /// <summary>
    /// Only properties carrying PropGridAttribute are added, which is why the filter array holds
    /// one such attribute.
    /// </summary>
    public static PropBag GetPropBag(SatelliteInformation satelliteInformation)
    {
        var pb = new PropBag();
        pb.addProperties(satelliteInformation, null, string.Empty, [new PropGridAttribute()], false, false);
        return pb;
    }

    /// <summary>
    /// Always returns an object. If import fails, the error is logged and whatever properties were
    /// already set are kept.
    /// </summary>
    public static SatelliteInformation ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        var surfaceModel = new SatelliteInformation();

        try
        {
            var pb = GetPropBag(surfaceModel);
            pb.ImportPropertiesFromXml(importSettings, xmlNode, errorLogger, false);
            // A relative TleUrl is turned into an absolute path using the import settings.
            surfaceModel.TleUrl = importSettings.GetAbsolutePath(surfaceModel.TleUrl, false);
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex, "Could not import SatelliteInformation from XML.");
        }

        return surfaceModel;
    }

    /// <summary>
    /// Errors are logged, not thrown, so a failed export can leave the node partly written.
    /// </summary>
    public virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        try
        {
            var pb = GetPropBag(this);
            pb.ExportPropertiesToXml(exportSettings, xmlNode.OwnerDocument, xmlNode, false);
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex, "Could not export SatelliteInformation to XML.");
        }
    }
}

/// <summary>
/// The default of 360 minutes means a cached TLE set is refreshed after six hours.
/// </summary>
public class TleCache(double cacheMinutes = 360)
{
    public readonly double cacheMinutes = cacheMinutes;

    private readonly Dictionary<string, TleCacheEntry> cachedTleData = new();
    private readonly object lockObject = new();

    /// <summary>
    /// Reloads when the URL is not cached or its entry is older than cacheMinutes; for example,
    /// with 360 an entry 400 minutes old is reloaded. If loading returns null, any older entry
    /// stays in use. For a single satellite, it returns at most the first entry whose name matches
    /// case-insensitively. For a group, it returns the whole set. It returns null when nothing was
    /// ever loaded.
    /// </summary>
    public List<TleEntry> GeTleData(SatelliteInformation satelliteInformation)
    {
        TleCacheEntry tleCacheEntry = null;

        lock (lockObject)
        {
            if (!cachedTleData.TryGetValue(satelliteInformation.TleUrl, out tleCacheEntry) ||
                (DateTime.Now - tleCacheEntry.UpdateTime).TotalMinutes > cacheMinutes)
            {
                // Loading runs inside the lock, so other callers wait until it finishes, even for
                // other URLs.
                var currentTle = TleData.Load(satelliteInformation.TleUrl);
                if (currentTle != null)
                {
                    tleCacheEntry = new TleCacheEntry(DateTime.Now, currentTle);
                    cachedTleData[satelliteInformation.TleUrl] = tleCacheEntry;
                }
            }
        }

        if (!satelliteInformation.IsGroup)
            return tleCacheEntry?.tleEntries?.Where(p =>
                    p.SatelliteName.Equals(satelliteInformation.SatelliteName, StringComparison.OrdinalIgnoreCase))
                .Take(1).ToList();

        return tleCacheEntry?.tleEntries;
    }

    public void ClearCache()
    {
        cachedTleData.Clear();
    }
}

public class SopPath(SopPoint closestPoint, List<SopPoint> pathPoints, DSinglePolygon swathPolygon)
{
    public readonly SopPoint ClosestPoint = closestPoint;
    public readonly DSinglePolygon SwathPolygon = swathPolygon;
    public readonly List<SopPoint> PathPoints = pathPoints;
    private DMultiPolygon potentialSwathPolygonWgs84;

    /// <summary>
    /// The result is stored after the first successful build and returned on later calls, whatever
    /// satProps those calls pass. If the angle is not positive or an exception occurs, the field
    /// stays null and the build is tried again next time.
    /// </summary>
    public DMultiPolygon GetPotentialSwathPolygonWgs84(SatelliteInformation satProps)
    {
        if (potentialSwathPolygonWgs84 == null)
        {
            try
            {
                // Outer swath half-angle; for example, a maximum off-nadir angle of 30 and an FOV
                // of 10 give 35.
                var angle = satProps.MaxOffNadirAngle + satProps.FOV / 2;
                if (angle > 0)
                {
                    var tmpPathRhl = new List<List<(DVector2, DVector2)>>();
                    var currentPathRhl = new List<(DVector2, DVector2)>();
                    tmpPathRhl.Add(currentPathRhl);

                    for (var index = 0; index < PathPoints.Count; index++)
                    {
                        var pathPoint = PathPoints[index];

                        pathPoint.CalculatePotentialSwathLeftRightOnEllipsoid(angle,out var swathLeft, out var swathRight);

                        // A jump of more than 180 in X between neighbouring points starts a new
                        // segment, so no polygon spans the jump, as at the ±180 meridian.
                        if (index > 0 && Math.Abs(PathPoints[index - 1].Position.X - pathPoint.Position.X) > 180)
                        {
                            currentPathRhl = new List<(DVector2, DVector2)>();
                            tmpPathRhl.Add(currentPathRhl);
                        }

                        currentPathRhl.Add((swathLeft, swathRight));
                    }

                    var swathPolygons = new List<DSinglePolygon>(tmpPathRhl.Count);

                    // Segments with only one point cannot form an area and are skipped.
                    foreach (var swathProfile in tmpPathRhl.Where(p => p.Count > 1))
                    {
                        var swath = new List<DVector2>();

                        // The ring runs forward along the right edge, back along the left edge,
                        // then repeats its first vertex. Three points give R0, R1, R2, L2, L1, L0,
                        // R0.
                        swath.AddRange(swathProfile.Select(p => p.Item2));

                        // Reverse changes the segment list in place; it is not used again after
                        // this.
                        swathProfile.Reverse();

                        swath.AddRange(swathProfile.Select(p => p.Item1));

                        swath.Add(swath[0]);

                        swathPolygons.Add(new DSinglePolygon(swath.ToImmutableArray(), SpatRefHelpers.GcsWgs84));
                    }

                    potentialSwathPolygonWgs84 =
                        new DMultiPolygon(swathPolygons.ToImmutableArray()).GetValidMultiPolygon(null);
                }
            }
            catch
            {
                // ignored
            }
        }

        return potentialSwathPolygonWgs84;
    }
}
