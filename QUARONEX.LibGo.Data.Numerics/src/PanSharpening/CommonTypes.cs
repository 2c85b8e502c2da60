namespace QUARONEX.LibGo.Data.Numerics.PanSharpening
{
    /// <summary>
    /// Unset values default to PixelArea.
    /// </summary>
    public enum DownScalingMode
    {
        PixelArea,
        Gauss,
        /// <summary>
        /// No downscaling, for given intensity weights, which need none.
        /// </summary>
        Off
    }

    /// <summary>
    /// Unset values default to Bilinear.
    /// </summary>
    public enum UpScalingMode
    {
        Bilinear,
        Bicubic,
        Poly23,
        /// <summary>
        /// The name the viewer's pan sharpening form uses for <see cref="Bicubic"/>.
        /// </summary>
        Cubic = Bicubic
    }
}
