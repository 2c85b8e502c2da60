using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    public partial class TopoHorizonInfo
    {
        /// <summary>
        /// Look angles from the target to the satellite (degrees, range in metres), the off-nadir
        /// angle at the satellite, the ground sampling distance of the instantaneous field of view
        /// (range times IFOV, stretched by 1/√sin(elevation) for the slant view) and whether the
        /// elevation mask hides the satellite.
        /// </summary>
        public TopoHorizonInfo(SatelliteInformation satelliteProperties, SatellitePosition position, ObserverPosition target, double[] minElevationAngles)
        {
            TargetToSatelliteInTopoHorizonSystem = ToTopoHorizon(position.PositionECEF - target.RectangularPosition, target);
            DVector3 aer = SatOrbPropTransformations.TransformFromRectangularCoordToAzimuthElevationRange(TargetToSatelliteInTopoHorizonSystem);
            TargetRange = aer.X;
            TargetAzimuth = aer.Y * SatelliteGlobals.ToDegrees;
            TargetElevation = aer.Z * SatelliteGlobals.ToDegrees;

            Ona = Math.Acos(Math.Clamp(DVector3.Dot(position.DownDirection, position.SatToTargetDirection), -1, 1)) * SatelliteGlobals.ToDegrees;
            Gsd = TargetRange * satelliteProperties.IFOV_deg * SatelliteGlobals.ToRadians / Math.Sqrt(Math.Sin(aer.Z));
            Obstructed = SatelliteOrbitPropagation.IsObstructed(TargetAzimuth, TargetElevation, minElevationAngles);
        }

        /// <summary>
        /// Turns an Earth-fixed vector into the topocentric south-east-zenith system at the
        /// observer's geodetic position.
        /// </summary>
        internal static DVector3 ToTopoHorizon(DVector3 ecef, ObserverPosition observer)
        {
            double sinLat = Math.Sin(observer.GeodeticPosition.Y), cosLat = Math.Cos(observer.GeodeticPosition.Y);
            double sinLon = Math.Sin(observer.GeodeticPosition.X), cosLon = Math.Cos(observer.GeodeticPosition.X);
            return new DVector3(sinLat * cosLon * ecef.X + sinLat * sinLon * ecef.Y - cosLat * ecef.Z,
                -sinLon * ecef.X + cosLon * ecef.Y,
                cosLat * cosLon * ecef.X + cosLat * sinLon * ecef.Y + sinLat * ecef.Z);
        }
    }
}
