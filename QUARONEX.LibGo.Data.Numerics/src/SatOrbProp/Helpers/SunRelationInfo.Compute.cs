/*
 * Finds where the sun stands in the target's sky at the time of gmst. The sun's geocentric
 * equatorial position is computed from its mean elements and then rotated to Earth-fixed axes. It
 * is then taken relative to the target and turned into local horizon axes. Azimuth and elevation
 * from that vector are then tested against the elevation mask.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    public partial class SunRelationInfo
    {
        private const double AstronomicalUnit = 149597870700.0;

        /// <summary>
        /// Sun azimuth and elevation in degrees at the target, from the low-precision solar
        /// coordinates of the Astronomical Almanac (about 0.01°). InShadow tells whether the
        /// elevation mask hides the sun there; null without a mask.
        /// </summary>
        public SunRelationInfo(GreenwichMeanSiderealTime gmst, ObserverPosition target, double[] minElevationAngles)
        {
            // n counts days from the epoch 2451545.0 in Julian days; the angles grow without being
            // reduced, which the sines and cosines tolerate.
            double n = gmst.Time.JulianDays - 2451545.0;
            double meanLongitude = (280.460 + 0.9856474 * n) * SatelliteGlobals.ToRadians;
            double meanAnomaly = (357.528 + 0.9856003 * n) * SatelliteGlobals.ToRadians;
            double eclipticLongitude = meanLongitude + (1.915 * Math.Sin(meanAnomaly) + 0.020 * Math.Sin(2 * meanAnomaly)) * SatelliteGlobals.ToRadians;
            // The ecliptic longitude is rotated by the obliquity into equatorial axes below.
            double obliquity = (23.439 - 0.0000004 * n) * SatelliteGlobals.ToRadians;
            // Scaling by AstronomicalUnit gives the distance in metres.
            double distance = (1.00014 - 0.01671 * Math.Cos(meanAnomaly) - 0.00014 * Math.Cos(2 * meanAnomaly)) * AstronomicalUnit;

            var sunEci = new DVector3(distance * Math.Cos(eclipticLongitude),
                distance * Math.Cos(obliquity) * Math.Sin(eclipticLongitude),
                distance * Math.Sin(obliquity) * Math.Sin(eclipticLongitude));
            // Subtracting the target's position makes the vector run from the target to the sun
            // before it is turned into horizon axes.
            DVector3 topo = TopoHorizonInfo.ToTopoHorizon(gmst.ToEcef(sunEci) - target.RectangularPosition, target);
            DVector3 aer = SatOrbPropTransformations.TransformFromRectangularCoordToAzimuthElevationRange(topo);

            SunAzimuth = aer.Y * SatelliteGlobals.ToDegrees;
            SunElevation = aer.Z * SatelliteGlobals.ToDegrees;
            // The mask is tested with degrees, after the conversion above.
            InShadow = SatelliteOrbitPropagation.IsObstructed(SunAzimuth, SunElevation, minElevationAngles);
        }
    }
}
