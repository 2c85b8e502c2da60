/*
 * Matches image chips between master and slave rasters to collect tie points, either as
 * master/slave pairs or as multi-point groups across several rasters that share a sector. The
 * static Correlate entry builds a CorrelatorProject from XML settings, derives extents and
 * sectors, and hands them to the instance Correlate or MultiPointCorrelate. Those methods pair
 * rasters per sector, optionally run a pre-correlation pass, then run one pass per correlSettings
 * entry on a pool of PreCorrelateWorker or CorrelateWorker objects. Workers call correlateSector
 * or multiPointCorrelateSector, which append accepted CorrelInfo results to a shared points list
 * under a lock and raise each sector's valuablesCount up to maxValPerSector. Afterwards missings
 * holds the sectors that stayed short, the RMSE fields are filled, and CreateOutputShapes can
 * write point, sector and shift-line feature tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator;

public partial class Correlator4
{
  public const double CellSizeTolerance = 1E-06;
  public readonly CorrelatorProject correlatorProject;
  /// <summary>
  /// Sectors left below maxValPerSector by the last Correlate or MultiPointCorrelate call. It is
  /// null until one of them has finished, and the static entry passes it to CreateOutputShapes.
  /// </summary>
  public CorrelSectorBase[] missings;
  /// <summary>
  /// Root mean square of xshift, of yshift, and of their combination over the points of the last
  /// run, filled by getRMSE.
  /// </summary>
  public double RMSEX;
  public double RMSEY;
  public double RMSER;
  /// <summary>
  /// Running counters for CorrelInfo.pointIx and multiPointIx. Both are reset at the start of each
  /// run and raised with Interlocked because several workers assign them at once. In pair mode both
  /// step together; in multi-point mode every member of a group gets its own pointIx while the
  /// group shares one multiPointIx.
  /// </summary>
  private int PointIndex;
  private int MultiPointIndex;
  public readonly CorrelateKernelWorkerProvider WorkerProvider;

  /// <summary>
  /// Only stores the project and the provider. missings stays null and the RMSE fields stay 0 until
  /// a correlation method runs.
  /// </summary>
  public Correlator4(
    CorrelatorProject correlatorProject,
    CorrelateKernelWorkerProvider workerProvider)
  {
    this.correlatorProject = correlatorProject;
    this.missings = null;
    this.RMSEX = this.RMSEY = this.RMSER = 0.0;
    this.WorkerProvider = workerProvider;
  }

  /// <summary>
  /// Entry point for file paths. It wraps each path in an EventualRaster and leaves ignore1A unset,
  /// so the XML value is kept. It passes -1 as the intersection threshold, so sectorizing on the
  /// intersection happens only when no extent has a status below 2. The wrapped rasters are
  /// disposed once the result list is back.
  /// </summary>
  public static List<CorrelInfo> Correlate(
    ProcessInfo processInfo,
    string correlationSettings,
    ISpatRef correlSpatRef,
    double? cellsize,
    string outputFolder,
    List<string> masterFiles,
    List<string> slaveFiles,
    string demFile,
    bool demIsGeoidal,
    bool createOutputShapes)
  {
    List<EventualRaster> masterRasters = masterFiles.Select<string, EventualRaster>(f => new EventualRaster(f)).ToList<EventualRaster>();
    List<EventualRaster> slaveRasters = slaveFiles.Select<string, EventualRaster>(f => new EventualRaster(f)).ToList<EventualRaster>();
    // new bool?() has no value, so the HasValue check in the overload does not override ignore1A.
    List<CorrelInfo> correlInfoList = Correlator4.Correlate(processInfo, correlationSettings, correlSpatRef, cellsize, new bool?(), outputFolder, masterRasters, slaveRasters, demFile, demIsGeoidal, createOutputShapes, -1.0);
    masterRasters.ForEach(r => r.Dispose());
    slaveRasters.ForEach(r => r.Dispose());
    return correlInfoList;
  }

  /// <summary>
  /// Applies the call arguments over the XML settings, builds extents, then chooses multi-point or
  /// pair correlation from the project's multiPoints flag. The file lists are cleared because the
  /// rasters come in as arguments. Extents and pair-mode sectors are registered with the disposer,
  /// so they are released when the method returns, even on an exception.
  /// </summary>
  public static List<CorrelInfo> Correlate(
    ProcessInfo processInfo,
    string correlationSettings,
    ISpatRef correlSpatRef,
    double? cellsize,
    bool? ignore1A,
    string outputFolder,
    List<EventualRaster> masterRasters,
    List<EventualRaster> slaveRasters,
    string demFile,
    bool demIsGeoidal,
    bool createOutputShapes,
    double sectorizeOnIntersectionThresh = -1)
  {
    CorrelatorProject corrProject = CorrelatorProject.ImportFromXml(correlationSettings);
    corrProject.DEMisGeoidal = demIsGeoidal;
    corrProject.version = "2.12.2";
    // A null or missing optional argument leaves the XML value in place.
    if (correlSpatRef != null)
      corrProject.spatialReference = correlSpatRef;
    if (cellsize.HasValue)
      corrProject.destRes = cellsize.Value;
    if (ignore1A.HasValue)
      corrProject.ignore1A = ignore1A.Value;
    corrProject.outputFolder = outputFolder;
    corrProject.masterFiles.Clear();
    corrProject.slaveFiles.Clear();
    corrProject.DEMfile = demFile;
    // The kernel worker provider lives for the whole call; every CorrelateWorker and
    // PreCorrelateWorker creates its kernel worker from it.
    using (CorrelateKernelWorkerProvider workerProvider = CorrelateKernelWorkerProvider.CreateProvider())
    {
      using (Disposer disposer = Disposer.Create())
      {
        Correlator4 correlator4 = new Correlator4(corrProject, workerProvider);
        List<CorrelExtent> extents = ExtentCreator4.CreateExtents(processInfo, corrProject, masterRasters, slaveRasters);
        extents.ForEach(e => disposer.Register<CorrelExtent>(e));
        List<CorrelInfo> correlInfoList;
        if (corrProject.multiPoints)
        {
          List<CorrelSectorBase> sectorBases = new List<CorrelSectorBase>();
          DMultiPolygon polygon = null;
          // The intersection of all extents is tried when a positive threshold is given, or when
          // no extent has a status below 2. With the default -1 and every extent at status 2 or
          // more, minArea is -1,000,000, so any intersection that is found is kept.
          if (sectorizeOnIntersectionThresh > 0.0 || extents.Count<CorrelExtent>(p => p.status < 2) == 0)
          {
            polygon = extents[0].polygon;
            for (int index = 1; index < extents.Count; ++index)
            {
              // Each step intersects the running polygon with the next extent. A null result means
              // there is no common area; the loop then stops with polygon null, so the union below
              // is used.
              polygon = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(polygon, extents[index].polygon, true));
              if (polygon == null)
                break;
            }
            if (polygon != null)
            {
              double? area;
              SpatRefHelpers.GetMetricMeasures(polygon, out area, out double? _);
              // The threshold is scaled by 1000 × 1000 before it is compared with the metric area.
              // A threshold of 2.5 gives 2,500,000, and a smaller intersection is dropped in
              // favour of the union. When no area can be measured the intersection is kept,
              // because both operands of & must be true to drop it.
              double minArea = sectorizeOnIntersectionThresh * 1000.0 * 1000.0;
              if (area.GetValueOrDefault() < minArea & area.HasValue)
                polygon = null;
              else
                processInfo.LogInfo("Sectorizing on intersection");
            }
          }
          // Fallback: the cascaded union of the polygons of all extents with a status below 2.
          if (polygon == null)
            polygon = GeometryOperator.ComputeUnionCascaded(extents.Where<CorrelExtent>(p => p.status < 2).SelectMany<CorrelExtent, DSinglePolygon>(p => p.polygon.Polygons).ToList<DSinglePolygon>());
          // The chosen area is grown by extentBuffer before it is split into sectors, either
          // equidistantly or along edges depending on the project flag.
          DMultiPolygon bufferedPolygon = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(polygon, corrProject.extentBuffer));
          List<DMultiPolygon> polygons;
          if (corrProject.equidistant)
            polygons = SectorCreator4.getEqudistEnv(bufferedPolygon, corrProject);
          else
            polygons = SectorCreator4.getEdgesEnv(bufferedPolygon, corrProject);
          // Sector indices are assigned 0, 1, 2 and so on, in the order in which the sector
          // creator returns its polygons.
          int sectorIndex = 0;
          foreach (DMultiPolygon multiPolygon in polygons)
            sectorBases.Add(new CorrelSectorBase(sectorIndex++, multiPolygon));
          correlInfoList = correlator4.MultiPointCorrelate(processInfo, extents, sectorBases);
        }
        else
        {
          // In pair mode the sector creator builds master/slave sectors directly from the extents.
          List<CorrelSector> sectors = SectorCreator4.CreateSectors(processInfo, extents, corrProject);
          sectors.ForEach(e => disposer.Register<CorrelSector>(e));
          correlInfoList = correlator4.Correlate(processInfo, sectors);
        }
        // The tables are written to their files and disposed at once, so only the files on disk
        // remain.
        if (createOutputShapes)
        {
          FeatureTable valsTable;
          FeatureTable missingsTable;
          FeatureTable lines1;
          FeatureTable lines2;
          Correlator4.CreateOutputShapes(correlInfoList, correlator4.missings, corrProject, out valsTable, out missingsTable, out lines1, out lines2);
          valsTable?.Dispose();
          missingsTable?.Dispose();
          lines1?.Dispose();
          lines2?.Dispose();
        }
        return correlInfoList;
      }
    }
  }

  /// <summary>
  /// Builds extents and sectors from the given rasters and runs pair correlation. It returns null
  /// when either builder returns null, so callers must check the result before using it.
  /// </summary>
  public List<CorrelInfo> Correlate(
    ProcessInfo processInfo,
    List<EventualRaster> masterfiles,
    List<EventualRaster> slavefiles)
  {
    List<CorrelExtent> extents = ExtentCreator4.CreateExtents(processInfo, this.correlatorProject, masterfiles, slavefiles);
    if (extents == null)
      return null;
    List<CorrelSector> sectors = SectorCreator4.CreateSectors(processInfo, extents, this.correlatorProject);
    return sectors != null ? this.Correlate(processInfo, sectors) : null;
  }

  /// <summary>
  /// Runs pair correlation over the sectors. It opens the optional exclude layer and DEM, creates
  /// one CorrelRaster per distinct raster, optionally pre-correlates, then runs each correlSettings
  /// entry in turn on a worker pool. Later runs only revisit sectors that are still short of
  /// maxValPerSector and whose master has not been marked finished. Cancellation ends the runs
  /// early, but the points gathered so far are still returned, with missings and RMSE computed from
  /// them.
  /// </summary>
  public List<CorrelInfo> Correlate(ProcessInfo processInfo, List<CorrelSector> sectors)
  {
    Stopwatch stopwatch = Stopwatch.StartNew();
    processInfo.LogInfo("Version " + this.correlatorProject.version);
    // Point numbering restarts each call, so the first accepted point gets pointIx 1.
    Interlocked.Exchange(ref this.PointIndex, 0);
    Interlocked.Exchange(ref this.MultiPointIndex, 0);
    DMultiPolygon excludePolygon = null;
    SharedUsage<ManagedRasterLevels> excludeMaskUsage = null;
    SharedUsage<ManagedRasterLevels> demUsage = null;
    // This EnterLock is matched by the ExitLock in the outer finally.
    CurrentThread.EnterLock();
    try
    {
      // The exclude layer is first opened as a raster mask. Any exception makes the code read it
      // as a feature layer instead.
      if (!string.IsNullOrEmpty(this.correlatorProject.excludeLayer) && File.Exists(this.correlatorProject.excludeLayer))
      {
        try
        {
          excludeMaskUsage = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, this.correlatorProject.excludeLayer, ResamplingTypes.NearestNeighbour, NeverCreatePyramid.Instance);
        }
        catch
        {
          // The feature query is limited to the bounding box of all sector polygons, expressed in
          // the spatial reference of the first sector.
          Extent queryExtent = Extent.Empty;
          sectors.ForEach(sector =>
          {
            Extent sectorExtent = sector.polygon.Extent;
            ExtentExtensions.Include(ref queryExtent, ref sectorExtent);
          });
          FeatureTable featureTable = FeatureTableHelpers.OpenFeatureTableLoader(this.correlatorProject.excludeLayer).GetWithAdjustedFilterGeometry(new DEnvelope(queryExtent, sectors.FirstOrDefault<CorrelSector>()?.polygon.SpatRef)).OpenExisting(ProcessInfo.NoDialog, this.correlatorProject.spatialReference, null, null);
          List<DSinglePolygon> excludePolygons = new List<DSinglePolygon>();
          foreach (FeatureRow validFeature in featureTable.ValidFeatures)
          {
            // Only multipolygon geometries contribute. No exclude polygon is set when none are
            // found.
            if (validFeature.Geometry is DMultiPolygon geometry)
              excludePolygons.AddRange(geometry.Polygons);
          }
          featureTable.Dispose();
          if (excludePolygons.Count > 0)
            excludePolygon = new DMultiPolygon(excludePolygons.ToImmutableArray());
        }
      }
      List<CorrelInfo> points = new List<CorrelInfo>();
      if (!string.IsNullOrEmpty(this.correlatorProject.DEMfile) && File.Exists(this.correlatorProject.DEMfile))
        demUsage = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, this.correlatorProject.DEMfile, ResamplingTypes.NearestNeighbour, NeverCreatePyramid.Instance);
      // Keys are raster identities, so a raster that is master or slave in several sectors gets a
      // single CorrelRaster that all its pairs share. Band numbers in the sector are 1-based and
      // are turned into 0-based indices here.
      Dictionary<EventualRasterIdentity, CorrelRaster> eventualRasterIdentityMap = new Dictionary<EventualRasterIdentity, CorrelRaster>();
      List<CorrelSectorRasters> correlSectorRastersList = new List<CorrelSectorRasters>();
      try
      {
        using (processInfo.Pbc?.Create("Creating correlation pairs"))
        {
          foreach (CorrelSector sector in sectors.Where<CorrelSector>(s => s.polygon != null))
          {
            if (!eventualRasterIdentityMap.ContainsKey(new EventualRasterIdentity(sector.master)))
              eventualRasterIdentityMap.Add(new EventualRasterIdentity(sector.master), new CorrelRaster(sector.master.Get(), sector.m_uniqueN, sector.m_band - 1, this.correlatorProject.spatialReference, this.correlatorProject.ignore1A, this.correlatorProject.noDataValue, demUsage?.OfferShare(), this.correlatorProject.DEMisGeoidal));
            if (!eventualRasterIdentityMap.ContainsKey(new EventualRasterIdentity(sector.slave)))
              eventualRasterIdentityMap.Add(new EventualRasterIdentity(sector.slave), new CorrelRaster(sector.slave.Get(), sector.s_uniqueN, sector.s_band - 1, this.correlatorProject.spatialReference, this.correlatorProject.ignore1A, this.correlatorProject.noDataValue, demUsage?.OfferShare(), this.correlatorProject.DEMisGeoidal));
          }
          // In pair mode each non-null sector gets exactly one pair, and the false flag marks it
          // as not a multi-point reference sector.
          foreach (CorrelSector correlSector in sectors.Where<CorrelSector>(s => s.polygon != null))
          {
            DMultiPolygon polygon = correlSector.polygon;
            int ix = correlSector.SectorIx;
            // Both rasters are looked up by identity, so the pair refers to the shared
            // CorrelRaster built above.
            CorrelSectorRasterPair correlSectorRasterPair = new CorrelSectorRasterPair(polygon, ix, eventualRasterIdentityMap[new EventualRasterIdentity(correlSector.master)], eventualRasterIdentityMap[new EventualRasterIdentity(correlSector.slave)], this.correlatorProject);
            correlSectorRastersList.Add(new CorrelSectorRasters(correlSector, new List<CorrelSectorRasterPair>()
            {
              correlSectorRasterPair
            }, false));
          }
        }
        // One worker unless multiCore is set. Each worker owns its own kernel worker and its own
        // readonly copies of the DEM and the exclude mask.
        int workerCount = 1;
        if (this.correlatorProject.multiCore)
          workerCount = ApplicationInfo.WorkerThreadCount;
        ThreadLock threadLock1;
        // Pre-correlation runs once over all sectors before the correlation runs. It sets
        // preShiftX, preShiftY and hasPreShift on each pair, and correlateSector may skip pairs
        // where it failed.
        if (this.correlatorProject.preCorrelation)
        {
          threadLock1 = CurrentThread.CreateLock();
          try
          {
            using (IProgressBar progressBar = processInfo.Pbc?.Create("PreCorrelation"))
            {
              // Pre-correlation progress counts sectors, and its found-point total starts at 0.
              Correlator4.CorrelateProgress correlateProgress = new Correlator4.CorrelateProgress(progressBar, correlSectorRastersList.Count, 0);
              Correlator4.PreCorrelateWorker[] correlateWorkers = new Correlator4.PreCorrelateWorker[workerCount];
              LockObject lockObject = new LockObject();
              try
              {
                for (int index = 0; index < workerCount; ++index)
                  correlateWorkers[index] = new Correlator4.PreCorrelateWorker(processInfo, correlateProgress, this, this.correlatorProject.preCorrelSettings, excludeMaskUsage?.Resource.GetFullRaster(), excludePolygon, lockObject);
                ItemWorkerWaiter<CorrelSectorRasters> itemWorkerWaiter = new ItemWorkerWaiter<CorrelSectorRasters>(correlateWorkers);
                // Items are queued one at a time, with cancellation checked after each.
                // WaitForAllToFinish blocks until every queued item is done.
                foreach (CorrelSectorRasters entry in correlSectorRastersList)
                {
                  itemWorkerWaiter.RunWorkItem(entry, false);
                  processInfo.ThrowIfCancellationRequested();
                }
                itemWorkerWaiter.WaitForAllToFinish();
              }
              finally
              {
                foreach (Correlator4.PreCorrelateWorker preCorrelateWorker in correlateWorkers)
                  preCorrelateWorker?.Dispose();
              }
            }
          }
          finally
          {
            ((IDisposable) threadLock1)?.Dispose();
          }
        }
        // Masters whose sectors mostly succeeded are collected here and excluded from later runs.
        UniqueList<object> finishedMasters = new UniqueList<object>();
        using (IProgressBar runsProgressBar = processInfo.Pbc?.Create("Correlation runs"))
        {
          int totalFoundPoints = 0;
          for (int runIndex = 0; runIndex < this.correlatorProject.correlSettings.Count; ++runIndex)
          {
            runsProgressBar?.SetStatus("Correlation run " + (runIndex + 1).ToString() + " of " + this.correlatorProject.correlSettings.Count.ToString());
            runsProgressBar?.SetProgress(runIndex / (double) this.correlatorProject.correlSettings.Count);
            processInfo.LogInfo("Correlation run " + (runIndex + 1).ToString() + " of " + this.correlatorProject.correlSettings.Count.ToString());
            // The first run visits every sector. Later runs visit only sectors below
            // maxValPerSector whose master is not in finishedMasters.
            List<CorrelSectorRasters> entries = correlSectorRastersList;
            if (runIndex > 0)
            {
              entries = correlSectorRastersList.Where<CorrelSectorRasters>(cs => cs.valuablesCount < this.correlatorProject.maxValPerSector && !finishedMasters.Contains(cs.MasterRaster)).ToList<CorrelSectorRasters>();
              // Cached correlation results on each pair are keyed only by the pre-correlation flag
              // and the positions. They are therefore cleared whenever the filter or search size
              // changes from the previous run; with equal sizes the cache carries over.
              if (this.correlatorProject.correlSettings[runIndex].Filtersize != this.correlatorProject.correlSettings[runIndex - 1].Filtersize || this.correlatorProject.correlSettings[runIndex].SearchsizeX != this.correlatorProject.correlSettings[runIndex - 1].SearchsizeX || this.correlatorProject.correlSettings[runIndex].SearchsizeY != this.correlatorProject.correlSettings[runIndex - 1].SearchsizeY)
                entries.ForEach(se => se.correlSectorRasterPairs.ForEach(p => p.Correlations.Clear()));
            }
            ThreadLock threadLock = CurrentThread.CreateLock();
            try
            {
              using (IProgressBar progressBar = processInfo.Pbc?.Create("Correlating Sectors"))
              {
                // The progress object starts from the points found in earlier runs, so its status
                // text shows a running total.
                Correlator4.CorrelateProgress correlateProgress = new Correlator4.CorrelateProgress(progressBar, entries.Count, totalFoundPoints);
                Correlator4.CorrelateWorker[] correlateWorkers = new Correlator4.CorrelateWorker[workerCount];
                LockObject lockObject = new LockObject();
                for (int index = 0; index < workerCount; ++index)
                  correlateWorkers[index] = new Correlator4.CorrelateWorker(processInfo, correlateProgress, this, runIndex, excludeMaskUsage?.Resource.GetFullRaster(), excludePolygon, points, demUsage?.Resource.GetFullRaster(), lockObject);
                ItemWorkerWaiter<CorrelSectorRasters> itemWorkerWaiter = new ItemWorkerWaiter<CorrelSectorRasters>(correlateWorkers);
                try
                {
                  foreach (CorrelSectorRasters entry in entries)
                  {
                    itemWorkerWaiter.RunWorkItem(entry, false);
                    processInfo.ThrowIfCancellationRequested();
                  }
                }
                finally
                {
                  // Waiting in finally ensures that no worker still touches sector data when the
                  // workers are disposed or when a cancellation exception leaves the loop.
                  itemWorkerWaiter.WaitForAllToFinish();
                  foreach (Correlator4.CorrelateWorker correlateWorker in correlateWorkers)
                    correlateWorker?.Dispose();
                  // The running total is taken from the progress object even when the run was
                  // canceled.
                  totalFoundPoints = correlateProgress.TotalFoundPoints;
                }
              }
            }
            finally
            {
              ((IDisposable) threadLock)?.Dispose();
            }
            // With minSuccesRate below 1, a master counts as finished once the share of its
            // sectors in this run that reached maxValPerSector is at least that rate. For example,
            // 3 full sectors out of 4 gives 0.75, which finishes the master for a rate of 0.7 but
            // not for 0.8.
            if (this.correlatorProject.minSuccesRate < 1.0)
            {
              Dictionary<object, Correlator4.MasterCount> countsByMaster = new Dictionary<object, Correlator4.MasterCount>();
              foreach (CorrelSectorRasters correlSectorRasters in entries)
              {
                Correlator4.MasterCount masterCount;
                if (!countsByMaster.TryGetValue(correlSectorRasters.MasterRaster, out masterCount))
                {
                  masterCount = new Correlator4.MasterCount();
                  countsByMaster.Add(correlSectorRasters.MasterRaster, masterCount);
                }
                if (correlSectorRasters.valuablesCount >= this.correlatorProject.maxValPerSector)
                  ++masterCount.SuccessCount;
                ++masterCount.TotalCount;
              }
              foreach (KeyValuePair<object, Correlator4.MasterCount> keyValuePair in countsByMaster)
              {
                if (keyValuePair.Value.SuccessCount / (double) keyValuePair.Value.TotalCount >= this.correlatorProject.minSuccesRate)
                  finishedMasters.Add(keyValuePair.Key);
              }
            }
          }
        }
      }
      catch (OperationCanceledException)
      {
        // Cancellation is absorbed here. The code below still builds missings, computes RMSE and
        // returns the partial point list.
        processInfo.LogInfo("User canceled");
      }
      finally
      {
        // After all runs, including on cancellation or error, every pair is unloaded with both
        // flags false and the shared CorrelRasters are disposed.
        foreach (CorrelSectorRasters correlSectorRasters in correlSectorRastersList)
        {
          foreach (CorrelSectorRasterPair correlSectorRasterPair in correlSectorRasters.correlSectorRasterPairs)
            correlSectorRasterPair.UnLoad(false, false);
        }
        foreach (CorrelRaster correlRaster in eventualRasterIdentityMap.Values)
          correlRaster.Dispose();
      }
      // Sectors still short of maxValPerSector become missings, including those never visited
      // because of cancellation.
      List<CorrelSectorBase> correlSectorBaseList = new List<CorrelSectorBase>();
      foreach (CorrelSectorRasters correlSectorRasters in correlSectorRastersList)
      {
        if (correlSectorRasters.valuablesCount < this.correlatorProject.maxValPerSector)
          correlSectorBaseList.Add(correlSectorRasters.sector);
      }
      this.missings = correlSectorBaseList.ToArray();
      // With no points, getRMSE divides 0 by 0, so all three RMSE values become NaN.
      Correlator4.getRMSE(points, out this.RMSEX, out this.RMSEY, out this.RMSER);
      processInfo.LogInfo("Finished Correlation, RMSE x: " + this.RMSEX.ToString() + " RMSE y: " + this.RMSEY.ToString() + " RMSE r: " + this.RMSER.ToString());
      // Co-registration uses all accepted points. It is skipped on cancellation, when coReg is
      // off, or when no point was found.
      if (points.Count > 0 && this.correlatorProject.coReg && !processInfo.Canceled)
      {
        processInfo.LogInfo("Starting CoReg");
        CoRegHelper.CoReg(processInfo, points, this.correlatorProject.outputFolder, this.correlatorProject.coRegMasterToSlave, this.correlatorProject.coRegKeepResolution, this.correlatorProject.coRegPointCoordTansformType, this.correlatorProject.coRegResamplingType, this.correlatorProject.multiCore);
        processInfo.LogInfo("Finished CoReg");
      }
      return points;
    }
    finally
    {
      // The shared DEM and mask usages are released only here, after every worker copy made from
      // them has been disposed.
      demUsage?.Dispose();
      excludeMaskUsage?.Dispose();
      CurrentThread.ExitLock();
      processInfo.LogInfo($"Duration: {stopwatch.ElapsedMilliseconds} ms");
    }
  }

  /// <summary>
  /// Correlates one sector in pair mode for a given run. It loads each pair's data and tries the
  /// candidate points from sortPoints in array order. A successful result is accepted when it
  /// passes the shift, RMSE, correlation and optional height checks. Accepted results are numbered,
  /// stored on the sector and appended to the shared points list at the end. The loop stops as soon
  /// as the sector reaches maxValPerSector or processing is canceled.
  /// </summary>
  private void correlateSector(
    ProcessInfo processInfo,
    CorrelSectorRasters correlSector,
    int runIndex,
    DataRaster dem,
    ICoordTransform toDemTransform,
    ICoordTransform toWgs84Transform,
    List<CorrelInfo> points,
    DataRaster excludeMask,
    ICoordTransform toExcludeMaskTransform,
    DMultiPolygon excludePolygon,
    CorrelateKernelWorker worker)
  {
    CorrelSettings correlSetting = this.correlatorProject.correlSettings[runIndex];
    // newdata is passed to Load and as the first flag of UnLoad. It is true only when data is kept
    // in memory and either pre-correlation is on or more than one run exists.
    bool newdata = this.correlatorProject.keepDataInMemory && (this.correlatorProject.preCorrelation || this.correlatorProject.correlSettings.Count > 1);
    // data is true only when a next run exists with the same filter size and search sizes. That is
    // also the condition under which cached correlations survive into that run.
    bool data = this.correlatorProject.keepDataInMemory && runIndex + 1 < this.correlatorProject.correlSettings.Count && this.correlatorProject.correlSettings[runIndex].Filtersize == this.correlatorProject.correlSettings[runIndex + 1].Filtersize && this.correlatorProject.correlSettings[runIndex].SearchsizeX == this.correlatorProject.correlSettings[runIndex + 1].SearchsizeX && this.correlatorProject.correlSettings[runIndex].SearchsizeY == this.correlatorProject.correlSettings[runIndex + 1].SearchsizeY;
    // A sector already full from an earlier run is left untouched.
    if (correlSector.valuablesCount >= this.correlatorProject.maxValPerSector)
      return;
    foreach (CorrelSectorRasterPair sectorRasterPair in correlSector.correlSectorRasterPairs)
    {
      // With skipOnPreCorrelFail, a pair whose pre-correlation found nothing ends the whole sector
      // for this run, not just that pair.
      if (this.correlatorProject.preCorrelation && this.correlatorProject.skipOnPreCorrelFail && !sectorRasterPair.hasPreShift)
      {
        processInfo.LogInfo("Skipping " + sectorRasterPair + " because of failed preCorrelation");
        return;
      }
      sectorRasterPair.Load(processInfo, false, newdata);
      try
      {
        // writeChips stores the loaded master and slave rasters as .img files under the output
        // folder's tmp path, named with the m_ and s_ prefixes and the sector index.
        if (this.correlatorProject.writeChips)
        {
          processInfo.LogInfo("Start writing chips for sector " + sectorRasterPair);
          RasterCreator.CreateCopy(ProcessInfo.NoDialog, sectorRasterPair.masterCorrelSectorRaster.RasterData, FileHelpers.getFreeFilePath(this.correlatorProject.outputFolder + "tmp", "m_" + correlSector.sector.SectorIx.ToString() + "_0", ".img", true), RasterCreationOptions.Optimal).Dispose();
          RasterCreator.CreateCopy(ProcessInfo.NoDialog, sectorRasterPair.slaveCorrelSectorRaster.RasterData, FileHelpers.getFreeFilePath(this.correlatorProject.outputFolder + "tmp", "s_" + correlSector.sector.SectorIx.ToString() + "_0", ".img", true), RasterCreationOptions.Optimal).Dispose();
          processInfo.LogInfo("End writing chips for sector " + sectorRasterPair);
        }
        CorrelPoint[] correlPointArray = Correlator4.sortPoints(processInfo, correlSector.sector.polygon, sectorRasterPair, excludeMask, toExcludeMaskTransform, excludePolygon, correlSetting, dem, toDemTransform);
        processInfo.LogInfo("Start Correlating sector " + sectorRasterPair);
        processInfo.LogInfo("Using " + worker.Name);
        CorrelInfo bestInfo = null;
        List<CorrelInfo> correlInfoValList = new List<CorrelInfo>();
        // remaining is the number of points the sector may still take; for example,
        // maxValPerSector 10 with 7 already found gives 3.
        int remaining = this.correlatorProject.maxValPerSector - correlSector.valuablesCount;
        for (int index = 0; index < correlPointArray.Length && !processInfo.Canceled && correlSector.valuablesCount < this.correlatorProject.maxValPerSector; ++index)
        {
          if (!processInfo.Canceled && correlSector.valuablesCount < this.correlatorProject.maxValPerSector)
          {
            CorrelInfo correlInfo = Correlator4.doCorrelations(processInfo, sectorRasterPair, correlPointArray[index], correlSetting, worker);
            // The result is judged under the thread lock because valuables, valuablesCount, the
            // point counters and the log order are shared with other workers.
            using (CurrentThread.CreateLock())
            {
              // Unsuccessful kernel results are logged only with completeLog, and they never
              // become the best candidate.
              if (correlInfo.correlResult != CorrelResultType.Successful)
              {
                if (this.correlatorProject.completeLog)
                  processInfo.LogInfo("Point=" + index.ToString() + " " + correlInfo.correlResult.ToString() + " for " + sectorRasterPair);
              }
              else
              {
                // Acceptance needs shiftdiff below MaxShiftDif, RMSEr below twice MaxShiftDif, and
                // meanCC above 0.3. With MaxShiftDif 1, a result with shiftdiff 0.8, RMSEr 1.5 and
                // meanCC 0.5 passes, while one with RMSEr 2.1 fails.
                bool valid = correlInfo.shiftdiff < (double) correlSetting.MaxShiftDif && correlInfo.RMSEr < (double) correlSetting.MaxShiftDif * 2.0 && correlInfo.meanCC > 0.3;
                // With a DEM, the slave position is moved into the DEM's reference system when a
                // transform exists. deltaH and slaveHeight are then read from the first DEM band
                // over DeltaHSize.
                if (valid && dem != null)
                {
                  DVector2 demPosition = correlInfo.slaveMapCoord.Vec2;
                  if (toDemTransform != null)
                    demPosition = toDemTransform.Transform(demPosition);
                  using (IBandPixels demPixels = dem[0].GetPixels())
                    correlInfo.correlPoint.deltaH = RasterAlgorithms.GetDeltaH(demPosition, correlSetting.DeltaHSize, demPixels, out correlInfo.slaveHeight);
                  // For a geoidal DEM, the height is converted to an ellipsoidal one at the
                  // point's WGS84 position, using the WGS84 transform when one exists.
                  if (this.correlatorProject.DEMisGeoidal)
                  {
                    DVector2 wgs84Position = correlInfo.slaveMapCoord.Vec2;
                    if (toWgs84Transform != null)
                      wgs84Position = toWgs84Transform.Transform(wgs84Position);
                    correlInfo.slaveHeight = GeoidHelpers.GeoidToEllipsoid(new DVector3(wgs84Position.X, wgs84Position.Y, correlInfo.slaveHeight)).Z;
                  }
                  // The DEM result replaces the earlier verdict: a point that passes all shift
                  // checks is still rejected when deltaH exceeds MaxDeltaH.
                  valid = correlInfo.correlPoint.deltaH <= (double) correlSetting.MaxDeltaH;
                }
                if (valid)
                {
                  // Numbers come from the shared counters, so they are unique across all sectors
                  // of this call but not ordered by sector.
                  correlInfo.sectorIx = correlSector.sector.SectorIx;
                  correlInfo.pointIx = Interlocked.Increment(ref this.PointIndex);
                  correlInfo.multiPointIx = Interlocked.Increment(ref this.MultiPointIndex);
                  correlSector.valuables.Add(correlInfo);
                  Interlocked.Increment(ref correlSector.valuablesCount);
                  processInfo.LogInfo("found val at Point=" + index.ToString() + " shiftDiff=" + correlInfo.shiftdiff.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString() + " deltaH=" + correlInfo.correlPoint.deltaH.ToString());
                  correlInfoValList.Add(correlInfo);
                }
                else
                {
                  // The rejected success with the lowest shiftdiff is kept only so it can be
                  // reported in the log when the sector stays short.
                  if (bestInfo == null || correlInfo.shiftdiff < bestInfo.shiftdiff)
                    bestInfo = correlInfo;
                  if (this.correlatorProject.completeLog)
                    processInfo.LogInfo("Point=" + index.ToString() + " shiftDiff=" + correlInfo.shiftdiff.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString() + " deltaH=" + correlInfo.correlPoint.deltaH.ToString());
                }
              }
            }
          }
        }
        using (CurrentThread.CreateLock())
        {
          // If the count ended above the limit, only the remaining results with the smallest
          // shiftdiff are published and the count is clamped to maxValPerSector. Otherwise all
          // accepted results of this pair are appended.
          if (correlSector.valuablesCount > this.correlatorProject.maxValPerSector)
          {
            points.AddRange(correlInfoValList.OrderBy<CorrelInfo, double>(p => p.shiftdiff).Take<CorrelInfo>(remaining));
            correlSector.valuablesCount = this.correlatorProject.maxValPerSector;
          }
          else
            points.AddRange(correlInfoValList);
          if (correlSector.valuablesCount < this.correlatorProject.maxValPerSector)
          {
            if (bestInfo != null)
              processInfo.LogInfo("---> NOT enough vals found, best was shiftDiff=" + bestInfo.shiftdiff.ToString() + " xshift=" + bestInfo.xshift.ToString() + " yshift=" + bestInfo.yshift.ToString() + " RMSEr=" + bestInfo.RMSEr.ToString() + " meanCC=" + bestInfo.meanCC.ToString());
            else
              processInfo.LogInfo("---> NOT enough vals found");
          }
          processInfo.LogInfo("End Correlating sector " + sectorRasterPair + ", " + correlSector.valuablesCount.ToString() + " vals found.");
        }
      }
      finally
      {
        // The first flag keeps loaded data when newdata is set. The second is set only when the
        // next run reuses the same kernel sizes and the sector still needs points.
        sectorRasterPair.UnLoad(newdata, data && correlSector.valuablesCount < this.correlatorProject.maxValPerSector);
      }
      // A cancellation raised after each pair propagates to the worker waiter and then to the
      // catch in the calling method.
      processInfo.ThrowIfCancellationRequested();
    }
  }

  /// <summary>
  /// Multi-point variant of Correlate: each sector is matched against several rasters at once, and
  /// only points that correlate on every pair of the sector are kept. Rasters come straight from
  /// the extents and are split by whether their status is below 2. Each sector gets a list of pairs
  /// that share one master. Setting multiPoints on the project makes every CorrelateWorker route
  /// sectors to multiPointCorrelateSector.
  /// </summary>
  public List<CorrelInfo> MultiPointCorrelate(
    ProcessInfo processInfo,
    List<CorrelExtent> extents,
    List<CorrelSectorBase> sectors)
  {
    Stopwatch stopwatch = Stopwatch.StartNew();
    this.correlatorProject.multiPoints = true;
    Interlocked.Exchange(ref this.PointIndex, 0);
    Interlocked.Exchange(ref this.MultiPointIndex, 0);
    DMultiPolygon excludePolygon = null;
    SharedUsage<ManagedRasterLevels> excludeMaskUsage = null;
    SharedUsage<ManagedRasterLevels> demUsage = null;
    CurrentThread.EnterLock();
    try
    {
      if (!string.IsNullOrEmpty(this.correlatorProject.excludeLayer) && File.Exists(this.correlatorProject.excludeLayer))
      {
        try
        {
          excludeMaskUsage = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, this.correlatorProject.excludeLayer, ResamplingTypes.NearestNeighbour, NeverCreatePyramid.Instance);
        }
        catch
        {
          Extent queryExtent = Extent.Empty;
          sectors.ForEach(sector =>
          {
            Extent sectorExtent = sector.polygon.Extent;
            ExtentExtensions.Include(ref queryExtent, ref sectorExtent);
          });
          FeatureTable featureTable = FeatureTableHelpers.OpenFeatureTableLoader(this.correlatorProject.excludeLayer).GetWithAdjustedFilterGeometry(new DEnvelope(queryExtent, sectors.FirstOrDefault<CorrelSectorBase>()?.polygon.SpatRef)).OpenExisting(ProcessInfo.NoDialog, this.correlatorProject.spatialReference, null, null);
          List<DSinglePolygon> excludePolygons = new List<DSinglePolygon>();
          foreach (FeatureRow validFeature in featureTable.ValidFeatures)
          {
            if (validFeature.Geometry is DMultiPolygon geometry)
              excludePolygons.AddRange(geometry.Polygons);
          }
          featureTable.Dispose();
          if (excludePolygons.Count > 0)
            excludePolygon = new DMultiPolygon(excludePolygons.ToImmutableArray());
        }
      }
      List<CorrelInfo> points = new List<CorrelInfo>();
      if (!string.IsNullOrEmpty(this.correlatorProject.DEMfile) && File.Exists(this.correlatorProject.DEMfile))
        demUsage = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, this.correlatorProject.DEMfile, ResamplingTypes.NearestNeighbour, NeverCreatePyramid.Instance);
      // Each extent gets its own CorrelRaster, unlike pair mode, where rasters are shared by
      // identity. Both lists are disposed in the finally below.
      List<(CorrelRaster, DMultiPolygon)> readyRasters = new List<(CorrelRaster, DMultiPolygon)>();
      List<(CorrelRaster, DMultiPolygon)> initializingRasters = new List<(CorrelRaster, DMultiPolygon)>();
      // Extents without a polygon are skipped and get no raster.
      foreach (CorrelExtent extent in extents.Where<CorrelExtent>(e => e.polygon != null))
      {
        (CorrelRaster, DMultiPolygon) rasterAndPolygon = (new CorrelRaster(extent.raster.Get(), extent.uniqueN, extent.band - 1, this.correlatorProject.spatialReference, this.correlatorProject.ignore1A, this.correlatorProject.noDataValue, demUsage?.OfferShare(), this.correlatorProject.DEMisGeoidal), extent.polygon);
        if (extent.status < 2)
          readyRasters.Add(rasterAndPolygon);
        else
          initializingRasters.Add(rasterAndPolygon);
      }
      List<CorrelSectorRasters> correlSectorRastersList = new List<CorrelSectorRasters>();
      try
      {
        using (processInfo.Pbc?.Create("Creating correlation pairs"))
        {
          foreach (CorrelSectorBase sector in sectors)
          {
            if (sector.polygon != null)
            {
              DMultiPolygon polygon = sector.polygon;
              double maxOverlapArea = 0.0;
              List<CorrelRaster> correlRasterList = new List<CorrelRaster>();
              CorrelRaster bestRaster = null;
              int sectorIx = sector.SectorIx;
              // Every raster with a status below 2 whose polygon overlaps the sector becomes a
              // candidate for matching.
              foreach ((CorrelRaster, DMultiPolygon) rasterAndPolygon in readyRasters)
              {
                if (GeometryOperator.Overlaps(rasterAndPolygon.Item2, sector.polygon))
                  correlRasterList.Add(rasterAndPolygon.Item1);
              }
              // Among the rasters with status 2 or more, only the one with the largest
              // bounding-box overlap with the sector is kept; ties keep the first one found.
              foreach ((CorrelRaster, DMultiPolygon) rasterAndPolygon in initializingRasters)
              {
                Extent rasterExtent = rasterAndPolygon.Item2.Extent;
                Extent sectorExtent = sector.polygon.Extent;
                Extent overlap = Extent.Intersect(ref rasterExtent, ref sectorExtent);
                if (!overlap.isEmpty && overlap.Width * overlap.Height > maxOverlapArea)
                {
                  bestRaster = rasterAndPolygon.Item1;
                  maxOverlapArea = overlap.Width * overlap.Height;
                }
              }
              // When such a raster exists, the first overlapping raster is the master of all
              // pairs: one reference pair to that raster, then pairs to every other overlapping
              // raster. For overlapping rasters A, B and C and best raster D, the pairs are A–D,
              // A–B and A–C, and the sector is flagged as a reference sector.
              if (bestRaster != null && correlRasterList.Count > 0)
              {
                List<CorrelSectorRasterPair> correlSectorRasterPairList = new List<CorrelSectorRasterPair>();
                CorrelSectorRasterPair referencePair = new CorrelSectorRasterPair(polygon, sectorIx, correlRasterList[0], bestRaster, this.correlatorProject);
                correlSectorRasterPairList.Add(referencePair);
                foreach (CorrelRaster correlRaster in correlRasterList)
                {
                  if (correlRaster != referencePair.masterRaster)
                  {
                    CorrelSectorRasterPair pair = new CorrelSectorRasterPair(polygon, sectorIx, referencePair.masterRaster, correlRaster, this.correlatorProject);
                    correlSectorRasterPairList.Add(pair);
                  }
                }
                correlSectorRastersList.Add(new CorrelSectorRasters(sector, correlSectorRasterPairList, true));
              }
              else if (correlRasterList.Count > 1)
              {
                // Without such a raster, a sector needs at least two overlapping rasters; the
                // first is paired with each of the others, and the sector is not a reference
                // sector. Sectors meeting neither condition get no entry, so they are neither
                // correlated nor listed in missings.
                List<CorrelSectorRasterPair> correlSectorRasterPairList = new List<CorrelSectorRasterPair>();
                for (int index = 1; index < correlRasterList.Count; ++index)
                {
                  CorrelSectorRasterPair correlSectorRasterPair = new CorrelSectorRasterPair(polygon, sectorIx, correlRasterList[0], correlRasterList[index], this.correlatorProject);
                  correlSectorRasterPairList.Add(correlSectorRasterPair);
                }
                correlSectorRastersList.Add(new CorrelSectorRasters(sector, correlSectorRasterPairList, false));
              }
            }
          }
        }
        int workerCount = 1;
        if (this.correlatorProject.multiCore)
          workerCount = ApplicationInfo.WorkerThreadCount;
        ThreadLock threadLock1;
        if (this.correlatorProject.preCorrelation)
        {
          threadLock1 = CurrentThread.CreateLock();
          try
          {
            using (IProgressBar progressBar = processInfo.Pbc?.Create("PreCorrelation"))
            {
              Correlator4.CorrelateProgress correlateProgress = new Correlator4.CorrelateProgress(progressBar, correlSectorRastersList.Count, 0);
              Correlator4.PreCorrelateWorker[] correlateWorkers = new Correlator4.PreCorrelateWorker[workerCount];
              LockObject lockObject = new LockObject();
              for (int index = 0; index < workerCount; ++index)
                correlateWorkers[index] = new Correlator4.PreCorrelateWorker(processInfo, correlateProgress, this, this.correlatorProject.preCorrelSettings, excludeMaskUsage?.Resource.GetFullRaster(), excludePolygon, lockObject);
              ItemWorkerWaiter<CorrelSectorRasters> itemWorkerWaiter = new ItemWorkerWaiter<CorrelSectorRasters>(correlateWorkers);
              try
              {
                foreach (CorrelSectorRasters entry in correlSectorRastersList)
                {
                  itemWorkerWaiter.RunWorkItem(entry, false);
                  processInfo.ThrowIfCancellationRequested();
                }
              }
              finally
              {
                itemWorkerWaiter.WaitForAllToFinish();
                foreach (Correlator4.PreCorrelateWorker preCorrelateWorker in correlateWorkers)
                  preCorrelateWorker?.Dispose();
              }
            }
          }
          finally
          {
            ((IDisposable) threadLock1)?.Dispose();
          }
        }
        UniqueList<object> finishedMasters = new UniqueList<object>();
        using (IProgressBar runsProgressBar = processInfo.Pbc?.Create("Correlation runs"))
        {
          int totalFoundPoints = 0;
          for (int runIndex = 0; runIndex < this.correlatorProject.correlSettings.Count; ++runIndex)
          {
            runsProgressBar?.SetStatus("Correlation run " + (runIndex + 1).ToString() + " of " + this.correlatorProject.correlSettings.Count.ToString());
            runsProgressBar?.SetProgress(runIndex / (double) this.correlatorProject.correlSettings.Count);
            processInfo.LogInfo("Correlation run " + (runIndex + 1).ToString() + " of " + this.correlatorProject.correlSettings.Count.ToString());
            List<CorrelSectorRasters> entries = correlSectorRastersList;
            // Later runs only revisit sectors below maxValPerSector whose master is not yet in
            // finishedMasters.
            if (runIndex > 0)
              entries = correlSectorRastersList.Where<CorrelSectorRasters>(cs => cs.valuablesCount < this.correlatorProject.maxValPerSector && !finishedMasters.Contains(cs.MasterRaster)).ToList<CorrelSectorRasters>();
            ThreadLock threadLock = CurrentThread.CreateLock();
            try
            {
              using (IProgressBar progressBar = processInfo.Pbc?.Create("Correlating Sectors"))
              {
                Correlator4.CorrelateProgress correlateProgress = new Correlator4.CorrelateProgress(progressBar, entries.Count, totalFoundPoints);
                Correlator4.CorrelateWorker[] correlateWorkers = new Correlator4.CorrelateWorker[workerCount];
                LockObject lockObject = new LockObject();
                for (int index = 0; index < workerCount; ++index)
                  correlateWorkers[index] = new Correlator4.CorrelateWorker(processInfo, correlateProgress, this, runIndex, excludeMaskUsage?.Resource.GetFullRaster(), excludePolygon, points, demUsage?.Resource.GetFullRaster(), lockObject);
                ItemWorkerWaiter<CorrelSectorRasters> itemWorkerWaiter = new ItemWorkerWaiter<CorrelSectorRasters>(correlateWorkers);
                try
                {
                  foreach (CorrelSectorRasters entry in entries)
                  {
                    itemWorkerWaiter.RunWorkItem(entry, false);
                    processInfo.ThrowIfCancellationRequested();
                  }
                }
                finally
                {
                  itemWorkerWaiter.WaitForAllToFinish();
                  foreach (Correlator4.CorrelateWorker correlateWorker in correlateWorkers)
                    correlateWorker?.Dispose();
                  totalFoundPoints = correlateProgress.TotalFoundPoints;
                }
              }
            }
            finally
            {
              ((IDisposable) threadLock)?.Dispose();
            }
            if (this.correlatorProject.minSuccesRate < 1.0)
            {
              Dictionary<object, Correlator4.MasterCount> countsByMaster = new Dictionary<object, Correlator4.MasterCount>();
              foreach (CorrelSectorRasters correlSectorRasters in entries)
              {
                Correlator4.MasterCount masterCount;
                if (!countsByMaster.TryGetValue(correlSectorRasters.MasterRaster, out masterCount))
                {
                  masterCount = new Correlator4.MasterCount();
                  countsByMaster.Add(correlSectorRasters.MasterRaster, masterCount);
                }
                if (correlSectorRasters.valuablesCount >= this.correlatorProject.maxValPerSector)
                  ++masterCount.SuccessCount;
                ++masterCount.TotalCount;
              }
              foreach (KeyValuePair<object, Correlator4.MasterCount> keyValuePair in countsByMaster)
              {
                if (keyValuePair.Value.SuccessCount / (double) keyValuePair.Value.TotalCount >= this.correlatorProject.minSuccesRate)
                  finishedMasters.Add(keyValuePair.Key);
              }
            }
          }
        }
      }
      catch (OperationCanceledException)
      {
        processInfo.LogInfo("User canceled");
      }
      finally
      {
        foreach (CorrelSectorRasters correlSectorRasters in correlSectorRastersList)
        {
          foreach (CorrelSectorRasterPair correlSectorRasterPair in correlSectorRasters.correlSectorRasterPairs)
            correlSectorRasterPair.UnLoad(false, false);
        }
        // Both raster lists are disposed here, after all pairs using them have been unloaded.
        readyRasters.ForEach(m => m.Item1.Dispose());
        initializingRasters.ForEach(m => m.Item1.Dispose());
      }
      List<CorrelSectorBase> correlSectorBaseList = new List<CorrelSectorBase>();
      foreach (CorrelSectorRasters correlSectorRasters in correlSectorRastersList)
      {
        if (correlSectorRasters.valuablesCount < this.correlatorProject.maxValPerSector)
          correlSectorBaseList.Add(correlSectorRasters.sector);
      }
      this.missings = correlSectorBaseList.ToArray();
      // No co-registration step follows in this mode; the points are returned once RMSE is
      // computed.
      Correlator4.getRMSE(points, out this.RMSEX, out this.RMSEY, out this.RMSER);
      return points;
    }
    finally
    {
      demUsage?.Dispose();
      excludeMaskUsage?.Dispose();
      CurrentThread.ExitLock();
      processInfo.LogInfo($"Duration: {stopwatch.ElapsedMilliseconds} ms");
    }
  }

  /// <summary>
  /// Correlates one multi-point sector for a run. The first pair drives the search: each candidate
  /// point from sortPoints is correlated on it, and when the result passes the checks the same
  /// point is correlated on every other pair. Only when all pairs pass is the group recorded, with
  /// one shared multiPointIx. valuablesCount grows by one per group, not per pair.
  /// </summary>
  private void multiPointCorrelateSector(
    ProcessInfo processInfo,
    CorrelSectorRasters correlSector,
    int runIndex,
    DataRaster dem,
    ICoordTransform toDemTransform,
    ICoordTransform toWgs84Transform,
    List<CorrelInfo> points,
    DataRaster excludeMask,
    ICoordTransform toExcludeMaskTransform,
    DMultiPolygon excludePolygon,
    CorrelateKernelWorker worker)
  {
    CorrelSettings correlSetting = this.correlatorProject.correlSettings[runIndex];
    bool newdata = this.correlatorProject.keepDataInMemory && (this.correlatorProject.preCorrelation || this.correlatorProject.correlSettings.Count > 1);
    bool data = this.correlatorProject.keepDataInMemory && runIndex + 1 < this.correlatorProject.correlSettings.Count && this.correlatorProject.correlSettings[runIndex].Filtersize == this.correlatorProject.correlSettings[runIndex + 1].Filtersize && this.correlatorProject.correlSettings[runIndex].SearchsizeX == this.correlatorProject.correlSettings[runIndex + 1].SearchsizeX && this.correlatorProject.correlSettings[runIndex].SearchsizeY == this.correlatorProject.correlSettings[runIndex + 1].SearchsizeY;
    if (correlSector.valuablesCount >= this.correlatorProject.maxValPerSector)
      return;
    // All pairs are checked for failed pre-correlation before any data is loaded, so one failed
    // pair skips the whole sector.
    foreach (CorrelSectorRasterPair sectorRasterPair in correlSector.correlSectorRasterPairs)
    {
      if (this.correlatorProject.preCorrelation && this.correlatorProject.skipOnPreCorrelFail && !sectorRasterPair.hasPreShift)
      {
        processInfo.LogInfo("Skipping sector " + correlSector.sector.SectorIx.ToString() + " because of failed preCorrelation");
        return;
      }
    }
    // Every pair is loaded up front because each accepted point is correlated on all of them.
    foreach (CorrelSectorRasterPair sectorRasterPair in correlSector.correlSectorRasterPairs)
    {
      sectorRasterPair.Load(processInfo, false, newdata);
      if (this.correlatorProject.writeChips)
      {
        processInfo.LogInfo("Start writing chips for sector " + sectorRasterPair);
        RasterCreator.CreateCopy(ProcessInfo.NoDialog, sectorRasterPair.masterCorrelSectorRaster.RasterData, FileHelpers.getFreeFilePath(this.correlatorProject.outputFolder + "tmp", "m_" + correlSector.sector.SectorIx.ToString() + "_0", ".img", true), RasterCreationOptions.Optimal).Dispose();
        RasterCreator.CreateCopy(ProcessInfo.NoDialog, sectorRasterPair.slaveCorrelSectorRaster.RasterData, FileHelpers.getFreeFilePath(this.correlatorProject.outputFolder + "tmp", "s_" + correlSector.sector.SectorIx.ToString() + "_0", ".img", true), RasterCreationOptions.Optimal).Dispose();
        processInfo.LogInfo("End writing chips for sector " + sectorRasterPair);
      }
    }
    try
    {
      CorrelSectorRasterPair correlSectorRasterPair = correlSector.correlSectorRasterPairs[0];
      // Candidate points are derived from the first pair only and reused for all other pairs.
      CorrelPoint[] correlPointArray = Correlator4.sortPoints(processInfo, correlSector.sector.polygon, correlSectorRasterPair, excludeMask, toExcludeMaskTransform, excludePolygon, correlSetting, dem, toDemTransform);
      processInfo.LogInfo("Start MultiPointCorrelating sector " + correlSector.sector.SectorIx.ToString());
      processInfo.LogInfo("Using " + worker.Name);
      List<List<CorrelInfo>> multiPoints = new List<List<CorrelInfo>>();
      int remaining = this.correlatorProject.maxValPerSector - correlSector.valuablesCount;
      for (int pointIndex = 0; pointIndex < correlPointArray.Length && !processInfo.Canceled && correlSector.valuablesCount < this.correlatorProject.maxValPerSector; ++pointIndex)
      {
        if (!processInfo.Canceled && correlSector.valuablesCount < this.correlatorProject.maxValPerSector)
        {
          CorrelInfo correlInfo = Correlator4.doCorrelations(processInfo, correlSectorRasterPair, correlPointArray[pointIndex], correlSetting, worker);
          if (correlInfo.correlResult == CorrelResultType.Successful)
          {
            bool valid = correlInfo.shiftdiff < (double) correlSetting.MaxShiftDif && correlInfo.RMSEr < (double) correlSetting.MaxShiftDif * 2.0 && correlInfo.meanCC > 0.3;
            // The DEM height check runs only in reference sectors, which are those built with a
            // raster from an extent of status 2 or more.
            if (valid && dem != null && correlSector.isMultiPointReferenceSector)
            {
              DVector2 demPosition = correlInfo.slaveMapCoord.Vec2;
              if (toDemTransform != null)
                demPosition = toDemTransform.Transform(demPosition);
              using (IBandPixels demPixels = dem[0].GetPixels())
                correlInfo.correlPoint.deltaH = RasterAlgorithms.GetDeltaH(demPosition, correlSetting.DeltaHSize, demPixels, out correlInfo.slaveHeight);
              if (this.correlatorProject.DEMisGeoidal)
              {
                DVector2 wgs84Position = correlInfo.slaveMapCoord.Vec2;
                if (toWgs84Transform != null)
                  wgs84Position = toWgs84Transform.Transform(wgs84Position);
                correlInfo.slaveHeight = GeoidHelpers.GeoidToEllipsoid(new DVector3(wgs84Position.X, wgs84Position.Y, correlInfo.slaveHeight)).Z;
              }
              valid = correlInfo.correlPoint.deltaH <= (double) correlSetting.MaxDeltaH;
            }
            if (valid)
            {
              processInfo.LogInfo("found val with slave at point " + pointIndex.ToString() + ", shiftDiff=" + correlInfo.shiftdiff.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString() + " deltaH=" + correlInfo.correlPoint.deltaH.ToString());
              bool allPairsFound = true;
              List<CorrelInfo> pairInfos = new List<CorrelInfo>();
              // Pairs are tried in order from index 1. The first failing pair stops the check, so
              // later pairs are not correlated for that point.
              for (int pairIndex = 1; pairIndex < correlSector.correlSectorRasterPairs.Count; ++pairIndex)
              {
                CorrelInfo pairInfo = Correlator4.doCorrelations(processInfo, correlSector.correlSectorRasterPairs[pairIndex], correlPointArray[pointIndex], correlSetting, worker);
                if (pairInfo.correlResult == CorrelResultType.Successful && pairInfo.shiftdiff < (double) correlSetting.MaxShiftDif && pairInfo.RMSEr < (double) correlSetting.MaxShiftDif * 2.0 && pairInfo.meanCC > 0.3)
                {
                  processInfo.LogInfo(" found val for " + correlSector.correlSectorRasterPairs[pairIndex]?.ToString() + ", shiftDiff=" + pairInfo.shiftdiff.ToString() + " xshift=" + pairInfo.xshift.ToString() + " yshift=" + pairInfo.yshift.ToString());
                  pairInfos.Add(pairInfo);
                }
                else
                {
                  if (this.correlatorProject.completeLog)
                  {
                    if (correlInfo.correlResult == CorrelResultType.Successful)
                      processInfo.LogInfo("COULD NOT find val at Point=" + pointIndex.ToString() + " shiftdiff=" + correlInfo.shiftdiff.ToString() + " RMSEr=" + correlInfo.RMSEr.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString() + " for " + correlSector.correlSectorRasterPairs[pairIndex]?.ToString());
                    else
                      processInfo.LogInfo("COULD NOT find val at Point=" + pointIndex.ToString() + " " + correlInfo.correlResult.ToString() + " for " + correlSector.correlSectorRasterPairs[pairIndex]?.ToString());
                  }
                  allPairsFound = false;
                  break;
                }
              }
              if (allPairsFound)
              {
                processInfo.LogInfo("MultiPoint completed for sector " + correlSector.sector.SectorIx.ToString());
                // Numbering and sector updates happen under the thread lock, since other workers
                // use the same counters and lists.
                using (CurrentThread.CreateLock())
                {
                  List<CorrelInfo> multiPoint = new List<CorrelInfo>();
                  correlInfo.pointIx = Interlocked.Increment(ref this.PointIndex);
                  correlInfo.multiPointIx = Interlocked.Increment(ref this.MultiPointIndex);
                  correlInfo.sectorIx = correlSector.sector.SectorIx;
                  correlSector.valuables.Add(correlInfo);
                  multiPoint.Add(correlInfo);
                  foreach (CorrelInfo pairInfo in pairInfos)
                  {
                    pairInfo.pointIx = Interlocked.Increment(ref this.PointIndex);
                    pairInfo.multiPointIx = correlInfo.multiPointIx;
                    pairInfo.sectorIx = correlInfo.sectorIx;
                    // In reference sectors, each companion result is linked to the first pair's
                    // result through setReference.
                    if (correlSector.isMultiPointReferenceSector)
                      pairInfo.setReference(correlInfo);
                    correlSector.valuables.Add(pairInfo);
                    multiPoint.Add(pairInfo);
                  }
                  multiPoints.Add(multiPoint);
                  Interlocked.Increment(ref correlSector.valuablesCount);
                }
              }
            }
            else if (this.correlatorProject.completeLog)
              processInfo.LogInfo("Point=" + pointIndex.ToString() + " shiftdiff=" + correlInfo.shiftdiff.ToString() + " RMSEr=" + correlInfo.RMSEr.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString() + " deltaH=" + correlInfo.correlPoint.deltaH.ToString() + " for " + correlSectorRasterPair);
          }
          else if (this.correlatorProject.completeLog)
            processInfo.LogInfo("Point=" + pointIndex.ToString() + " " + correlInfo.correlResult.ToString() + " for " + correlSectorRasterPair);
        }
      }
      // Groups are ranked by the mean shiftdiff of their members; for example, a group with
      // shiftdiffs 0.2 and 0.4 ranks as 0.3. Only the best remaining groups are appended, and then
      // the count is clamped.
      if (correlSector.valuablesCount > this.correlatorProject.maxValPerSector)
      {
        multiPoints.OrderBy<List<CorrelInfo>, double>(p => p.Sum<CorrelInfo>(s => s.shiftdiff) / p.Count).Take<List<CorrelInfo>>(remaining).ForEach(p => points.AddRange(p));
        correlSector.valuablesCount = this.correlatorProject.maxValPerSector;
      }
      else
        multiPoints.ForEach(p => points.AddRange(p));
      processInfo.ThrowIfCancellationRequested();
      processInfo.LogInfo("End MultiPointCorrelating sector " + correlSector.sector.SectorIx.ToString() + ", " + correlSector.valuablesCount.ToString() + " vals found.");
    }
    finally
    {
      // All pairs are unloaded with the same flags as in pair mode, including when an exception
      // leaves the sector early.
      foreach (CorrelSectorRasterPair sectorRasterPair in correlSector.correlSectorRasterPairs)
        sectorRasterPair.UnLoad(newdata, data && correlSector.valuablesCount < this.correlatorProject.maxValPerSector);
    }
  }

  /// <summary>
  /// Caches kernel results on the pair, keyed by the pre-correlation flag, the master position and
  /// the slave position; a repeated request returns the stored result without calling the worker.
  /// preCorrel selects the pre-correlation rasters instead of the correlation rasters. TryAdd
  /// leaves an existing entry in place if the key was stored in the meantime.
  /// </summary>
  private static CorrelResult getCorrelResult(
    ProcessInfo processInfo,
    CorrelSectorRasterPair correlSectorRasterPair,
    bool preCorrel,
    CorrelateKernelWorker worker,
    Index2 masterSearchPosition,
    Index2 slaveSearchPosition)
  {
    CorrelResult correlResult;
    if (correlSectorRasterPair.Correlations.TryGetValue(new ValueTuple<bool, Index2, Index2>(preCorrel, masterSearchPosition, slaveSearchPosition), out correlResult))
      return correlResult;
    CorrelResult result = worker.Correlate(processInfo, preCorrel ? correlSectorRasterPair.masterPreCorrelSectorRaster.RasterData : correlSectorRasterPair.masterCorrelSectorRaster.RasterData, masterSearchPosition, preCorrel ? correlSectorRasterPair.slavePreCorrelSectorRaster.RasterData : correlSectorRasterPair.slaveCorrelSectorRaster.RasterData, slaveSearchPosition);
    correlSectorRasterPair.Correlations.TryAdd(new ValueTuple<bool, Index2, Index2>(preCorrel, masterSearchPosition, slaveSearchPosition), result);
    return result;
  }

  /// <summary>
  /// Searches the pair for one acceptable match with the pre-correlation settings. It stores the
  /// match's shift as preShiftX and preShiftY, sets hasPreShift, and returns whether a match was
  /// found. The loop stops at the first accepted point, so the averaged shift equals that point's
  /// shift. No DEM is passed, so no height check applies.
  /// </summary>
  private bool preCorrelatate(
    ProcessInfo processInfo,
    CorrelSectorRasterPair correlSectorRasterPair,
    DataRaster excludeMask,
    ICoordTransform toExcludeMaskTransform,
    DMultiPolygon excludePolygon,
    PreCorrelSettings preCorrelSettings,
    CorrelateKernelWorker worker)
  {
    bool found = false;
    // Earlier pre-shift values are reset first, so a failed search leaves the pair at zero shift
    // with hasPreShift false.
    correlSectorRasterPair.preShiftX = correlSectorRasterPair.preShiftY = 0.0;
    correlSectorRasterPair.hasPreShift = false;
    double bestShiftDiff = double.MaxValue;
    double bestXShift = 0.0;
    double bestYShift = 0.0;
    CorrelPoint[] correlPointArray = Correlator4.sortPoints(processInfo, correlSectorRasterPair.polygon, correlSectorRasterPair, excludeMask, toExcludeMaskTransform, excludePolygon, preCorrelSettings, null, null);
    processInfo.LogInfo("Created points: " + correlPointArray.Length.ToString());
    int foundCount = 0;
    double sumXShift = 0.0;
    double sumYShift = 0.0;
    for (int index = 0; index < correlPointArray.Length && !processInfo.Canceled && foundCount < 1; ++index)
    {
      if (!processInfo.Canceled && foundCount < 1)
      {
        CorrelInfo correlInfo = Correlator4.doCorrelations(processInfo, correlSectorRasterPair, correlPointArray[index], preCorrelSettings, worker);
        // The best successful result by shiftdiff, accepted or not, is used only for the failure
        // log line.
        if (correlInfo.correlResult == CorrelResultType.Successful && correlInfo.shiftdiff < bestShiftDiff)
        {
          bestShiftDiff = correlInfo.shiftdiff;
          bestXShift = correlInfo.xshift;
          bestYShift = correlInfo.yshift;
        }
        // Uses the same acceptance thresholds as the main runs, but with the MaxShiftDif of the
        // pre-correlation settings.
        if (correlInfo.correlResult == CorrelResultType.Successful && correlInfo.shiftdiff < (double) preCorrelSettings.MaxShiftDif && correlInfo.RMSEr < (double) preCorrelSettings.MaxShiftDif * 2.0 && correlInfo.meanCC > 0.3)
        {
          using (CurrentThread.CreateLock())
          {
            Interlocked.Increment(ref foundCount);
            sumXShift += correlInfo.xshift;
            sumYShift += correlInfo.yshift;
          }
          processInfo.LogInfo("found preval, shiftDiff=" + correlInfo.shiftdiff.ToString() + " xshift=" + correlInfo.xshift.ToString() + " yshift=" + correlInfo.yshift.ToString());
        }
      }
    }
    // On cancellation this throws before any pre-shift is stored.
    processInfo.ThrowIfCancellationRequested();
    if (foundCount == 0)
      processInfo.LogInfo("---> NO pre val found, best was shiftDiff=" + bestShiftDiff.ToString() + " xshift=" + bestXShift.ToString() + " yshift=" + bestYShift.ToString());
    if (foundCount > 0)
    {
      correlSectorRasterPair.preShiftX = sumXShift / foundCount;
      correlSectorRasterPair.preShiftY = sumYShift / foundCount;
      correlSectorRasterPair.hasPreShift = true;
      found = true;
    }
    return found;
  }

  /// <summary>
  /// Computes the root mean square of xshift and of yshift over the points, plus their combined
  /// length. For shifts (3, 4) and (−3, 0): RMSEX = √(18/2) = 3, RMSEY = √(16/2) ≈ 2.83, and RMSER
  /// = √(9 + 8) ≈ 4.12. An empty sequence yields NaN for all three.
  /// </summary>
  public static void getRMSE(
    IEnumerable<CorrelInfo> points,
    out double RMSEX,
    out double RMSEY,
    out double RMSER)
  {
    double sumX = 0.0;
    double sumY = 0.0;
    int count = 0;
    foreach (CorrelInfo point in points)
    {
      ++count;
      double dx = Math.Abs(point.xshift);
      double dy = Math.Abs(point.yshift);
      sumX += dx * dx;
      sumY += dy * dy;
    }
    double rmseX = Math.Sqrt(sumX / count);
    double rmseY = Math.Sqrt(sumY / count);
    RMSEX = rmseX;
    RMSEY = rmseY;
    RMSER = Math.Sqrt(RMSEX * RMSEX + RMSEY * RMSEY);
  }

  /// <summary>
  /// Performs the same computation as the overload above, but reads the shift values from two named
  /// columns of the table's valid features. The values are converted with the invariant culture. An
  /// unknown column name fails at the Columns lookup.
  /// </summary>
  public static void getRMSE(
    FeatureTable featureTable,
    string fieldx,
    string fieldy,
    out double RMSEX,
    out double RMSEY,
    out double RMSER)
  {
    double sumX = 0.0;
    double sumY = 0.0;
    int count = 0;
    int ordinalX = featureTable.Columns[fieldx].Ordinal;
    int ordinalY = featureTable.Columns[fieldy].Ordinal;
    foreach (FeatureRow validFeature in featureTable.ValidFeatures)
    {
      DataRow dataRow = validFeature;
      ++count;
      double dx = Math.Abs(Convert.ToDouble(dataRow[ordinalX], CultureInfo.InvariantCulture));
      double dy = Math.Abs(Convert.ToDouble(dataRow[ordinalY], CultureInfo.InvariantCulture));
      sumX += dx * dx;
      sumY += dy * dy;
    }
    double rmseX = Math.Sqrt(sumX / count);
    double rmseY = Math.Sqrt(sumY / count);
    RMSEX = rmseX;
    RMSEY = rmseY;
    RMSER = Math.Sqrt(RMSEX * RMSEX + RMSEY * RMSEY);
  }

  /// <summary>
  /// Writes output feature tables into outputFolder and returns them open: a missing-sector table
  /// when missings is set, the valuables point table, and up to two shift-line tables. Any output
  /// that is not written stays null. The second line table is skipped when lineScale2 is not
  /// positive or equals lineScale1; for example, scales 10 and 10 give only one lines_10 table.
  /// </summary>
  public static void CreateOutputShapes(
    List<CorrelInfo> vals,
    CorrelSectorBase[] missings,
    CorrelatorProject correlatorProject,
    out FeatureTable valsTable,
    out FeatureTable missingsTable,
    out FeatureTable lines1,
    out FeatureTable lines2)
  {
    valsTable = null;
    missingsTable = null;
    lines1 = null;
    lines2 = null;
    if (missings != null)
      missingsTable = SectorCreator4.CreateSectorShape(missings, Path.Combine(correlatorProject.outputFolder, "missing" + correlatorProject.VectorFormat), correlatorProject);
    // Without points, only the missing-sector table is written.
    if (vals == null)
      return;
    valsTable = PointCreator4.CreatePointShape(vals, Path.Combine(correlatorProject.outputFolder, "valuables" + correlatorProject.VectorFormat), correlatorProject.spatialReference, correlatorProject.writePixelValue);
    if (correlatorProject.lineScale1 > 0)
      lines1 = Correlator4.CreateLineShape(Path.Combine(correlatorProject.outputFolder, "lines_" + correlatorProject.lineScale1.ToString() + correlatorProject.VectorFormat), valsTable, "xshift", "yshift", correlatorProject.lineScale1);
    if (correlatorProject.lineScale2 <= 0 || correlatorProject.lineScale2 == correlatorProject.lineScale1)
      return;
    lines2 = Correlator4.CreateLineShape(Path.Combine(correlatorProject.outputFolder, "lines_" + correlatorProject.lineScale2.ToString() + correlatorProject.VectorFormat), valsTable, "xshift", "yshift", correlatorProject.lineScale2);
  }

  /// <summary>
  /// Creates a polyline table with every non-key column of the points and their spatial references,
  /// then fills it. It closes the file and reopens it, so the returned table reads what was
  /// written.
  /// </summary>
  public static FeatureTable CreateLineShape(
    string file,
    FeatureTable points,
    string xfield,
    string yfield,
    int scaleFactor)
  {
    // Any existing file with this name is deleted first, so the table is always created new.
    FileHelpers.DeleteShapeFile(file);
    List<DataColumn> columns = new List<DataColumn>();
    foreach (DataColumn column in points.Columns)
    {
      if (!points.IsPrimaryKey(column.Ordinal))
        columns.Add(DataTableHelpers.CreateColumnCopy(column));
    }
    FeatureTable featureTable = FeatureTableLoader.CreateLoader(file).CreateNew(GeometryType.Polyline, false, columns, points.SrcSpatRef, points.DestSpatRef);
    Correlator4.fillLineFeatureClass(points, featureTable, xfield, yfield, scaleFactor);
    featureTable.Dispose();
    return FeatureTableHelpers.OpenFeatureTableLoader(file).OpenExisting(ProcessInfo.NoDialog, null, null, null);
  }

  /// <summary>
  /// Each valid point feature becomes a two-vertex line from the point to the point plus its shift
  /// scaled by scaleFactor. For a point at (100, 200) with xshift 0.5, yshift −0.2 and scaleFactor
  /// 10, the line ends at (105, 198).
  /// </summary>
  private static void fillLineFeatureClass(
    FeatureTable points,
    FeatureTable lines,
    string xfield,
    string yfield,
    int scaleFactor)
  {
    lines.StartEditing();
    foreach (FeatureRow validFeature in points.ValidFeatures)
    {
      DVector2 start = (validFeature.Geometry as DPoint).Vec2;
      DVector2 end = new DVector2() { X = start.X + scaleFactor * Convert.ToDouble(((DataRow) validFeature)[xfield], CultureInfo.InvariantCulture), Y = start.Y + scaleFactor * Convert.ToDouble(((DataRow) validFeature)[yfield], CultureInfo.InvariantCulture) };
      DPolyline line = new DPolyline(ImmutableArray.Create(start, end), validFeature.Geometry.SpatRef);
      FeatureRow featureRow = lines.CreateAndAttachNewFeature();
      featureRow.Geometry = line;
      // Attributes are copied without a field-name map.
      FeatureTableHelpers.CopyAttributes(validFeature, featureRow, (Dictionary<string, string>) null, null);
    }
    lines.StopEditing(ProcessInfo.NoDialog, true);
  }

  /// <summary>
  /// Measures texture around a position on the sector raster: either the standard deviation or the
  /// max-minus-min range of the valid pixels in a square window, depending on the order method. It
  /// returns 0 when the window reaches outside the raster or holds too many no-data pixels.
  /// </summary>
  private double getStdDevorRange(
    DVector2 point,
    int size,
    CorrelSectorRaster csRaster,
    CorrelOrderMethod correlOrderMethod)
  {
    csRaster.getCoords(point, out Index2 index, out DVector2 _, out DVector2 _);
    int x = index.X;
    int y = index.Y;
    double sum = 0.0;
    double sumSquares = 0.0;
    long noDataCount = 0;
    double max = double.MinValue;
    double min = double.MaxValue;
    // The window spans size/2 pixels on each side of the center. Size 5 gives a 5 × 5 window, and
    // an even size such as 4 also gives 5 × 5.
    int left = x - size / 2;
    int top = y - size / 2;
    int right = x + size / 2;
    int bottom = y + size / 2;
    // A window that reaches outside the raster is not clipped; it scores 0.
    if (left < 0 || top < 0 || right > csRaster.RasterData.Width - 1 || bottom > csRaster.RasterData.Height - 1)
      return 0.0;
    using BlockPixels<float> data = csRaster.RasterData[0].TryGetSingleBlockPixels();
    float noDataValue = data.NoDataInfo.NoDataValue;
    for (int row = top; row <= bottom; ++row)
    {
      for (int column = left; column <= right; ++column)
      {
        double value = (double) data[column, row];
        if (value == (double) noDataValue)
          ++noDataCount;
        else
        {
          if (value > max)
            max = value;
          if (value < min)
            min = value;
          sum += value;
          sumSquares += value * value;
        }
      }
    }
    int pixelCount = (right - left + 1) * (bottom - top + 1);
    // The no-data share is compared with maxNoDataPerc as a percentage. With 25 pixels, 6 no-data
    // pixels is 24 % and passes a limit of 25, while 7 (28 %) returns 0.
    if (noDataCount / (double) pixelCount > this.correlatorProject.maxNoDataPerc / 100.0)
      return 0.0;
    int validCount = (int) (pixelCount - noDataCount);
    double mean = sum / pixelCount;
    return (correlOrderMethod == CorrelOrderMethod.StandardDeviation ? MiscHelpers.SqrtSafe(sumSquares / validCount - mean * mean) : max - min);
  }

  /// <summary>
  /// A lock-protected tally shared by one worker pool. Each finished sector adds its new points to
  /// a running total and moves the bar by 1/totalSectorCount of its range.
  /// </summary>
  public class CorrelateProgress
  {
    private readonly IProgressBar progressBar;
    private readonly int totalSectorCount;

    public int TotalFoundPoints { get; private set; }

    private readonly object lockObject = new object();

    public CorrelateProgress(IProgressBar progressBar, int totalSectorCount, int startPointCount)
    {
      this.progressBar = progressBar;
      this.totalSectorCount = totalSectorCount;
      this.TotalFoundPoints = startPointCount;
    }

    /// <summary>
    /// Returns the updated total so the caller can log it; with 8 sectors, each call advances the
    /// bar by 0.125.
    /// </summary>
    public int FinishedSector(int foundPoints)
    {
      lock (this.lockObject)
      {
        this.TotalFoundPoints += foundPoints;
        this.progressBar?.IncrementProgress(1.0 / this.totalSectorCount);
        this.progressBar?.SetStatus($"{this.TotalFoundPoints} valuables found");
        return this.TotalFoundPoints;
      }
    }
  }

  /// <summary>
  /// Per-thread worker for one correlation run. It builds its own kernel worker for the run's
  /// filter and search sizes, readonly copies of the DEM and exclude mask, and transforms from the
  /// project reference system to the DEM, the mask and WGS84. It routes each sector to the pair or
  /// the multi-point method according to the project flag.
  /// </summary>
  public class CorrelateWorker : Correlator4.BaseWorker<CorrelSectorRasters>, IDisposable
  {
    private readonly Correlator4.CorrelateProgress correlateProgress;
    private readonly Correlator4 correlator;
    private readonly int runIndex;
    private readonly CorrelSettings correlSetting;
    private readonly CorrelateKernelWorker worker;
    private readonly DMultiPolygon excludePolygon;
    private readonly List<CorrelInfo> points;
    private readonly DataRaster tmpDem;
    private readonly DataRaster tmpExcludeMask;
    private readonly ICoordTransform toDemTransform;
    private readonly ICoordTransform toWgs84Transform;
    private readonly ICoordTransform toExcludeMaskTransform;

    public CorrelateWorker(
      ProcessInfo processInfo,
      Correlator4.CorrelateProgress correlateProgress,
      Correlator4 correlator,
      int runIndex,
      DataRaster excludeMask,
      DMultiPolygon excludePolygon,
      List<CorrelInfo> points,
      DataRaster dem,
      LockObject lockObject)
      : base(processInfo, lockObject)
    {
      this.correlateProgress = correlateProgress;
      this.correlator = correlator;
      this.runIndex = runIndex;
      this.correlSetting = correlator.correlatorProject.correlSettings[this.runIndex];
      this.worker = correlator.WorkerProvider.CreateWorker(this.correlSetting.Filtersize, this.correlSetting.SearchsizeX, this.correlSetting.SearchsizeY, this.correlator.correlatorProject.maxNoDataPerc);
      this.tmpExcludeMask = excludeMask?.CreateThreadedReadonlyRaster(null);
      // These transforms may be null, and the sector methods check for that before using them.
      this.toExcludeMaskTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(this.correlator.correlatorProject.spatialReference, this.tmpExcludeMask?.SpatRef);
      this.excludePolygon = excludePolygon;
      this.points = points;
      this.tmpDem = dem?.CreateThreadedReadonlyRaster(null);
      this.toDemTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(this.correlator.correlatorProject.spatialReference, this.tmpDem?.SpatRef);
      this.toWgs84Transform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(this.correlator.correlatorProject.spatialReference, SpatRefHelpers.GcsWgs84);
    }

    /// <summary>
    /// The sector's count before the call is subtracted afterwards, so the progress total grows
    /// only by the points found in this run.
    /// </summary>
    public override void runWorkInternal(ProcessInfo processInfo, CorrelSectorRasters correlSector)
    {
      int valuablesCount = correlSector.valuablesCount;
      processInfo.LogInfo("--- Correlating Sector " + correlSector.sector.SectorIx.ToString());
      try
      {
        if (this.correlator.correlatorProject.multiPoints)
          this.correlator.multiPointCorrelateSector(processInfo, correlSector, this.runIndex, this.tmpDem, this.toDemTransform, this.toWgs84Transform, this.points, this.tmpExcludeMask, this.toExcludeMaskTransform, this.excludePolygon, this.worker);
        else
          this.correlator.correlateSector(processInfo, correlSector, this.runIndex, this.tmpDem, this.toDemTransform, this.toWgs84Transform, this.points, this.tmpExcludeMask, this.toExcludeMaskTransform, this.excludePolygon, this.worker);
      }
      finally
      {
        // The kernel worker's cache is cleared after every sector, including when the sector
        // method throws.
        this.worker.ClearCache();
      }
      int totalCount = this.correlateProgress.FinishedSector(correlSector.valuablesCount - valuablesCount);
      processInfo.LogInfo("Valuables count " + totalCount.ToString());
    }

    /// <summary>
    /// Disposes what the constructor created; the DEM and mask rasters passed in are not disposed
    /// here.
    /// </summary>
    public void Dispose()
    {
      this.worker.Dispose();
      this.tmpDem?.Dispose();
      ((IDisposable) this.toDemTransform)?.Dispose();
      this.tmpExcludeMask?.Dispose();
      ((IDisposable) this.toExcludeMaskTransform)?.Dispose();
      ((IDisposable) this.toWgs84Transform)?.Dispose();
    }
  }

  /// <summary>
  /// Per-thread worker for pre-correlation. It works only on pairs that have no pre-shift yet, and
  /// loads them with the pre-correlation flag.
  /// </summary>
  public class PreCorrelateWorker : Correlator4.BaseWorker<CorrelSectorRasters>, IDisposable
  {
    private readonly Correlator4.CorrelateProgress correlateProgress;
    private readonly Correlator4 correlator;
    private readonly CorrelateKernelWorker worker;
    private readonly DataRaster tmpExcludeMask;
    private readonly ICoordTransform toExcludeMaskTransform;
    private readonly DMultiPolygon excludePolygon;

    public PreCorrelateWorker(
      ProcessInfo processInfo,
      Correlator4.CorrelateProgress correlateProgress,
      Correlator4 correlator,
      PreCorrelSettings settings,
      DataRaster excludeMask,
      DMultiPolygon excludePolygon,
      LockObject lockObject)
      : base(processInfo, lockObject)
    {
      this.correlateProgress = correlateProgress;
      this.correlator = correlator;
      this.tmpExcludeMask = excludeMask?.CreateThreadedReadonlyRaster(null);
      this.toExcludeMaskTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(this.correlator.correlatorProject.spatialReference, this.tmpExcludeMask?.SpatRef);
      this.worker = correlator.WorkerProvider.CreateWorker(settings.Filtersize, settings.SearchsizeX, settings.SearchsizeY, this.correlator.correlatorProject.maxNoDataPerc);
      this.excludePolygon = excludePolygon;
    }

    public override void runWorkInternal(ProcessInfo processInfo, CorrelSectorRasters correlSector)
    {
      processInfo.LogInfo("--- PreCorrelating sector " + correlSector.sector.SectorIx.ToString());
      processInfo.LogInfo("Using " + this.worker.Name);
      foreach (CorrelSectorRasterPair sectorRasterPair in correlSector.correlSectorRasterPairs)
      {
        if (!sectorRasterPair.hasPreShift)
        {
          // The same keepDataInMemory flag goes to Load and UnLoad. It matches the newdata value
          // the correlation runs compute whenever preCorrelation is on.
          sectorRasterPair.Load(processInfo, true, this.correlator.correlatorProject.keepDataInMemory);
          try
          {
            this.correlator.preCorrelatate(processInfo, sectorRasterPair, this.tmpExcludeMask, this.toExcludeMaskTransform, this.excludePolygon, this.correlator.correlatorProject.preCorrelSettings, this.worker);
          }
          finally
          {
            sectorRasterPair.UnLoad(this.correlator.correlatorProject.keepDataInMemory, false);
            this.worker.ClearCache();
          }
        }
      }
      int totalCount = this.correlateProgress.FinishedSector(correlSector.valuablesCount);
      processInfo.LogInfo("PreValuables count " + totalCount.ToString());
    }

    public void Dispose()
    {
      this.worker.Dispose();
      this.tmpExcludeMask?.Dispose();
      ((IDisposable) this.toExcludeMaskTransform)?.Dispose();
    }
  }

  public abstract partial class BaseWorker<T> : IItemWorker<T>
  {
    private readonly LogCollector logCollector = new LogCollector();
    protected readonly ProcessInfo origProcessInfo;
    private readonly LockObject lockObject;

    /// <summary>
    /// Stores the caller's ProcessInfo and the lock object shared by all workers of one pool.
    /// </summary>
    protected BaseWorker(ProcessInfo origProcessInfo, LockObject lockObject)
    {
      this.origProcessInfo = origProcessInfo;
      this.lockObject = lockObject;
    }

    /// <summary>
    /// Handles one queued item; the derived workers correlate or pre-correlate a sector here.
    /// </summary>
    public abstract void runWorkInternal(ProcessInfo processInfo, T entry);
  }

  /// <summary>
  /// Per-master tally used to pick finished masters: sectors that reached maxValPerSector, counted
  /// against all sectors visited in a run.
  /// </summary>
  private class MasterCount
  {
    public int SuccessCount;
    public int TotalCount;
  }

  /// <summary>
  /// Orders doubles from largest to smallest; Compare(1, 2) returns 1, so 2 sorts before 1.
  /// </summary>
  private class DescendingComparer : IComparer<double>
  {
    public int Compare(double x, double y)
    {
      return y.CompareTo(x);
    }
  }
}
