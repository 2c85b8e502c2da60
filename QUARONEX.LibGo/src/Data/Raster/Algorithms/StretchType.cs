namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// How the value range is mapped for display.
/// </summary>
public enum StretchType
{
    /// <summary>
    /// no range stretch, simple value adjustment
    /// </summary>
    None,

    /// <summary>
    /// stretch by standard deviation. ignore 2% pixels on both sides by default
    /// </summary>
    StandardDeviation,

    /// <summary>
    /// min max user adjustment
    /// </summary>
    MinMax,

    /// <summary>
    /// min max from stats
    /// </summary>
    Custom,

    /// <summary>
    /// Name the raster renderers use for the custom transfer functions.
    /// </summary>
    FixedUserFunction = Custom,
}
