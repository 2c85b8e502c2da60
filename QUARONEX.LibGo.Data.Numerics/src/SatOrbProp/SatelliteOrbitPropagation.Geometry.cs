using System.Collections.Immutable;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp;

public static partial class SatelliteOrbitPropagation
{
    /// <summary>
    /// Footprint of the field of view at the closest point, pointed at the target with the
    /// point's roll, drawn out swathLength metres along swathDirection (degrees from north; the
    /// flight heading when null), half before and half after the cross-track line through the
    /// sub-satellite point. At the closest point the target lies on that line. Longitude and
    /// latitude in WGS84.
    /// </summary>
    public static DSinglePolygon GenerateSwathPolygon(SopPoint closestPoint, SatelliteInformation satelliteProperties, ObserverPosition targetPosition, double swathLength, double? swathDirection)
    {
        closestPoint.CalculateFovSwathLeftRightAtRoll(satelliteProperties.FOV, closestPoint.Roll, out DVector2 left, out DVector2 right, out _);

        double direction = swathDirection ?? closestPoint.Heading;
        double half = swathLength / 2;
        DVector2 start = Destination(left, direction + 180, half);
        return new DSinglePolygon(ImmutableArray.Create(
            start,
            Destination(left, direction, half),
            Destination(right, direction, half),
            Destination(right, direction + 180, half),
            start), SpatRefHelpers.GcsWgs84);
    }

    /// <summary>
    /// Distance in metres from the satellite to the target, the value the closest point of a pass
    /// minimises.
    /// </summary>
    private static double getClosestPointCriterium(SopPoint point, ObserverPosition targetPosition)
    {
        return (point.SatPos.PositionECEF - targetPosition.RectangularPosition).Length();
    }

    /// <summary>
    /// Point at the given distance (metres) and azimuth (degrees) from a longitude/latitude point
    /// on the sphere of the equator radius.
    /// </summary>
    private static DVector2 Destination(DVector2 from, double azimuth, double distance)
    {
        double lat = from.Y * SatelliteGlobals.ToRadians;
        double az = azimuth * SatelliteGlobals.ToRadians;
        double delta = distance / SatelliteGlobals.GeocentricEquatorRadius;
        double lat2 = Math.Asin(Math.Sin(lat) * Math.Cos(delta) + Math.Cos(lat) * Math.Sin(delta) * Math.Cos(az));
        double dLon = Math.Atan2(Math.Sin(az) * Math.Sin(delta) * Math.Cos(lat), Math.Cos(delta) - Math.Sin(lat) * Math.Sin(lat2));
        return new DVector2(from.X + dLon * SatelliteGlobals.ToDegrees, lat2 * SatelliteGlobals.ToDegrees);
    }
}
