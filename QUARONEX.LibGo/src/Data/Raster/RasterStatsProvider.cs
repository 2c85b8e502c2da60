/*
 * Builds band stats providers on demand for a data raster, creating a new one per call and giving
 * each band the same optional index extent.
 */
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

public class RasterStatsProvider : IRasterStatsProvider
{
  public DataRaster Raster;
  public IndexExtent? IndexExtent;

  public RasterStatsProvider(DataRaster raster, IndexExtent? indexExtent)
  {
    Raster = raster;
    IndexExtent = indexExtent;
  }

  public int BandCount => Raster.BandCount;

  public IBandStatsProvider GetBandStatsProvider(int band) => new BandStatsProvider(Raster[band], IndexExtent);
}
