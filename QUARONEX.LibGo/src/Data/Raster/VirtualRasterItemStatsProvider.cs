/*
 * Exposes band stats for a virtual raster item, taking the band count from its raster info and
 * creating a new band provider for each requested index.
 */
namespace QUARONEX.LibGo.Data.Raster;

public class VirtualRasterItemStatsProvider : IRasterStatsProvider
{
  readonly VirtualRasterItem virtualRasterItem;

  public VirtualRasterItemStatsProvider(VirtualRasterItem virtualRasterItem) => this.virtualRasterItem = virtualRasterItem;

  public int BandCount => virtualRasterItem.RasterInfo.BandCount;

  public IBandStatsProvider GetBandStatsProvider(int band)
  {
    return new VirtualRasterBandStatsProvider(virtualRasterItem, band);
  }
}
