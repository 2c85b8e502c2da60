namespace QUARONEX.LibGo.Data.Numerics.PanSharpening
{
    /// <summary>
    /// Unset values default to PixelArea.
    /// </summary>
    public enum DownScalingMode
    {
        PixelArea,
        Gauss
    }

    /// <summary>
    /// Unset values default to Bilinear.
    /// </summary>
    public enum UpScalingMode
    {
        Bilinear,
        Bicubic,
        Poly23
    }
}
