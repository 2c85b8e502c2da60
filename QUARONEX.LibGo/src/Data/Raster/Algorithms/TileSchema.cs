namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// How tiles are scaled.
/// </summary>
public enum TileSchema
{
    /// <summary>
    /// keep size
    /// </summary>
    None,

    /// <summary>
    /// scales to a square
    /// </summary>
    Square,

    /// <summary>
    /// scales to a vertical size keeping proportion
    /// </summary>
    Vertical
}
