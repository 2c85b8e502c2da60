/*
 * Bundles one propagated satellite sample (time, satellite position, topocentric target info and
 * sun relation) and passes their values through as properties. It then derives footprint geometry
 * from the stored position, geocentric radius and heading. CalculateCentralAngle turns an
 * off-nadir angle in degrees into an Earth-central angle in radians, and every swath, width, area
 * and polygon method builds on it or on the horizon angle. Swath edges come from offset vectors
 * laid across the ground track and converted back to longitude/latitude in degrees, either on a
 * sphere or with ellipsoid corrections. Coverage polygons trace the edge of a spherical cap around
 * the sub-satellite point, one latitude at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

/// <summary>
/// Position is read as X = longitude and Y = latitude in degrees. The four constructor inputs are
/// stored as they are, and every derived value is recomputed on each call.
/// </summary>
public class SopPoint(
    TimeJulian time,
    SatellitePosition satPos,
    TopoHorizonInfo topoHorizonInfo,
    SunRelationInfo sunRelationInfo)
{
    public readonly SatellitePosition SatPos = satPos;
    public readonly TopoHorizonInfo TopoHorizonInfo = topoHorizonInfo;
    public readonly SunRelationInfo SunRelationInfo = sunRelationInfo;
    public readonly TimeJulian TimeJulian = time;

    //satellite info
    public DVector2 Position => SatPos.Position;
    public double Height_above_Ell => SatPos.Height_above_Ell;
    public double RadiusGeocentric => SatPos.RadiusGeocentric;
    public double Heading => SatPos.Heading;

    //Topo horizon info
    public double Ona => TopoHorizonInfo.Ona;
    public double Gsd => TopoHorizonInfo.Gsd;
    public double Roll => SatPos.Roll;
    public double Pitch => SatPos.Pitch;
    public double TargetAzimuth => TopoHorizonInfo.TargetAzimuth;
    public double TargetElevation => TopoHorizonInfo.TargetElevation;
    public bool? Obstructed => TopoHorizonInfo.Obstructed;
    public double TargetRange => TopoHorizonInfo.TargetRange;

    //Illumination Conditions
    public double SunAzimuth => SunRelationInfo.SunAzimuth;
    public double SunElevation => SunRelationInfo.SunElevation;
    public bool? InShadow => SunRelationInfo.InShadow;
    public DateTime Time => TimeJulian.Time;

    /// <summary>
    /// Returns radians. Asin of sin(angle)·r/Re gives the angle at the ground point between the
    /// line of sight and the local vertical, and subtracting the off-nadir angle leaves the angle
    /// at Earth's centre. Beyond the horizon the Asin argument exceeds 1 and the result is NaN.
    /// Example: r/Re = 1.1 and 30° give asin(0.55) = 33.37°, so the result is 3.37° (0.0588 rad).
    /// </summary>
    public double CalculateCentralAngle(double boresightAngle)
    {
        var centralAngle
            = Math.Asin(Math.Sin(boresightAngle * SatelliteGlobals.ToRadians) * RadiusGeocentric /
                        SatelliteGlobals.GeocentricEquatorRadius) - boresightAngle * SatelliteGlobals.ToRadians;
        return centralAngle;
    }

    public double GetSwathWidthKM(SatelliteInformation satelliteProperties)
    {
        // Each side of the track spans one central angle at MaxOffNadirAngle, so the angle is
        // multiplied by 12756.27, which is 2 × 6378.135, the kilometre radius used in the area
        // formulas. The 0.0588 rad example gives about 750 km.
        var swathWidth = 12756.27 * CalculateCentralAngle(satelliteProperties.MaxOffNadirAngle);
        return swathWidth;
    }

    public double GetHorizonConstraint()
    {
        // The cosine of this angle equals Re/r, which makes it the central angle from nadir to the
        // geometric horizon, in radians. It is NaN when RadiusGeocentric is below
        // GeocentricEquatorRadius.
        var angle = Math.Acos(SatelliteGlobals.GeocentricEquatorRadius / RadiusGeocentric);
        return angle;
    }

    /// <summary>
    /// Uses the spherical-cap area 2πR²(1 − cos θ) with R = 6378.135 km, and picks θ from the Type
    /// string, compared case-sensitively. Any other type keeps the initial 0.
    /// </summary>
    public double GetCoverageSurfaceAreaInKMeterQuadrat(
        SatelliteInformation satelliteProperties)
    {
        var covArea = 0d;

        if (satelliteProperties.Type.Equals("Optical"))
        {
            // The optical footprint reaches to the far edge of the field of view at maximum tilt,
            // so half the FOV is added to the off-nadir limit before conversion.
            var theta2 = CalculateCentralAngle(satelliteProperties.MaxOffNadirAngle +
                                               satelliteProperties.FOV / 2);
            covArea = 2 * Math.PI * Math.Pow(6378135.0 / 1000.0, 2) * (1 - Math.Cos(theta2));
        }

        if (satelliteProperties.Type.Equals("Navigation") ||
            satelliteProperties.Type.Equals("Communication"))
        {
            var horizonAngle = GetHorizonConstraint();
            // Here 1 − cos θ is exactly 1 − Re/r. For r/Re = 1.1 that is 1/11, which gives about
            // 23.2 million km².
            covArea = 2 * Math.PI * Math.Pow(6378135.0 / 1000.0, 2) * (1 - Math.Cos(horizonAngle));
        }

        return covArea;
    }

    /// <summary>
    /// Gives the two ground points at the given off-nadir angle on either side of the track, on a
    /// sphere. Offsets j and k have equal length and opposite direction in an east/north plane, and
    /// inverse azimuthal-equidistant formulas around the sub-satellite point turn them into (lon,
    /// lat) in degrees.
    /// </summary>
    public void CalculatePotentialSwathLeftRight(
        double angle,
        out DVector2 pointLeft,
        out DVector2 pointRight)
    {
        var lon0Rad = Position.X * SatelliteGlobals.ToRadians;
        var lat1Rad = Position.Y * SatelliteGlobals.ToRadians;
        var dCentralAngleRad = CalculateCentralAngle(angle);
        var centerCentralAngleDistMeter = SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRad;

        // Rotating by heading − 180° makes j point to the right of travel. Heading 0 gives psi =
        // −180°, so j = (+d, 0), due east, and k points due west. Heading 90° gives j due south.
        var psi = Heading - 180;
        psi = SatelliteGlobals.ToRadians * psi;
        var cosPsi = Math.Cos(psi);
        var sinPsi = Math.Sin(psi);
        var jMeterX = -cosPsi * centerCentralAngleDistMeter;
        var jMeterY = sinPsi * centerCentralAngleDistMeter;

        var kMeterX = cosPsi * centerCentralAngleDistMeter;
        var kMeterY = -sinPsi * centerCentralAngleDistMeter;

        // cda is the offset length and is used as a divisor below, so a zero angle yields 0/0 and
        // NaN coordinates.
        var cda = Math.Sqrt(jMeterX * jMeterX + jMeterY * jMeterY);
        var cda_Rad = cda / (SatelliteGlobals.GeocentricEquatorRadius );
        var cosCda = Math.Cos(cda_Rad);
        var sinCda = Math.Sin(cda_Rad);
        var cosLat1Rad = Math.Cos(lat1Rad);
        var sinLat1Rad = Math.Sin(lat1Rad);

        var tmpj = cosCda * sinLat1Rad;
        // jMeterY / cda is the cosine of the offset's azimuth from north, so this is the spherical
        // destination latitude after cda_Rad of arc.
        var latJ = Math.Asin(tmpj + jMeterY * sinCda * cosLat1Rad / cda);
        latJ =SatelliteGlobals.ToDegrees * latJ;

        var latK = Math.Asin(tmpj + kMeterY * sinCda * cosLat1Rad / cda);
        latK =SatelliteGlobals.ToDegrees * latK;

        var xpart = cda * cosLat1Rad * cosCda;
        var ypart1 = kMeterX * sinCda;
        var ypart2 = kMeterY * sinLat1Rad * sinCda;
        var ypart = xpart -ypart2;

        // Atan ignores the sign of the denominator, so the longitude offset stays within ±90°.
        var dlon = Math.Atan(ypart1 / ypart );
        var lonK =SatelliteGlobals.ToDegrees * lon0Rad +SatelliteGlobals.ToDegrees * dlon;

        ypart1 = jMeterX * sinCda;
        ypart2 = jMeterY * sinLat1Rad * sinCda;
        var ypart22 = xpart - ypart2;

        var dlon2 = Math.Atan(ypart1 / ypart22);
        var lonJ =SatelliteGlobals.ToDegrees * lon0Rad +SatelliteGlobals.ToDegrees * dlon2;

        // K, the left side of travel, goes to pointLeft, and J goes to pointRight.
        pointLeft = new DVector2(lonK, latK);
        pointRight = new DVector2(lonJ, latJ);
    }

    /// <summary>
    /// Uses the same left/right offsets as the spherical version, but converts them to geodetic
    /// coordinates on an ellipsoid flattened by SatelliteGlobals.Flattening. The offset length
    /// still comes from the spherical CalculateCentralAngle.
    /// </summary>
    public void CalculatePotentialSwathLeftRightOnEllipsoid(
        double angle,
        out DVector2 pointLeft,
        out DVector2 pointRight)
    {
        var lon0Rad = Position.X * SatelliteGlobals.ToRadians;
        var lat1Rad = Position.Y * SatelliteGlobals.ToRadians;
        var dCentralAngleRad = CalculateCentralAngle(angle);
        var centerCentralAngleDistMeter = SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRad;

        var psi = Heading - 180;

        psi =SatelliteGlobals.ToRadians * psi;

        var cosPsi = Math.Cos(psi);
        var sinPsi = Math.Sin(psi);
        var jMeterX = -cosPsi * centerCentralAngleDistMeter;
        var jMeterY = sinPsi * centerCentralAngleDistMeter;

        var kMeterX = cosPsi * centerCentralAngleDistMeter;
        var kMeterY = -sinPsi * centerCentralAngleDistMeter;

        var cda = Math.Sqrt(jMeterX * jMeterX + jMeterY * jMeterY);

        var cosLat1Rad = Math.Cos(lat1Rad);
        var sinLat1Rad = Math.Sin(lat1Rad);

        var a = SatelliteGlobals.GeocentricEquatorRadius;
        var b = a - SatelliteGlobals.Flattening * a;
        var e = Math.Sqrt(a * a - b * b) / a;
        var ee = e * e;
        var oneMinusEE = 1.0 - ee;

        // With x east and y north, Atan2(x, y) is the azimuth clockwise from north. For heading 0,
        // J gets π/2.
        var alpha = Math.Atan2(jMeterX, jMeterY);
        var cosAlpha = Math.Cos(alpha);
        var sinAlpha = Math.Sin(alpha);

        // R is the prime-vertical radius of curvature at the start latitude. B and C are the
        // coefficients of the cubic and quartic correction terms below.
        var R = a / (Math.Sqrt(1 - ee * sinLat1Rad * sinLat1Rad));
        var B = -ee * cosLat1Rad * cosLat1Rad * cosAlpha * cosAlpha / oneMinusEE;
        var C = 3 * ee * (1 - B) * sinLat1Rad * cosLat1Rad * cosAlpha / oneMinusEE;

        var X = cda / R;
        // sigma is the angular distance X = cda / R after the series corrections. At the equator
        // with an east-west azimuth, B = C = 0, so sigma = X.
        var sigma = X - (B * (1 + B) * Math.Pow(X, 3)) / 6 - (C * (1 + 3 * B) * Math.Pow(X, 4)) / 24;

        // cosX only feeds the latitude conversion below. latJ first holds a spherical latitude.
        var cosX = 1 - (B * sigma * sigma / 2) - (C * Math.Pow(sigma, 3)) / 6;
        var latJ = Math.Asin(sinLat1Rad * Math.Cos(sigma) + cosLat1Rad * Math.Sin(sigma) * cosAlpha);

        // Computes the longitude offset with Asin, so it stays within ±90°. It needs the spherical
        // latJ, so it must run before latJ is converted.
        var tempJ = Math.Asin(sinAlpha * Math.Sin(sigma) / Math.Cos(latJ));
        double lonJ =SatelliteGlobals.ToDegrees * lon0Rad +SatelliteGlobals.ToDegrees * tempJ;

        // Converts the spherical latitude to geodetic latitude using the 1 − e² factor.
        latJ = Math.Atan((1 - ee * cosX * sinLat1Rad / Math.Sin(latJ)) * Math.Tan(latJ) / oneMinusEE);
        latJ =SatelliteGlobals.ToDegrees * latJ;


        // The K azimuth is opposite to J's, so R and B come out the same and only C and sin/cos
        // alpha change sign.
        alpha = Math.Atan2(kMeterX, kMeterY);
        cosAlpha = Math.Cos(alpha);
        sinAlpha = Math.Sin(alpha);

        R = a / (Math.Sqrt(1 - ee * sinLat1Rad * sinLat1Rad));
        B = -ee * cosLat1Rad * cosLat1Rad * cosAlpha * cosAlpha / oneMinusEE;
        C = 3 * ee * (1 - B) * sinLat1Rad * cosLat1Rad * cosAlpha / oneMinusEE;

        X = cda / R;
        sigma = X - (B * (1 + B) * Math.Pow(X, 3)) / 6 - (C * (1 + 3 * B) * Math.Pow(X, 4)) / 24;
        cosX = 1 - (B * sigma * sigma / 2) - (C * Math.Pow(sigma, 3)) / 6;
        var latK = Math.Asin(sinLat1Rad * Math.Cos(sigma) + cosLat1Rad * Math.Sin(sigma) * cosAlpha);
        var dblTemp = Math.Asin(sinAlpha * Math.Sin(sigma) / Math.Cos(latK));
        double lonK =SatelliteGlobals.ToDegrees * lon0Rad +SatelliteGlobals.ToDegrees * dblTemp;

        latK = Math.Atan((1 - ee * cosX * sinLat1Rad / Math.Sin(latK)) * Math.Tan(latK) / oneMinusEE);
        latK =SatelliteGlobals.ToDegrees * latK;

        pointLeft = new DVector2(lonK, latK);
        pointRight = new DVector2(lonJ, latJ);
    }

    /// <summary>
    /// Finds the ground edges and width of a field of view whose centre is tilted boresightAngle
    /// degrees. After negation, the edge angles boresight ± FOV/2 are sorted by sign. Both
    /// non-negative go through CalculateRightSide, both negative go through CalculateLeftSide with
    /// absolute values, and a mixed pair uses one of each. Width is in the units of
    /// GeocentricEquatorRadius.
    /// </summary>
    public void CalculateFovSwathLeftRightAtRoll(
        double FOV,
        double boresightAngle,
        out DVector2 pointLeft,
        out DVector2 pointRight,
        out double width)
    {
        var lon0Rad = Position.X * SatelliteGlobals.ToRadians;
        var lat1Rad = Position.Y * SatelliteGlobals.ToRadians;
        var dCentralAngleRadLeft = 0.0;
        var dCentralAngleDistanceLeft = 0.0;
        var dCentralAngleRadRight = 0.0;
        var dCentralAngleDistanceRight = 0.0;
        width = 0.0;

        boresightAngle *= -1;

        // Example: boresightAngle 10 and FOV 4 become −10, so lAngleLeft = −8 and lAngleRight =
        // −12. Both are negative, so width = d(12) − d(8).
        var lAngleLeft = boresightAngle + (FOV / 2);
        var lAngleRight = boresightAngle - (FOV / 2);

        if (lAngleLeft >= 0 && lAngleRight >= 0)
        {
            dCentralAngleRadLeft = CalculateCentralAngle(lAngleLeft);
            dCentralAngleDistanceLeft =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadLeft;
            dCentralAngleRadRight = CalculateCentralAngle(lAngleRight);
            dCentralAngleDistanceRight =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadRight;
            // Both edges lie on one side of nadir, so the width is the difference of their
            // distances from nadir. With FOV ≥ 0, the larger signed angle always ends up in
            // pointRight.
            width = dCentralAngleDistanceLeft - dCentralAngleDistanceRight;

            CalculateRightSide(lAngleLeft, lat1Rad, lon0Rad, out pointRight);
            CalculateRightSide(lAngleRight, lat1Rad, lon0Rad, out pointLeft);
        }

        else if (lAngleLeft < 0 && lAngleRight < 0)
        {
            dCentralAngleRadLeft = CalculateCentralAngle(Math.Abs(lAngleLeft));
            dCentralAngleDistanceLeft =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadLeft;
            dCentralAngleRadRight = CalculateCentralAngle(Math.Abs(lAngleRight));
            dCentralAngleDistanceRight =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadRight;
            width = dCentralAngleDistanceRight - dCentralAngleDistanceLeft;

            CalculateLeftSide(Math.Abs(lAngleLeft), lat1Rad, lon0Rad, out pointRight);
            CalculateLeftSide(Math.Abs(lAngleRight), lat1Rad, lon0Rad, out pointLeft);
        }

        else // 2 verschiedene Seiten
        {
            // With FOV ≥ 0 this branch means lAngleLeft ≥ 0 > lAngleRight, so the view spans nadir
            // and the distances add. Boresight 0 and FOV 4 give width = 2·d(2).
            dCentralAngleRadLeft = CalculateCentralAngle(Math.Abs(lAngleLeft));
            dCentralAngleDistanceLeft =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadLeft;
            dCentralAngleRadRight = CalculateCentralAngle(Math.Abs(lAngleRight));
            dCentralAngleDistanceRight =SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadRight;
            width = dCentralAngleDistanceRight + dCentralAngleDistanceLeft;
            

            CalculateRightSide(lAngleLeft, lat1Rad, lon0Rad, out pointRight);
            CalculateLeftSide(Math.Abs(lAngleRight), lat1Rad, lon0Rad, out pointLeft);
        }
    }

    /// <summary>
    /// Computes the spherical destination on the K side of CalculatePotentialSwathLeftRight (left
    /// of travel) for one angle. phi1 and lambda0 are the sub-satellite latitude and longitude in
    /// radians, and the result is (lon, lat) in degrees. offNadir must be non-zero because cda is a
    /// divisor.
    /// </summary>
    public void CalculateLeftSide(
        double offNadir,
        double phi1,
        double lambda0,
        out DVector2 pointLeft)
    {
        var dCentralAngleRadRight = CalculateCentralAngle(offNadir);
        var dCentralAngleDistanceRight = SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadRight;

        var psi = Heading - 180;
        psi = SatelliteGlobals.ToRadians * psi;
        var cosPsi = Math.Cos(psi);
        var sinPsi = Math.Sin(psi);

        var kx = cosPsi * dCentralAngleDistanceRight;
        var ky = -sinPsi * dCentralAngleDistanceRight;
        var cda = dCentralAngleDistanceRight;

        var cda_Rad = cda / (SatelliteGlobals.GeocentricEquatorRadius);
        var cosCda = Math.Cos(cda_Rad);
        var sinCda = Math.Sin(cda_Rad);
        var cosLat1Rad = Math.Cos(phi1);
        var sinLat1Rad = Math.Sin(phi1);

        var tmp = cosCda * sinLat1Rad;
        var term1 = tmp;
        var term21 = ky * sinCda * cosLat1Rad / cda;

        var latK = Math.Asin(term1 + term21);
        latK = SatelliteGlobals.ToDegrees * latK;

        var xpart = cda * cosLat1Rad * cosCda;
        var ypart1 = kx * sinCda;
        var ypart2 = ky * sinLat1Rad * sinCda;
        var ypart = xpart - ypart2;

        var dlon = Math.Atan(ypart1 / ypart );

        var dblPI_Deg =SatelliteGlobals.ToDegrees * lambda0;
        var dblPI_Deg_dlon =SatelliteGlobals.ToDegrees * dlon;
        var lonK = dblPI_Deg + dblPI_Deg_dlon;

        pointLeft = new DVector2(lonK, latK);
    }

    /// <summary>
    /// J-side counterpart of CalculateLeftSide, with the same inputs and units. The offset points
    /// right of travel, due east for heading 0.
    /// </summary>
    public void CalculateRightSide(
        double offNadir,
        double phi1,
        double lambda0,
        out DVector2 pointRight)
    {
        var dCentralAngleRadLeft = CalculateCentralAngle(offNadir);
        var dblCentralAngleDistanceLeft = SatelliteGlobals.GeocentricEquatorRadius * dCentralAngleRadLeft;

        var psi = Heading - 180;
        psi = SatelliteGlobals.ToRadians * psi;
        var cda = dblCentralAngleDistanceLeft;
        var cosPsi = Math.Cos(psi);
        var sinPsi = Math.Sin(psi);
        var jx = -cosPsi * cda;
        var jy = sinPsi * cda;

        var cda_rad = cda / (SatelliteGlobals.GeocentricEquatorRadius);
        var sinLat1Rad = Math.Sin(phi1);
        var cosLat1Rad = Math.Cos(phi1);

        var cosCda = Math.Cos(cda_rad);
        var sinCda = Math.Sin(cda_rad);
        var term1 = cosCda * sinLat1Rad;
        var term2 = jy * sinCda * cosLat1Rad / cda;

        var latJ = Math.Asin(term1 + term2);
        latJ = SatelliteGlobals.ToDegrees * latJ;

        var xpart = cda * cosLat1Rad * cosCda;
        var ypart1 = jx * sinCda;
        var ypart2 = jy * sinLat1Rad * sinCda;
        var ypart = xpart - ypart2;

        var dlon = Math.Atan(ypart1 / ypart);

        var lonJ = SatelliteGlobals.ToDegrees * lambda0 + SatelliteGlobals.ToDegrees * dlon;

        pointRight = new DVector2(lonJ, latJ);
    }

    /// <summary>
    /// Returns a closed WGS84 ring around the cap of central angle CalculateCentralAngle(angle). At
    /// latitude φ the cap edge satisfies sinφs·sinφ + cosφs·cosφ·cosΔλ = cos θ, so Δλ = acos((cos θ
    /// − p) / upper_lon). A NaN means φ lies outside the cap. The walk goes north from the
    /// satellite latitude, then south, and each direction stops at its first NaN.
    /// </summary>
    public DSinglePolygon CalculateCoverageAreaPolygon(double angle)
    {
        var sat_lon = Position.X * SatelliteGlobals.ToRadians;
        var sat_lat = Position.Y * SatelliteGlobals.ToRadians;
        var sinSatLat = Math.Sin(sat_lat);
        var cosSatLat = Math.Cos(sat_lat);

        // horizon holds cos θ of the cap radius, not an angle.
        var horizon = Math.Cos(CalculateCentralAngle(angle));
        var p = 0.0;
        var lat = 0.0;
        var sat_lat_cos = 0.0;
        var upper_lon = 0.0;
        var list_lat = new List<double>();
        var list_upper_lon = new List<double>();
        var list_lower_lon = new List<double>();

        var lowerLatLimit = Position.Y;
        var upperLatLimit = 90.0;

        lat = Position.Y;
        // sat_lat is reused as the sine of the sampled latitude. The satellite's own sine and
        // cosine are already saved in sinSatLat and cosSatLat.
        sat_lat = Math.Sin(lat * SatelliteGlobals.ToRadians);
        p = sinSatLat * sat_lat;

        sat_lat_cos = Math.Cos(lat * SatelliteGlobals.ToRadians);
        upper_lon = cosSatLat * sat_lat_cos;

        // Example: a satellite on the equator with θ = 10° gives p = 0, upper_lon = 1 and Δλ =
        // 10°. At latitude 10°, Δλ is 0, and at 10.2° the argument exceeds 1, which ends the
        // northward walk.
        var acos_val = Math.Acos((horizon - p) / upper_lon);

        double upper_longitude;
        double lateral_longitude;

        if (!double.IsNaN(acos_val))
        {
            acos_val =SatelliteGlobals.ToDegrees * acos_val;

            if (acos_val > 180)
                acos_val -= 360;

            upper_longitude =SatelliteGlobals.ToDegrees * sat_lon - acos_val;
            lateral_longitude =SatelliteGlobals.ToDegrees * sat_lon + acos_val;

            list_lat.Add(lat);
            list_upper_lon.Add(upper_longitude);
            list_lower_lon.Add(lateral_longitude);
        }


        // The step starts at 0.2° and halves whenever Δλ changes by more than 0.2° between
        // samples, down to 0.01°. This samples densely where the edge bends toward the cap's tip,
        // and the step never grows back.
        var step = 0.2;
        var angleLat = upperLatLimit;
        var currentLat = lowerLatLimit + step;

        while (currentLat < angleLat)
        {
            sat_lat = Math.Sin(currentLat * SatelliteGlobals.ToRadians);
            p = sinSatLat * sat_lat;

            sat_lat_cos = Math.Cos(currentLat * SatelliteGlobals.ToRadians);
            upper_lon = cosSatLat * sat_lat_cos;

            var accractuppper = Math.Acos((horizon - p) / upper_lon);

            if (!double.IsNaN(accractuppper))
            {
                accractuppper *= SatelliteGlobals.ToDegrees;

                if (accractuppper > 180)
                    accractuppper -= 360;

                var  ac = SatelliteGlobals.ToDegrees * sat_lon - accractuppper;
                var  va = SatelliteGlobals.ToDegrees * sat_lon + accractuppper;

                list_lat.Add(currentLat);
                list_upper_lon.Add(ac);
                list_lower_lon.Add(va);

                if (Math.Abs(acos_val - accractuppper) > 0.2)
                {
                    step /= 2.0;
                    if (step < 0.01) step = 0.01;
                }

                acos_val = accractuppper;
            }

            // The walk ends at the first latitude outside the cap, or once currentLat reaches 90.
            if (double.IsNaN(accractuppper)) break;
            currentLat += step;
        }

        // Reversing puts the northern samples in north-to-south order ending at the satellite
        // latitude, so the southward samples can be appended after them.
        list_lat.Reverse();
        list_upper_lon.Reverse();
        list_lower_lon.Reverse();

        sat_lat = Math.Sin(lat * SatelliteGlobals.ToRadians);
        p = sinSatLat * sat_lat;

        sat_lat_cos = Math.Cos(lat * SatelliteGlobals.ToRadians);
        upper_lon = cosSatLat * sat_lat_cos;

        acos_val = Math.Acos((horizon - p) / upper_lon);

        // Restarts with a 0.2° step just below the satellite latitude, so that latitude is not
        // sampled twice.
        step = 0.2;
        var currentLat2 = lat - step;
        while (currentLat2 > -90)
        {
            sat_lat = Math.Sin(currentLat2 * SatelliteGlobals.ToRadians);
            p = sinSatLat * sat_lat;

            sat_lat_cos = Math.Cos(currentLat2 * SatelliteGlobals.ToRadians);
            upper_lon = cosSatLat * sat_lat_cos;

            var squantaccra = Math.Acos((horizon - p) / upper_lon);

            if (!double.IsNaN(squantaccra))
            {
                squantaccra *= SatelliteGlobals.ToDegrees;

                if (squantaccra > 180)
                    squantaccra -= 360;

                var  uppper_longitude = SatelliteGlobals.ToDegrees * sat_lon - squantaccra;
                var  lateral_longitudesquant = SatelliteGlobals.ToDegrees * sat_lon + squantaccra;
                list_lat.Add(currentLat2);
                list_upper_lon.Add(uppper_longitude);
                list_lower_lon.Add(lateral_longitudesquant);

                if (Math.Abs(acos_val - squantaccra) > 0.2)
                {
                    step /= 2.0;
                    if (step < 0.01) step = 0.01;
                }

                acos_val = squantaccra;
            }

            if (double.IsNaN(squantaccra)) break;
            currentLat2 -= step;
        }

        var dpList = new List<DVector2>(list_lat.Count * 2 + 1);

        // Goes down the sat_lon + Δλ side from north to south, back up the sat_lon − Δλ side, and
        // repeats the first vertex to close the ring. If no latitude fell inside the cap, the
        // lists are empty and dpList[0] throws.
        for (var i = 0; i < list_lower_lon.Count; i++)
        {
            dpList.Add(new DVector2(list_lower_lon[i], list_lat[i]));
        }

        for (var i = list_upper_lon.Count - 1; i >= 0; i--)
        {
            dpList.Add(new DVector2(list_upper_lon[i], list_lat[i]));
        }

        dpList.Add(dpList[0]);
        
        return new DSinglePolygon(dpList.ToImmutableArray(), SpatRefHelpers.GcsWgs84);
    }

    /// <summary>
    /// Builds the same kind of ring with the horizon angle as cap radius. It samples a fixed 0.5°
    /// grid from −90° to 89.5° with no adaptive step or early exit, keeping every latitude whose
    /// Acos is defined, so the first side runs south to north.
    /// </summary>
    public DSinglePolygon CalculateCoverageAreaPolygonHorizon()
    {
        var sat_lon = Position.X * SatelliteGlobals.ToRadians;
        var sat_lat = Position.Y * SatelliteGlobals.ToRadians;

        var sinSatLat = Math.Sin(sat_lat);
        var cosSatLat = Math.Cos(sat_lat);

        var horizon = Math.Cos(GetHorizonConstraint());
        var p = 0.0;
        var lat = 0.0;
        var sat_lat_cos = 0.0;
        var upper_lon = 0.0;
        var list_lat = new List<double>();
        var list_upper_lon = new List<double>();
        var list_lower_lon = new List<double>();
        for (lat = -90.0; lat < 90; lat += 0.5)
        {
            sat_lat = Math.Sin(lat * SatelliteGlobals.ToRadians);
            p = sinSatLat * sat_lat;

            sat_lat_cos = Math.Cos(lat * SatelliteGlobals.ToRadians);
            upper_lon = cosSatLat * sat_lat_cos;

            var acos_val = Math.Acos((horizon - p) / upper_lon);

            if (!double.IsNaN(acos_val))
            {
                acos_val *= SatelliteGlobals.ToDegrees;

                if (acos_val > 180)
                    acos_val -= 360;

                double upper_longitude = SatelliteGlobals.ToDegrees * sat_lon - acos_val;
                double  lateral_longitude = SatelliteGlobals.ToDegrees * sat_lon + acos_val;

                list_lat.Add(lat);
                list_upper_lon.Add(upper_longitude);
                list_lower_lon.Add(lateral_longitude);
            }
        }

        var dpList = new List<DVector2>(list_lat.Count * 2 + 1);

        for (var i = 0; i < list_lower_lon.Count; i++)
        {
            dpList.Add(new DVector2(list_lower_lon[i], list_lat[i]));
        }

        for (var i = list_upper_lon.Count - 1; i >= 0; i--)
        {
            dpList.Add(new DVector2(list_upper_lon[i], list_lat[i]));
        }

        dpList.Add(dpList[0]);
        
        return new DSinglePolygon(dpList.ToImmutableArray(), SpatRefHelpers.GcsWgs84);
    }
}
