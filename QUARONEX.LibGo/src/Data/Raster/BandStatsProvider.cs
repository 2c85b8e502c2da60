/*
 * Supplies statistics for one raster band. With no index extent it asks the band itself. With an
 * extent it uses approximate part statistics over that extent instead. TryGetStats runs without a
 * dialog and passes false, while GetStats uses the caller's process info and passes true.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class BandStatsProvider : IBandStatsProvider
{
  readonly IBand band;
  /// <summary>
  /// The nullable extent is split into a flag and a plain field because it is passed by ref below,
  /// so the callee can update it for later calls.
  /// </summary>
  bool hasIndexExtent;
  IndexExtent indexExtent;

  public BandStatsProvider(IBand band, IndexExtent? indexExtent)
  {
    this.band = band;

    if (indexExtent.HasValue)
    {
      hasIndexExtent = true;
      this.indexExtent = indexExtent.Value;
    }
  }

  public bool CanRecomputeStats => true;

  public bool CanGetHist => true;

  public bool CanGetStdDev => true;

  public BandStats? TryGetStats(bool withHist, GetStatsMode statsMode)
  {
    if (hasIndexExtent)
      return band.ComputeApproxPartStatistics(ProcessInfo.NoDialog, false, ref indexExtent, withHist, statsMode);

    // This path passes only statsMode, so withHist has no effect here.
    return band.TryGetStats(statsMode);
  }

  public BandStats? GetStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode)
  {
    if (hasIndexExtent)
      return band.ComputeApproxPartStatistics(processInfo, true, ref indexExtent, withHist, statsMode);

    return band.ComputeStats(processInfo, withHist, statsMode);
  }
}
