namespace QUARONEX.LibGo.Drawing.Raster.Helpers;

/// <summary>
/// Kinds of raster drawing a layer can choose from.
/// </summary>
public enum RendererType
{
    Direct,
    ColorRamp,
    Classified,
    UniqueValue,
    ContourLevels,
    SlopeLevels
}
