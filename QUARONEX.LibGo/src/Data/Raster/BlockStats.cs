using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Statistics of one band in one block, with its histogram once computed.
/// </summary>
public sealed class BlockStats(SimpleStats stats)
{
    public readonly SimpleStats Stats = stats;

    public CombinableHistogram? Histogram;
}
