using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    public partial class SatellitePosition
    {
        /// <summary>
        /// Earth rotation rate in radians per second.
        /// </summary>
        private const double EarthRotationRate = 7.292115e-5;

        /// <summary>
        /// Position, flight direction and the pointing toward the target of the propagated state.
        /// Roll (across track, positive to the left, as
        /// SopPoint.CalculateFovSwathLeftRightAtRoll takes it) and pitch (along track, positive forward)
        /// point the sensor at the target; their off-nadir angle is held within
        /// minOffNadir..maxOffNadir degrees.
        /// </summary>
        public SatellitePosition(OrbitalState state, GreenwichMeanSiderealTime gmst, ObserverPosition target, double maxOffNadir, double minOffNadir)
        {
            PositionECI = state.Position;
            PositionECEF = gmst.ToEcef(state.Position);
            RadiusGeocentric = PositionECEF.Length();

            DVector3 geodetic = SatOrbPropTransformations.TransformFromRectangularToGeodeticCoord(PositionECEF);
            Position = new DVector2(geodetic.X * SatelliteGlobals.ToDegrees, geodetic.Y * SatelliteGlobals.ToDegrees);
            Height_above_Ell = geodetic.Z;

            // Velocity over the rotating Earth: v_ecef = R v_eci - ω × r_ecef.
            DVector3 v = gmst.ToEcef(state.Velocity);
            FlightDirection = new DVector3(v.X + EarthRotationRate * PositionECEF.Y, v.Y - EarthRotationRate * PositionECEF.X, v.Z).Normalized();

            double sinLat = Math.Sin(geodetic.Y), cosLat = Math.Cos(geodetic.Y);
            double sinLon = Math.Sin(geodetic.X), cosLon = Math.Cos(geodetic.X);
            DownDirection = new DVector3(-cosLat * cosLon, -cosLat * sinLon, -sinLat);
            var east = new DVector3(-sinLon, cosLon, 0);
            var north = new DVector3(-sinLat * cosLon, -sinLat * sinLon, cosLat);
            double heading = Math.Atan2(DVector3.Dot(FlightDirection, east), DVector3.Dot(FlightDirection, north)) * SatelliteGlobals.ToDegrees;
            Heading = heading < 0 ? heading + 360 : heading;

            SatToTargetDirection = (target.RectangularPosition - PositionECEF).Normalized();

            // Body axes: forward is the flight direction levelled to the local horizon, left
            // completes forward and down.
            DVector3 forward = (FlightDirection - new DVector3(DownDirection.X * DVector3.Dot(FlightDirection, DownDirection),
                DownDirection.Y * DVector3.Dot(FlightDirection, DownDirection), DownDirection.Z * DVector3.Dot(FlightDirection, DownDirection))).Normalized();
            DVector3 left = DVector3.Cross(forward, DownDirection);
            double d = DVector3.Dot(SatToTargetDirection, DownDirection);
            double roll = Math.Atan2(DVector3.Dot(SatToTargetDirection, left), d) * SatelliteGlobals.ToDegrees;
            double pitch = Math.Atan2(DVector3.Dot(SatToTargetDirection, forward), d) * SatelliteGlobals.ToDegrees;

            double offNadir = Math.Acos(Math.Clamp(d, -1, 1)) * SatelliteGlobals.ToDegrees;
            double limited = Math.Clamp(offNadir, minOffNadir, maxOffNadir);
            if (offNadir > 0 && limited != offNadir)
            {
                roll *= limited / offNadir;
                pitch *= limited / offNadir;
            }
            Roll = roll;
            Pitch = pitch;
        }
    }
}
