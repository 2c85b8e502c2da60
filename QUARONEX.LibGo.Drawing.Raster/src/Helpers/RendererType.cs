namespace QUARONEX.LibGo.Drawing.Raster.Helpers;

/// <summary>
/// Kinds of raster drawing a layer can choose from.
/// </summary>
public enum RendererType
{
    Direct,
    /// <summary>
    /// Name the renderer factory uses for direct pixel value drawing.
    /// </summary>
    Undefined = Direct,
    ColorRamp,
    Classified,
    UniqueValue,
    ContourLevels,
    SlopeLevels
}
