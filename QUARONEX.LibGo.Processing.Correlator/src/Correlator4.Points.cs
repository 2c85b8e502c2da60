using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator;

public partial class Correlator4
{
  /// <summary>
  /// The candidate points of a sector on the master's sector raster (the pre-correlation one for
  /// pre-correlation settings): cell centres on a grid of half the filter size inside the sector,
  /// far enough from the border for every window, outside the exclude polygon and mask, and on
  /// terrain whose height difference stays within MaxDeltaH where a DEM is given. They are ranked
  /// by the settings' CorrelOrderMethod (spread of the values under the filter window), those below
  /// MinOptimizeValue are dropped, and the PointCount best come first.
  /// </summary>
  private static CorrelPoint[] sortPoints(
    ProcessInfo processInfo,
    DMultiPolygon sectorPolygon,
    CorrelSectorRasterPair pair,
    DataRaster excludeMask,
    ICoordTransform toExcludeMaskTransform,
    DMultiPolygon excludePolygon,
    CorrelSettings settings,
    DataRaster dem,
    ICoordTransform toDemTransform)
  {
    CorrelSectorRaster chip = settings is PreCorrelSettings ? pair.masterPreCorrelSectorRaster : pair.masterCorrelSectorRaster;
    Correlator4 ranker = new Correlator4(pair.CorrelatorProject, null);
    // One neighbour distance is a filter window, the half distance half a window.
    int neighborDist = settings.CorrelNeighborDistance == CorrelNeighborDistance.Neighbour1 ? settings.Filtersize : Math.Max(1, settings.Filtersize / 2);
    int border = Math.Max(settings.SearchsizeX, settings.SearchsizeY) / 2 + settings.Filtersize / 2 + neighborDist + 1;
    int step = Math.Max(1, settings.Filtersize / 2);
    List<double> keys = new List<double>();
    List<CorrelPoint> points = new List<CorrelPoint>();
    using IBandPixels maskPixels = excludeMask?[0].GetPixels();
    using IBandPixels demPixels = dem?[0].GetPixels();
    for (int y = border; y < chip.RasterData.Height - border; y += step)
    {
      for (int x = border; x < chip.RasterData.Width - border; x += step)
      {
        DVector2 point = chip.RasterData.PixelToMap(x, y);
        if (!sectorPolygon.IsInsideSimple(point) || excludePolygon != null && excludePolygon.IsInsideSimple(point))
          continue;
        if (maskPixels != null)
        {
          DVector2 maskPoint = toExcludeMaskTransform != null ? toExcludeMaskTransform.Transform(point) : point;
          maskPixels.Info.MapToPixel(maskPoint, out int mx, out int my);
          // A mask cell with a value other than 0 and no-data excludes the point.
          if (maskPixels.TryGetDouble(mx, my, out double maskValue) && maskValue != 0.0 && maskValue != maskPixels.Info.DoubleNoDataValue)
            continue;
        }
        double deltaH = 0.0;
        if (demPixels != null)
        {
          DVector2 demPoint = toDemTransform != null ? toDemTransform.Transform(point) : point;
          deltaH = RasterAlgorithms.GetDeltaH(demPoint, settings.DeltaHSize, demPixels, out double _);
          if (deltaH > settings.MaxDeltaH)
            continue;
        }
        double value = ranker.getStdDevorRange(point, settings.Filtersize, chip, settings.CorrelOrderMethod);
        if (value < settings.MinOptimizeValue)
          continue;
        keys.Add(value);
        points.Add(new CorrelPoint(point, neighborDist, value) { deltaH = deltaH });
      }
    }
    CorrelPoint[] sorted = points.ToArray();
    Array.Sort(keys.ToArray(), sorted, new DescendingComparer());
    if (sorted.Length > settings.PointCount)
      Array.Resize(ref sorted, settings.PointCount);
    return sorted;
  }

