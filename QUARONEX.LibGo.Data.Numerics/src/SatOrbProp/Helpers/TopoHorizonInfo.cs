using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    /// <summary>
    /// Topocentric horizon information and other values of interest.
    /// </summary>
    public partial class TopoHorizonInfo
    {
        /// <summary>
        /// Target azimuth.
        /// </summary>
        public readonly Double TargetAzimuth;
        /// <summary>
        /// Target elevation.
        /// </summary>
        public readonly Double TargetElevation;
        /// <summary>
        /// Target range.
        /// </summary>
        public readonly Double TargetRange;
        /// <summary>
        /// Off-nadir angle.
        /// </summary>
        public readonly Double Ona;
        /// <summary>
        /// Ground sampling distance.
        /// </summary>
        public readonly Double Gsd;
        /// <summary>
        /// Target to satellite vector in topo horizon system (Azimuth, Elevation, Range).
        /// </summary>
        public readonly DVector3 TargetToSatelliteInTopoHorizonSystem;
        /// <summary>
        /// Target obstructed information.
        /// </summary>
        public readonly Nullable<Boolean> Obstructed;
    }
}
