namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// implemented by a data raster or the image stats
/// </summary>
public interface IRasterStatsProvider
{
    /// <summary>
    /// returns the number of bands the stats provider can handle
    /// </summary>
    int BandCount { get; }

    /// <summary>
    /// returns a stats provider for the specified band index (1 based!)
    /// </summary>
    IBandStatsProvider GetBandStatsProvider(int band);
}
