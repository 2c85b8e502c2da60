using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// Interpolation Methods
    /// </summary>
    public enum InterpolationMethod
    {
        /// <summary>
        /// Interpolation : Thin-plate-spline.
        /// </summary>
        TPS,
        /// <summary>
        /// Interpolation : Inverse distance weighting.
        /// </summary>
        IDW
    }
}
