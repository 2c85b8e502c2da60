using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    /// <summary>
    /// Provides information about the satellite position at a given time.
    /// </summary>
    public partial class SatellitePosition
    {
        /// <summary>
        /// Position of the satellite in ECI coordinates.
        /// </summary>
        public readonly DVector3 PositionECI;
        /// <summary>
        /// Position of the satellite in ECEF coordinates.
        /// </summary>
        public readonly DVector3 PositionECEF;
        /// <summary>
        /// Flight direction.
        /// </summary>
        public readonly DVector3 FlightDirection;
        /// <summary>
        /// The satellite to target direction.
        /// </summary>
        public readonly DVector3 SatToTargetDirection;
        /// <summary>
        /// The down direction.
        /// </summary>
        public readonly DVector3 DownDirection;
        /// <summary>
        /// Roll angle of the satellite relative to the WGS84 ellipsoid.
        /// </summary>
        public readonly Double Roll;
        /// <summary>
        /// Pitch angle of the satellite relative to the WGS84 ellipsoid.
        /// </summary>
        public readonly Double Pitch;
        /// <summary>
        /// 2D Position on the WGS84 ellipsoid [Long/Lat].
        /// </summary>
        public readonly DVector2 Position;
        /// <summary>
        /// Height of the satellite above the WGS84 ellipsoid.
        /// </summary>
        public readonly Double Height_above_Ell;
        /// <summary>
        /// Geocentric radius of the satellite orbit.
        /// </summary>
        public readonly Double RadiusGeocentric;
        /// <summary>
        /// Flight heading.
        /// </summary>
        public readonly Double Heading;
    }
}
