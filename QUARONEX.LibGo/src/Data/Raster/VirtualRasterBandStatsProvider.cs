/*
 * Forwards stats requests for one band to the virtual raster item that holds it. TryGetStats
 * passes the no-dialog process info with false, and GetStats passes the caller's process info with
 * true; both hand withHist and statsMode on unchanged.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class VirtualRasterBandStatsProvider : IBandStatsProvider
{
  readonly VirtualRasterItem item;
  readonly int band;

  public VirtualRasterBandStatsProvider(VirtualRasterItem item, int band)
  {
    this.item = item;
    this.band = band;
  }

  public bool CanRecomputeStats => true;

  public bool CanGetHist => true;

  public bool CanGetStdDev => true;

  public BandStats? TryGetStats(bool withHist, GetStatsMode statsMode) => item.TryGetBandStats(ProcessInfo.NoDialog, band, false, withHist, statsMode);

  public BandStats? GetStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode) => item.TryGetBandStats(processInfo, band, true, withHist, statsMode);
}
