/*
 * Wraps a caller-given array of band providers. The band count is the array length, and band
 * indexes go straight into the array.
 */
namespace QUARONEX.LibGo.Data.Raster;

public class SimpleRasterStatsProvider : IRasterStatsProvider
{
  readonly IBandStatsProvider[] bandStatsProviders;

  public SimpleRasterStatsProvider(params IBandStatsProvider[] bandStatsProviders) => this.bandStatsProviders = bandStatsProviders;

  public int BandCount => bandStatsProviders.Length;

  public IBandStatsProvider GetBandStatsProvider(int band) => bandStatsProviders[band];
}
