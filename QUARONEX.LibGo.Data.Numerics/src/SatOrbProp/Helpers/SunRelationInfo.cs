using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    /// <summary>
    /// Sun relation information
    /// </summary>
    public partial class SunRelationInfo
    {
        /// <summary>
        /// Sun azimuth from satellite viewpoint.
        /// </summary>
        public readonly Double SunAzimuth;
        /// <summary>
        /// Sun elevation from satellite viewpoint.
        /// </summary>
        public readonly Double SunElevation;
        /// <summary>
        /// Shadow condition at acquisition time.
        /// </summary>
        public readonly Nullable<Boolean> InShadow;
    }
}
