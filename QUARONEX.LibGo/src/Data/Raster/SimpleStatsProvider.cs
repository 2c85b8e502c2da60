/*
 * Serves stats computed earlier: both getters return the same stored value whatever the arguments,
 * and recomputing is reported as unavailable. A histogram counts as available only when the stored
 * stats have one.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class SimpleStatsProvider : IBandStatsProvider
{
  readonly BandStats stats;

  public SimpleStatsProvider(BandStats stats, bool isValidStdDev)
  {
    this.stats = stats;
    CanGetStdDev = isValidStdDev;
  }

  public bool CanRecomputeStats => false;

  public bool CanGetHist => stats.hist != null;

  public bool CanGetStdDev { get; }

  public BandStats? TryGetStats(bool withHist, GetStatsMode statsMode) => stats;

  public BandStats? GetStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode) => stats;
}