  /// <summary>
  /// Correlates a point and its 4 or 8 neighbours (CorrelNeighborMode, at the point's neighbour
  /// distance) between the pair's master and slave sector rasters, the slave position moved by the
  /// pre-shift. The best match (highest coefficient) gives the shift and the matched slave
  /// position; the spread of the neighbours' shifts around their centre gives shiftdiff (largest
  /// distance) and RMSEr (root mean square), in cells. A point whose own window fails reports that
  /// failure.
  /// </summary>
  private static CorrelInfo doCorrelations(
    ProcessInfo processInfo,
    CorrelSectorRasterPair pair,
    CorrelPoint point,
    CorrelSettings settings,
    CorrelateKernelWorker worker)
  {
    bool preCorrel = settings is PreCorrelSettings;
    CorrelSectorRaster master = preCorrel ? pair.masterPreCorrelSectorRaster : pair.masterCorrelSectorRaster;
    CorrelSectorRaster slave = preCorrel ? pair.slavePreCorrelSectorRaster : pair.slaveCorrelSectorRaster;
    ISpatRef spatRef = pair.CorrelatorProject.spatialReference;
    CorrelInfo info = new CorrelInfo
    {
      correlPoint = point,
      master = pair.masterRaster.dRasterFilePath,
      slave = pair.slaveRaster.dRasterFilePath,
      m_uniqueN = pair.masterRaster.uniqueN,
      s_uniqueN = pair.slaveRaster.uniqueN,
      m_band = pair.masterRaster.band + 1,
      s_band = pair.slaveRaster.band + 1
    };
    master.getCoords(point.point, out Index2 masterIndex, out DVector2 _, out DVector2 masterMap);
    DVector2 slavePoint = masterMap;
    if (!preCorrel && pair.hasPreShift)
      slavePoint = new DVector2(slavePoint.X + pair.preShiftX, slavePoint.Y + pair.preShiftY);
    slave.getCoords(slavePoint, out Index2 slaveIndex, out DVector2 _, out DVector2 _);

    int d = point.neighborDist;
    List<Index2> offsets = new List<Index2> { new Index2(0, 0), new Index2(-d, 0), new Index2(d, 0), new Index2(0, -d), new Index2(0, d) };
    if (settings.CorrelNeighborMode == CorrelNeighborMode.Neighbour8)
      offsets.AddRange(new[] { new Index2(-d, -d), new Index2(d, -d), new Index2(-d, d), new Index2(d, d) });
    CorrelResult best = null;
    List<CorrelResult> results = new List<CorrelResult>();
    foreach (Index2 offset in offsets)
    {
      CorrelResult result = Correlator4.getCorrelResult(processInfo, pair, preCorrel, worker, new Index2(masterIndex.X + offset.X, masterIndex.Y + offset.Y), new Index2(slaveIndex.X + offset.X, slaveIndex.Y + offset.Y));
      if (result.Status != CorrelResultType.Successful)
      {
        if (results.Count == 0)
        {
          info.correlResult = result.Status;
          return info;
        }
        continue;
      }
      if (results.Count == 0)
        info.stddev = result.FilterStdDev;
      results.Add(result);
      if (best == null || result.BestK > best.BestK)
        best = result;
    }

    double centreX = 0.0, centreY = 0.0, meanCC = 0.0;
    foreach (CorrelResult result in results)
    {
      centreX += result.SubShift.X;
      centreY += result.SubShift.Y;
      meanCC += result.BestK;
    }
    centreX /= results.Count;
    centreY /= results.Count;
    double maxDiff = 0.0, sumSquares = 0.0;
    foreach (CorrelResult result in results)
    {
      double dx = result.SubShift.X - centreX, dy = result.SubShift.Y - centreY;
      sumSquares += dx * dx + dy * dy;
      maxDiff = Math.Max(maxDiff, Math.Sqrt(dx * dx + dy * dy));
    }
    info.correlResult = CorrelResultType.Successful;
    info.bestk = best.BestK;
    info.meanCC = meanCC / results.Count;
    info.schwerpunktX = centreX;
    info.schwerpunktY = centreY;
    info.shiftdiff = maxDiff;
    info.RMSEr = Math.Sqrt(sumSquares / results.Count);

    master.GetMapCoordinate(new DVector2(masterIndex.X, masterIndex.Y), spatRef, out info.masterFileCoord, out DPoint masterMapPoint);
    slave.GetMapCoordinate(new DVector2(slaveIndex.X + best.SubShift.X, slaveIndex.Y + best.SubShift.Y), spatRef, out info.slaveFileCoord, out info.slaveMapCoord);
    info.masterMapCoord = masterMapPoint.Vec2;
    info.xshift = info.slaveMapCoord.Vec2.X - info.masterMapCoord.X;
    info.yshift = info.slaveMapCoord.Vec2.Y - info.masterMapCoord.Y;
    using (BlockPixels<float> masterPixels = master.RasterData[0].TryGetSingleBlockPixels())
      info.m_value = masterPixels.GetDouble(masterIndex);
    using (BlockPixels<float> slavePixels = slave.RasterData[0].TryGetSingleBlockPixels())
      info.s_value = slavePixels.GetDouble(slaveIndex);
    return info;
  }
}
