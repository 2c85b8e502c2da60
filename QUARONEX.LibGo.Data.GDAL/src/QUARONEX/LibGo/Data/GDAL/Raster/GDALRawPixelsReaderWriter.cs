/*
 * Reads and writes the pixels of one pyramid level of a raster through the bands of a GDAL
 * dataset, and manages the statistics, histograms, colour tables, overviews and metadata stored
 * with it. An instance either takes a share of an opened dataset, or starts as a temp raster
 * without one and creates a temp file on its first write or colour-table change through
 * checkDsCreated. initBands chooses the bands: level 0 uses the dataset's bands, a higher level
 * uses the overview of the same size, or reads the full-resolution bands through a widened window
 * that GDAL downsamples. ReadBlockInternal and WriteBlockInternal both go through transferBlock
 * under lockObject, which every level reader created from the same dataset shares. TryGetBandStats
 * and HandleStatsAndDispose work on the per-band invalidStats and invalidHist flags that
 * ClearCachedStats sets.
 */
using System.Collections.Immutable;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
using Band = OSGeo.GDAL.Band;
using Cpl = OSGeo.GDAL.Cpl;
using Dataset = OSGeo.GDAL.Dataset;
using Driver = OSGeo.GDAL.Driver;
using IO = System.IO;

namespace QUARONEX.LibGo.Data.GDAL.Raster;

/// <summary>
/// Pixel reader/writer for one pyramid level; TPixelType must match the dataset's GDAL data type
/// (DTYPE), because all GDAL I/O passes DTYPE as the buffer type.
/// </summary>
public sealed class GDALRawPixelsReaderWriter<TPixelType> : RasterReaderWriter<TPixelType>
   where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
   /// <summary>
   /// True when editing a level above 0 or after MakePyramidEditable(true); GetRasterReaderForLvl
   /// uses it to decide, in edit mode, whether it hands out GDAL-backed level readers and whether
   /// they are editable.
   /// </summary>
   private bool editablePyramids;

   /// <summary>
   /// 0 is full resolution; level n is used as a shift amount in GetFullLevelIndexExtent, so each
   /// level halves the size again (level 2 maps one level pixel onto 4x4 full pixels).
   /// </summary>
   internal readonly int pyramidLevel;
   /// <summary>
   /// Level-0 description, used for band count, pixel type and no-data flag, and passed unchanged
   /// to the readers of other levels.
   /// </summary>
   private readonly RasterInformation fullRasterInfo;
   /// <summary>
   /// Index of the GDAL overview whose size equals this level's size; stays -1 at level 0 and when
   /// no overview matches.
   /// </summary>
   private int overViewIdx = -1;
   /// <summary>
   /// Maps the zero-based band index used here to GDAL's one-based band number; the default map for
   /// 3 bands is [1, 2, 3].
   /// </summary>
   private readonly int[] bandMap;
   /// <summary>
   /// Per band, true after ClearCachedStats: any statistics GDAL has stored are ignored until they
   /// are computed again.
   /// </summary>
   private readonly bool[] invalidStats;
   /// <summary>
   /// Per band, true after ClearCachedStats: a stored default histogram is treated as missing until
   /// it is recomputed.
   /// </summary>
   private readonly bool[] invalidHist;

   /// <summary>
   /// GDAL buffer type for every ReadRaster/WriteRaster call; derived from the full raster's pixel
   /// type.
   /// </summary>
   internal readonly GDALDataType DTYPE;

   /// <summary>
   /// Null for a temp raster until checkDsCreated runs, and again after Dispose.
   /// </summary>
   private Dataset? ds { get; set; }
   /// <summary>
   /// Bands that reads come from; for a level without an overview these are the full-resolution
   /// bands, read with a widened window.
   /// </summary>
   private Band[]? approxBands { get; set; }
   /// <summary>
   /// Bands that hold exactly this level's pixels; null when a higher level has no matching
   /// overview, which makes WriteBlockInternal throw.
   /// </summary>
   private Band[]? actualBands { get; set; }
   /// <summary>
   /// Set by initBands only when all bands share one GDAL block size.
   /// </summary>
   private RasterBlockSetup? nativeBlockSetup { get; set; }
   /// <summary>
   /// When true, initBands builds a native block setup that carries all bands in one block, pairing
   /// band i with data index i.
   /// </summary>
   internal readonly bool useCombinedBandCaching;

   /// <summary>
   /// Lets transferBlock move whole GDAL blocks with ReadBlock/WriteBlock; initBands sets it only
   /// at level 0 on band-interleaved data.
   /// </summary>
   internal bool useReadWriteBlock;

   /// <summary>
   /// The share of the dataset this instance owns; disposing it releases the share. Null for a temp
   /// raster until checkDsCreated.
   /// </summary>
   private SharedUsage<Dataset> dsUsage = null!;
   /// <summary>
   /// Shared by every level reader made from the same dataset (GetRasterReaderForLvl passes it on),
   /// so calls into one dataset are serialised.
   /// </summary>
   private readonly object lockObject;
   private readonly bool useLockingWhenReading = true;
   /// <summary>
   /// False only for a level above 0 without a matching overview; transferBlock then reads from the
   /// full-resolution bands.
   /// </summary>
   private bool hasCorrectResolutionData;
   private string? driverName;
   /// <summary>
   /// Filled once by readColorTables and left null until then; entries stay null for bands without
   /// a colour table.
   /// </summary>
   private UniqueValueColors?[] uniqueValueColors = null!;
   /// <summary>
   /// Passed to InitBlock and to the no-data buffer allocation.
   /// </summary>
   private PinnedAllocatorMode allocatorMode;

   /// <summary>
   /// Rebuilds approxBands, actualBands and the native block setup from ds, bandMap, pyramidLevel
   /// and overViewIdx, so overViewIdx must be decided before this runs.
   /// </summary>
   private void initBands()
   {
      // Reset first, so that a level without an overview ends with actualBands null and
      // hasCorrectResolutionData false.
      hasCorrectResolutionData = false;
      approxBands = null;
      actualBands = null;

      approxBands = new Band[bandMap.Length];
      for (var i = 0; i < bandMap.Length; i++)
      {
         approxBands[i] = ds!.GetRasterBand(bandMap[i]);
      }

      if (pyramidLevel == 0)
      {
         hasCorrectResolutionData = true;

         actualBands = approxBands;
      }
      else
      {
         if (overViewIdx != -1)
         {
            hasCorrectResolutionData = true;

            actualBands = new Band[bandMap.Length];
            for (var i = 0; i < bandMap.Length; i++)
            {
               // approxBands is replaced as well, so reads and writes both use the overview and
               // not the full-resolution band.
               actualBands[i] = approxBands[i] = approxBands[i].GetOverview(overViewIdx);
            }
         }
      }

      if (actualBands != null)
      {
         // A dimension whose block size differs between any two bands becomes -1; with band 1 at
         // 256x256 and band 2 at 256x1, h becomes -1 and no native block setup is made.
         actualBands[0].GetBlockSize(out var w, out var h);
         for (var i = 1; i < actualBands.Length; i++)
         {
            actualBands[i].GetBlockSize(out var w2, out var h2);
            if (w != w2)
            {
               w = -1;
            }

            if (h != h2)
            {
               h = -1;
            }
         }

         // Skipped when the block sizes differ or when a level has no overview (actualBands null),
         // so nativeBlockSetup stays unset.
         if (w > 0 && h > 0)
         {
            if (useCombinedBandCaching)
            {
               var arrBuilder = new ImmutableArrayFixedSizeBuilder<BandIndexPair>(bandMap.Length);
               for (var i = 0; i < bandMap.Length; i++)
               {
                  arrBuilder[i] = new BandIndexPair(i, i);
               }

               nativeBlockSetup = new RasterBlockSetup(new Index2(w, h), false, false, bandMap.Length,
                  arrBuilder.MoveToImmutable());
            }
            else
            {
               nativeBlockSetup = new RasterBlockSetup(new Index2(w, h));
            }

            // Whole-block I/O requires full resolution and IMAGE_STRUCTURE INTERLEAVE equal to
            // BAND (compared case-insensitively), since each GDAL block then holds exactly one
            // band.
            useReadWriteBlock = pyramidLevel == 0 &&
                                "BAND".Equals(ds!.GetMetadataItem("INTERLEAVE", "IMAGE_STRUCTURE"),
                                   StringComparison.OrdinalIgnoreCase);
         }
      }
   }

   private bool blocksAreInitialized;

   public override RasterReaderType ReaderType => RasterReaderType.GDALRaw;
   public override bool AllowInfoXml => false;
   public override bool AllowBstatsBin => false;
   /// <summary>
   /// With driver short name GTiff this gives "GDALRaw(GTiff)"; without a driver name only the
   /// reader type.
   /// </summary>
   public override string DriverName => string.IsNullOrEmpty(driverName) ? ReaderType.ToString() : $"{ReaderType}({driverName})";

   /// <summary>
   /// The base class decides whether the value is accepted; only then, in edit mode with a dataset
   /// and unless DoNotSetSourceNoDataVal is set, the value is written to each GDAL band. A band
   /// that fails is logged and does not change the returned result.
   /// </summary>
   public override bool SetNoDataVal(double? noDataVal)
   {
      lock (lockObject)
      {
         var isOk = base.SetNoDataVal(noDataVal);

         if (isOk)
         {
            if (!DoNotSetSourceNoDataVal && EditMode && ds != null)
            {
               for (var i = 0; i < info.BandCount; i++)
               {
                  var gdalBand = ds.GetRasterBand(bandMap[i]);
                  // A null value removes the band's no-data value instead of setting one.
                  if (noDataVal != null)
                  {
                     try
                     {
                        gdalBand.SetNoDataValue(noDataVal.Value);
                     }
                     catch (Exception e)
                     {
                        GlobalLog.LogError(e);
                     }
                  }
                  else
                  {
                     try
                     {
                        gdalBand.DeleteNoDataValue();
                     }
                     catch (Exception e)
                     {
                        GlobalLog.LogError(e);
                     }
                  }
               }
            }
         }

         return isOk;
      }
   }

   public override bool HasUniqueValueColors(int bandIdx)
   {
      lock (lockObject)
      {
         readColorTables();
         return uniqueValueColors[bandIdx] != null;
      }
   }

   /// <summary>
   /// Runs once per instance: once the array exists, later calls return at once. At levels above 0,
   /// or with no dataset yet, the array stays all null, and it is not reread after a temp dataset
   /// is created later.
   /// </summary>
   private void readColorTables()
   {
      if (uniqueValueColors == null)
      {
         uniqueValueColors = new UniqueValueColors[info.BandCount];
         if (pyramidLevel == 0 && ds != null)
         {
            for (var b = 0; b < info.BandCount; b++)
            {
               var colorTable = ds.GetRasterBand(bandMap[b]).GetColorTable();
               if (colorTable != null)
               {
                  using (colorTable)
                  {
                     // GDAL palette entries are keyed by their index, so pixel value i gets the
                     // colour of entry i.
                     var cnt = colorTable.GetCount();
                     if (cnt > 0)
                     {
                        var dict = new OrderedListDictionary<double, ColorWithName>(cnt);

                        GDALColorEntry colorEntry;
                        for (var i = 0; i < cnt; i++)
                        {
                           colorTable.GetColorEntryAsRGB(i, out colorEntry);
                           // GDAL gives components c1..c3 as red, green and blue and c4 as alpha;
                           // ARGB takes alpha first.
                           dict.Add(i,
                              new ColorWithName(new ARGB((byte)colorEntry.c4, (byte)colorEntry.c1,
                                 (byte)colorEntry.c2, (byte)colorEntry.c3)));
                        }

                        uniqueValueColors[b] = new UniqueValueColors(dict, true);
                     }
                  }
               }
               else
               {
                  // Without a GDAL colour table, a .clr file next to a real local file is used,
                  // for the first band only; a file that fails to load is logged and the band
                  // keeps no colours.
                  if (isRealRawFile)
                  {
                     var clrFilePath = filePath + ".clr";
                     if (b == 0 && FS.FileExists(clrFilePath))
                     {
                        try
                        {
                           uniqueValueColors[b] = UniqueValueColors.LoadFromClrFile(clrFilePath);
                        }
                        catch (Exception e)
                        {
                           GlobalLog.LogWarning(e, $"Problem with {clrFilePath}");
                        }
                     }
                  }
               }
            }
         }
      }
   }

   /// <summary>
   /// Only level 0 carries colour tables; other levels throw before taking the lock.
   /// </summary>
   public override UniqueValueColors? GetUniqueValueColors(int bandIdx)
   {
      if (pyramidLevel != 0) { throw new Exception("Cannot get ColorTable for PyramidLevels."); }

      lock (lockObject)
      {
         readColorTables();
         return uniqueValueColors[bandIdx];
      }
   }

   public override bool CanSetUniqueValueColors => EditMode && pyramidLevel == 0;

   /// <summary>
   /// Stores the colours in the cache first and then writes a GDAL colour table to the band; a GDAL
   /// failure is only logged, so the cached value is kept either way.
   /// </summary>
   public override void SetUniqueValueColors(int bandIx, UniqueValueColors? uniqueValueColors)
   {
      if (pyramidLevel != 0) { throw new Exception("Cannot set ColorTable for PyramidLevels."); }
      if (!EditMode) { throw new Exception("Cannot set ColorTable when not editing raster."); }

      lock (lockObject)
      {
         readColorTables();
         this.uniqueValueColors[bandIx] = uniqueValueColors;
         // A temp raster gets its dataset here, since actualBands only exists once a dataset is
         // open.
         checkDsCreated();

         var gdalBand = actualBands?[bandIx];

         try
         {
            if (uniqueValueColors != null && uniqueValueColors.ColorCount > 0)
            {
               using var colorTbl = new ColorTable(GDALPaletteInterp.GPI_RGB);
               GDALColorEntry colorEntry;
               foreach (var kvp in uniqueValueColors)
               {
                  var color = kvp.Value.Color;
                  colorEntry = new GDALColorEntry(color.Red, color.Green, color.Blue, color.Alpha);
                  // Each key becomes a palette index through an int cast, so keys need to be whole
                  // numbers in the palette range.
                  colorTbl.SetColorEntry((int)kvp.Key, ref colorEntry);
               }

               gdalBand!.SetColorTable(colorTbl);
            }
            else
            {
               // A null or empty colour set removes the band's colour table.
               gdalBand!.SetColorTable(null);
            }
         }
         catch (Exception e)
         {
            GlobalLog.LogError(e);
         }
      }
   }

   private bool onlyLocalData;
   public override bool OnlyLocalData => onlyLocalData;

   public override bool BlocksAreInitialized => blocksAreInitialized;

   /// <summary>
   /// Temp raster: edit mode at level 0 with no dataset; the first write or colour-table change
   /// creates a temp file through checkDsCreated, and Dispose deletes it.
   /// </summary>
   public GDALRawPixelsReaderWriter(RasterInformation info)
   {
      this.info = new RasterInformation(info);

      pyramidLevel = 0;
      fullRasterInfo = this.info;
      overViewIdx = -1;

      editMode = true;
      isTempRaster = true;
      ds = null;
      blocksAreInitialized = false;

      name = "TempRaster";
      isRealRawFile = false;
      onlyLocalData = true;
      lockObject = new object();

      DTYPE = GDALRasterReaderHelpers.getDataType(fullRasterInfo.PixelType);

      bandMap = createDefaultBandMap(fullRasterInfo.BandCount);
      invalidStats = new bool[fullRasterInfo.BandCount];
      invalidHist = new bool[fullRasterInfo.BandCount];

      // Can be turned off, but should not be permanent
      useLockingWhenReading = true;
   }

   /// <summary>
   /// Reader/writer on a GDAL dataset it takes a share of; pyramidLevel 0 reads the full
   /// resolution, a higher level reads the dataset's overview of that size, or resamples the full
   /// resolution when there is none. blocksAreInitialized tells whether the dataset already holds
   /// data (an opened file) or not (a file just created).
   /// </summary>
   public GDALRawPixelsReaderWriter(bool edit, SharedUsageOffer<Dataset> dsOffer, object lockObject, string filePath,
      string[]? openOptions, int pyramidLevel, RasterInformation fullRasterInfo, bool blocksAreInitialized)
   {
      this.lockObject = lockObject;
      this.pyramidLevel = pyramidLevel;
      this.fullRasterInfo = fullRasterInfo;
      // A higher level takes its size from RasterInformation.GetLevelRasterInfo, which overview
      // sizes are compared against below.
      info = pyramidLevel == 0
         ? new RasterInformation(fullRasterInfo)
         : RasterInformation.GetLevelRasterInfo(fullRasterInfo, pyramidLevel);

      // Takes this instance's share of the dataset; Dispose releases it.
      dsUsage = dsOffer.Take();
      ds = dsUsage.Resource;
      driverName = ds.GetDriver().GetShortName();

      editMode = edit;
      // An editable reader for a level above 0 starts with editable pyramids, so its own level
      // readers stay editable.
      editablePyramids = edit && pyramidLevel != 0;
      isTempRaster = false;
      this.blocksAreInitialized = blocksAreInitialized;
      this.filePath = filePath;
      this.openOptions = openOptions;
      isSecretFilePath = RasterHelpers.IsSecretFilePath(filePath);
      name = isSecretFilePath ? "Raster Connection" : IO.Path.GetFileNameWithoutExtension(filePath);
      // Only a level-0 path that is rooted and exists on disk counts as a real file; this enables
      // pyramid creation and .clr loading.
      isRealRawFile = pyramidLevel == 0 && PathEx.IsPathRootedValidNormal(filePath) && FS.FileExists(filePath);
      onlyLocalData = isRealRawFile;

      DTYPE = GDALRasterReaderHelpers.getDataType(fullRasterInfo.PixelType);
      bandMap = createDefaultBandMap(fullRasterInfo.BandCount);
      invalidStats = new bool[fullRasterInfo.BandCount];
      invalidHist = new bool[fullRasterInfo.BandCount];

      if (pyramidLevel != 0)
      {
         // The overview of exactly this level's size is used; GDAL rounds overview sizes up as
         // GetLevelSize does.
         var firstBand = ds.GetRasterBand(bandMap[0]);
         var cnt = firstBand.GetOverviewCount();
         // Stops at the first overview whose width and height both match; the first band's
         // overviews stand for all bands.
         for (var i = 0; i < cnt && overViewIdx == -1; i++)
         {
            var ov = firstBand.GetOverview(i);
            if (ov.XSize == info.Width && ov.YSize == info.Height)
            {
               overViewIdx = i;
            }
         }
      }

      // Needs overViewIdx, so it runs last.
      initBands();
   }

   /// <summary>
   /// Copying needs level 0, a dataset, a non-empty path and no spatial reference override; the
   /// extension checks ignore case.
   /// </summary>
   public override bool CanCreateCopy(string newFile)
   {
      var ext = IO.Path.GetExtension(newFile);
      return pyramidLevel == 0 && beforeSpatRefOverride == null && ds != null && !string.IsNullOrEmpty(newFile) &&
             // Don't save as RASTERLITE RAW to the same file, it will corrupt both the new and the old file
             !ext.Equals(".rale", StringComparison.InvariantCultureIgnoreCase) &&
             !ext.Equals(".rstr", StringComparison.InvariantCultureIgnoreCase);
   }

   /// <summary>
   /// The GDAL driver and its creation options come from the target extension; the parent folder is
   /// created, and the copy runs under the dataset lock and is disposed at once so the new file is
   /// closed.
   /// </summary>
   public override void CreateCopy(ProcessInfo processInfo, string filePath, RasterCreationOptions creationOptions)
   {
      using (var pb = processInfo.Pbc?.Create("Creating Raster Copy", ProgressStyle.Marquee))
      {
         var driverType = GDALRasterReaderHelpers.getDriver(IO.Path.GetExtension(filePath), info, creationOptions,
            out var opts);

         var drv = Gdal.GdalGetDriverByName(driverType);

         string[]? options = null;
         if (opts != null && opts.Count > 0)
         {
            options = opts.ToArray();
         }

         var parentFolder = PathEx.GetParentPath(filePath);
         if (!string.IsNullOrEmpty(parentFolder))
         {
            FS.CreateDirectory(parentFolder);
         }

         lock (lockObject)
         {
            drv.CreateCopy(filePath, ds, 0, options!, GDALProgress.Create(processInfo, pb, false), IntPtr.Zero)
               .Dispose();
         }
      }
   }

   /// <summary>
   /// Identity map to GDAL's one-based band numbers: 3 bands give [1, 2, 3].
   /// </summary>
   private static int[] createDefaultBandMap(int bandCnt)
   {
      var res = new int[bandCnt];
      for (var i = 0; i < bandCnt; i++)
      {
         res[i] = i + 1;
      }

      return res;
   }

   /// <summary>
   /// Only marks stats and histograms as invalid; nothing is recomputed until TryGetBandStats is
   /// forced.
   /// </summary>
   public override void ClearCachedStats()
   {
      for (var i = 0; i < invalidStats.Length; i++)
      {
         invalidStats[i] = true;
         invalidHist[i] = true;
      }
   }

   /// <summary>
   /// Looks for stored exact statistics first, then approximate ones when allowed, and computes
   /// them only when forced; then it reads or computes the default histogram. Without force and
   /// without stored stats it returns null. Failures become null when not forced, and otherwise go
   /// through the fallbacks in the catch block.
   /// </summary>
   public override BandStats? TryGetBandStats(ProcessInfo processInfo, int bandIdx, bool forceStatsComputation,
      bool forceHistComputation, GetStatsMode statsMode)
   {
      // A histogram always comes with full statistics, so histogram forcing also forces full mode
      // and stats computation.
      if (forceHistComputation) { statsMode = GetStatsMode.Full; }

      forceStatsComputation |= forceHistComputation;

      if (ds != null)
      {
         lock (lockObject)
         {
            IProgressBar? progress = null;

            // WMS and WCS datasets are handled alike below: only approximate stats, no histogram
            // computation, and synthetic fallbacks.
            var isWms = ds.GetDriver().GetShortName()
                           .Equals("WMS", StringComparison.InvariantCultureIgnoreCase) ||
                        ds.GetDriver().GetShortName()
                           .Equals("WCS", StringComparison.InvariantCultureIgnoreCase);

            // Reads as isWms || (Approximate && !AlwaysCreateFullStats), since && binds tighter
            // than ||.
            var onlyApprox = isWms || statsMode == GetStatsMode.Approximate &&
                             !RasterReadingWriting.AlwaysCreateFullStats;

            var isApprox = true;
            try
            {
               double min = 0, max = 0, avgImpl = 0, standardDeviation = 0;

               var gdalBand = ds.GetRasterBand(bandMap[bandIdx]);

               var hasStats = false;
               if (!invalidStats[bandIdx])
               {
                  try
                  {
                     // Flags (0, 0): exact stats only, and GDAL is not asked to compute them.
                     hasStats = gdalBand.TryGetStatistics(0, 0, out min, out max, out avgImpl,
                        out standardDeviation);
                  }
                  catch (Exception e)
                  {
                     GlobalLog.LogDebug(e);
                  }

                  if (hasStats)
                  {
                     isApprox = false;
                  }
                  else if (onlyApprox)
                  {
                     try
                     {
                        // Flags (1, 0): approximate stats are accepted, still without computing.
                        hasStats = gdalBand.TryGetStatistics(1, 0, out min, out max, out avgImpl,
                           out standardDeviation);
                     }
                     catch (Exception e)
                     {
                        GlobalLog.LogDebug(e);
                     }

                     if (hasStats)
                     {
                        isApprox = true;
                     }
                  }
               }

               if (!hasStats)
               {
                  if (forceStatsComputation)
                  {
                     Gdal.GDALProgressFuncDelegate? progDlg = null;
                     // A progress bar is shown only when a progress factory exists and the raster
                     // is wider or taller than 3602 pixels; a cancelable process still gets a
                     // progress delegate so GDAL can be stopped.
                     var needsToReportProgress = processInfo.Pbc != null && (info.Width > 3602 || info.Height > 3602); // Only report progress for larger rasters

                     if (needsToReportProgress || processInfo.CanBeCanceled)
                     {
                        if (needsToReportProgress)
                        {
                           progress = processInfo.Pbc?.Create(ResLibGoStrings.Computing_Band_Statistics,
                              ProgressStyle.Marquee);
                        }

                        progDlg = GDALProgress.Create(processInfo, progress, false);
                     }


                     // Computes approximate stats when onlyApprox, else exact ones.
                     gdalBand.ComputeStatistics(onlyApprox ? 1 : 0, out min, out max,
                        out avgImpl, out standardDeviation, progDlg, IntPtr.Zero);
                     hasStats = true;
                     isApprox = onlyApprox;
                     // When exact stats are available after an approximate computation, they
                     // replace the approximate values.
                     if (onlyApprox)
                     {
                        try
                        {
                           if (gdalBand.TryGetStatistics(0, 0, out var minFull, out var maxFull,
                                  out var meanFull, out var stddevFull))
                           {
                              min = minFull;
                              max = maxFull;
                              avgImpl = meanFull;
                              standardDeviation = stddevFull;
                              isApprox = false;
                           }
                        }
                        catch (Exception e)
                        {
                           GlobalLog.LogDebug(e);
                        }
                     }

                     // Only exact results clear the invalid flag, so approximate results leave the
                     // band marked for recomputation.
                     if (!isApprox) // If we have not failed on computing the stats fully
                     {
                        invalidStats[bandIdx] = false; // Stats are now valid
                     }
                  }
                  else
                  {
                     // Not forced and nothing usable: for an invalidated band an approximate
                     // lookup is made, and the flag is cleared when that finds nothing; either way
                     // the result is null.
                     if (invalidStats[bandIdx])
                     {
                        if (!gdalBand.TryGetStatistics(1, 0, out min, out max, out avgImpl,
                               out standardDeviation))
                        {
                           invalidStats[bandIdx] = false;
                        }
                     }

                     return null;
                  }
               }

               // Min above max is treated as no usable range, and all four values become 0.
               if (min > max)
               {
                  min = max = standardDeviation = avgImpl = 0;
               }

               // The no-data count is reported as accurate only for a raster without a no-data
               // value; with one it is 1 and marked inaccurate.
               var bandStats = new BandStats(!fullRasterInfo.HasNoDataVal,
                  fullRasterInfo.HasNoDataVal ? 1 : 0, min, max, avgImpl, standardDeviation, isApprox);

               double histMin = 0;
               double histMax = 0;
               int histBinCnt = 0;
               ulong[]? arr = null;

               var hasHist = false;
               var gotInvalidHisto = false;

               try
               {
                  // Reads a stored default histogram without computing one.
                  hasHist =
                     gdalBand.TryGetDefaultHistogramEx(out histMin, out histMax, out histBinCnt, out arr);
                  // A missing histogram counts as needing computation and clears the invalid flag.
                  if (!hasHist)
                  {
                     gotInvalidHisto = true;
                     invalidHist[bandIdx] = false;
                  }
               }
               catch (Exception e)
               {
                  GlobalLog.LogDebug(e);
               }

               // A histogram that was invalidated is discarded, so it will be computed again when
               // forced.
               if (hasHist && invalidHist[bandIdx])
               {
                  hasHist = false;
                  gotInvalidHisto = true;
               }

               // Non-short-circuit &, which gives the same result as && for these two bools.
               if (!hasHist & forceHistComputation)
               {
                  if (gotInvalidHisto && !isWms)
                  {
                     Gdal.GDALProgressFuncDelegate? progDlg = null;
                     var needsToReportProgress = processInfo.Pbc != null && (info.Width > 3602 || info.Height > 3602); // Only report progress for larger rasters

                     if (needsToReportProgress || processInfo.CanBeCanceled)
                     {
                        // Reuses the statistics progress bar when there is one, resetting it to 0
                        // with a new status.
                        if (progress == null && needsToReportProgress)
                        {
                           progress = processInfo.Pbc?.Create(ResLibGoStrings.Computing_Histogram,
                              ProgressStyle.Marquee);
                        }
                        else if (progress != null)
                        {
                           progress.SetProgress(0);
                           progress.SetStatus(ResLibGoStrings.Computing_Histogram);
                        }

                        progDlg = GDALProgress.Create(processInfo, progress, false);
                     }

                     // The trailing 1 forces GDAL to compute the histogram when none is stored.
                     hasHist = gdalBand.TryGetDefaultHistogramEx(out histMin, out histMax, out histBinCnt,
                        out arr, 1, progDlg, IntPtr.Zero);
                  }
               }

               if (hasHist)
               {
                  if (histBinCnt > 0 && arr != null)
                  {
                     invalidHist[bandIdx] = false;

                     // Bins are equal width: histMin 0, histMax 256 and 256 bins give width 1;
                     // when min equals max the width would be 0 and becomes 1.
                     var binWidth = (histMax - histMin) / histBinCnt;
                     if (binWidth == 0)
                     {
                        binWidth = 1;
                     }

                     bandStats.hist = new FixedBinWidthHistogram(histMin, binWidth, new ULongBinArray(arr));
                  }
                  else
                  {
                     // A histogram reported without bins is replaced by an empty histogram over
                     // the stats' min and max.
                     var minMax = new MinMax(bandStats.min, bandStats.max);
                     bandStats.hist = CombinableHistogram.CreateHistogram(info.PixelType, ref minMax,
                        BinArrayType.BinArrayDictionarySerializableWithHashSet);
                  }
               }
               else
               {
                  // When forced and nothing was found, WMS/WCS get an empty histogram and other
                  // drivers throw.
                  if (forceHistComputation)
                  {
                     if (isWms)
                     {
                        var minMax = new MinMax(bandStats.min, bandStats.max);
                        bandStats.hist = CombinableHistogram.CreateHistogram(info.PixelType, ref minMax,
                           BinArrayType.BinArrayDictionarySerializableWithHashSet);
                     }
                     else
                     {
                        throw new Exception("Could not compute histogram.");
                     }
                  }
               }


               return bandStats;
            }
            catch (OperationCanceledException)
            {
               // Cancellation propagates unchanged and skips every fallback.
               throw;
            }
            catch (Exception e)
            {
               // Unforced failures are only logged at debug level and give null.
               if (!forceStatsComputation)
               {
                  GlobalLog.LogDebug(e);
                  return null;
               }

               try
               {
                  if (progress != null)
                  {
                     progress.Dispose();
                     progress = null;
                  }

                  // The error text is matched to detect a band whose pixels are all no data.
                  if (e.Message.Contains("no valid pixels found"))
                  {
                     // An approximate attempt is retried once in full mode.
                     if (onlyApprox && !isWms)
                     {
                        var bandStats =
                           TryGetBandStats(processInfo, bandIdx, forceStatsComputation,
                              forceHistComputation, GetStatsMode.Full);
                        return bandStats;
                     }
                     else
                     {
                        // Otherwise every pixel counts as no data; the count is multiplied as
                        // long, since 50000 x 50000 would overflow int.
                        var bandStats = new BandStats(true,
                           (long)info.Width * info.Height,
                           0, 0, 0, 0, false);
                        var minMax = new MinMax(bandStats.min, bandStats.max);
                        bandStats.hist = CombinableHistogram.CreateHistogram(info.PixelType, ref minMax,
                           BinArrayType.BinArrayDictionarySerializableWithHashSet);
                        return bandStats;
                     }
                  }

                  // When full stats fail, the approximate result is returned with its values and
                  // histogram, but with isApprox set to false.
                  if (!onlyApprox && !forceHistComputation && !RasterReadingWriting.AlwaysCreateFullStats)
                  {
                     // Try to get approximate BandStats if full stats fail
                     var approxStats =
                        TryGetBandStats(processInfo, bandIdx, forceStatsComputation, forceHistComputation,
                           GetStatsMode.Approximate);
                     return new BandStats(approxStats.noDataValCntIsAccurate, approxStats.noDataValCnt,
                        approxStats.min, approxStats.max, approxStats.mean, approxStats.stdDev,
                        false) {
                        hist = approxStats.hist
                     };
                  }

                  // For WMS/WCS a synthetic range is used: the pixel type's possible range clamped
                  // to -32768..65535, the mean as the truncated midpoint and the standard
                  // deviation as a quarter of the range (0..255 gives mean 127 and stdDev 63.75).
                  if (isWms)
                  {
                     RasterHelpers.GetPossibleMinMax(info.PixelType, info.NullableNoDataValue, out var min,
                        out var max);
                     min = Math.Max(-32768, min);
                     max = Math.Min(65535, max);

                     if (min > max)
                     {
                        min = max = 0;
                     }

                     var avgImpl = (int)((min + max) / 2);
                     var stdDev = (max - min) / 4;
                     var bandStats =
                        new BandStats(!info.HasNoDataVal, info.HasNoDataVal ? 1 : 0, min, max, avgImpl,
                           stdDev, false);
                     if (forceHistComputation)
                     {
                        var minMax = new MinMax(min, max);
                        bandStats.hist = CombinableHistogram.CreateHistogram(info.PixelType, ref minMax,
                           BinArrayType.BinArrayDictionarySerializableWithHashSet);
                     }

                     return bandStats;
                  }

                  // Rethrows the original error, which the catch below wraps as "Could not compute
                  // statistics" with that error inside.
                  throw;
               }
               catch (OperationCanceledException)
               {
                  throw;
               }
               catch
               {
                  throw new Exception("Could not compute statistics", e);
               }
            }
            finally
            {
               try
               {
                  // In read-only mode the cache is flushed, and flush errors are logged, not
                  // thrown.
                  if (!EditMode)
                  {
                     ds.FlushCache(); //  If stats are computed, some raster formats write the results and we should try to flush cache
                  }
               }
               catch (Exception ex)
               {
                  GlobalLog.LogWarning(ex, "Problem flushing stats after computation.");
               }

               progress?.Dispose();
            }
         }
      }

      // Reached only without a dataset: forced requests throw, others get null.
      if (forceStatsComputation)
      {
         throw new Exception("Could not compute stats because GDAL Dataset is not even created.");
      }

      return null;
   }


   /// <summary>
   /// Flushes and releases this share under the lock; a release error is logged as a warning in
   /// read-only mode and as an error when editing. If the dataset has been disposed and this is a
   /// temp raster, its files are deleted.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      if (disposing)
      {
         if (dsUsage != null)
         {
            lock (lockObject)
            {
               FlushCache();

               try
               {
                  dsUsage.Dispose();
               }
               catch (Exception e)
               {
                  if (!editMode)
                  {
                     GlobalLog.LogWarning(e);
                  }
                  else
                  {
                     GlobalLog.LogError(e);
                  }
               }

               if (ds!.IsDisposed)
               {
                  if (isTempRaster)
                  {
                     FS.DeleteRasterFiles(filePath);
                  }
               }
            }
         }

         // Cleared even when no share was held, so later calls see no dataset.
         dsUsage = null!;
         ds = null;

         noDataBlock?.Dispose();
         noDataBlock = null!;

         disposeAdviseReadData();
      }
   }

   /// <summary>
   /// Per band, Keep touches only stats or histograms that were invalidated, and any other action
   /// touches both. Stats metadata is removed, then present stats are rewritten or recomputed, and
   /// bands still reporting a histogram are collected by GDAL band number. Approximate actions
   /// reopen the file read-only to write the given stats and histograms; finally histogram items
   /// are removed from the .aux.xml file. The reader is disposed in every path.
   /// </summary>
   public override void HandleStatsAndDispose(ReaderStatsAction[]? actions, RasterInfoAndStats? info)
   {
      if (actions != null && !IsTempRaster && pyramidLevel == 0 && ds != null)
      {
         lock (lockObject)
         {
            // r can later be replaced by a reopened reader, and the final Dispose goes to
            // whichever one is current.
            var r = this;

            var fp = r.FilePath;
            var bmap = r.bandMap;
            var badHist = new Dictionary<int, ReaderStatsAction>();

            for (var bandIdx = 0; bandIdx < actions.Length; bandIdx++)
            {
               var hasStats = false;
               var hasHist = false;

               if (actions[bandIdx] == ReaderStatsAction.Keep)
               {
                  // With Keep, stats are redone only when invalidated, and a histogram also when
                  // only it was invalidated.
                  hasStats = invalidStats[bandIdx];
                  hasHist = hasStats || invalidHist[bandIdx];
               }
               else
               {
                  hasStats = true;
                  hasHist = true;
               }

               if (hasStats || hasHist)
               {
                  var gdalBand = r.ds!.GetRasterBand(bmap[bandIdx]);

                  // Remove Statistics_ from .aux.xml-file
                  try
                  {
                     var md = gdalBand.GetMetadata(null);
                     if (md != null)
                     {
                        // STATISTICS_ removes every statistics key; when only the histogram is
                        // affected, only keys starting with STATISTICS_HIST are removed.
                        var mdPrefix = hasStats ? "STATISTICS_" : "STATISTICS_HIST";
                        foreach (var item in md)
                        {
                           if (item.StartsWith(mdPrefix, StringComparison.InvariantCultureIgnoreCase))
                           {
                              // The metadata key is the text before '='; setting it to null
                              // removes it.
                              var i = item.IndexOf('=');
                              if (i > 0)
                              {
                                 _ = gdalBand.SetMetadataItem(item[..i], null);
                              }
                           }
                        }
                     }
                  }
                  catch (Exception e)
                  {
                     GlobalLog.LogWarning(e, "Problem trying to remove statistics metadata.");
                  }

                  double statsMin, statsMax, statsMean, statsStdDev;

                  // Override stats, so there is a stats entry for all bands
                  if (hasStats)
                  {
                     try
                     {
                        // Only a band that already has some stats (approximate allowed, not
                        // forced) is rewritten.
                        if (gdalBand.TryGetStatistics(1, 0, out statsMin, out statsMax, out statsMean,
                               out statsStdDev))
                        {
                           var overrideStat = info?.getBandStats(bandIdx);
                           // Exact stats supplied by the caller are written directly; otherwise
                           // they are recomputed, exactly when exact stats existed and
                           // approximately when not.
                           if (overrideStat != null && !overrideStat.isApprox)
                           {
                              gdalBand.SetStatistics(overrideStat.min, overrideStat.max, overrideStat.mean,
                                 overrideStat.stdDev);
                           }
                           else
                           {
                              var hasFullStats = gdalBand.TryGetStatistics(0, 0, out statsMin, out statsMax,
                                 out statsMean, out statsStdDev);
                              gdalBand.ComputeStatistics(hasFullStats ? 0 : 1, out statsMin, out statsMax,
                                 out statsMean, out statsStdDev, null, IntPtr.Zero);
                           }
                        }
                     }
                     catch (Exception e)
                     {
                        GlobalLog.LogWarning(e, "Problem trying to override stats.");
                     }
                  }

                  if (hasHist)
                  {
                     try
                     {
                        // A band still reporting a default histogram is marked for removal from
                        // .aux.xml by its one-based GDAL band number.
                        if (gdalBand.TryGetDefaultHistogramEx(out _, out _, out _, out _))
                        {
                           badHist.TryAdd(bmap[bandIdx], ReaderStatsAction.Invalidate);
                        }
                     }
                     catch (Exception e)
                     {
                        GlobalLog.LogWarning(e, "Problem trying to check for invalid histogram.");
                     }
                  }
               }
            }

            if (actions.Any(a => a == ReaderStatsAction.Approximate))
            {
               if (r.EditMode)
               {
                  // An editing reader is disposed and the file reopened read-only, without
                  // creating pyramids; a reopened reader of another pixel type is disposed, r
                  // stays null and nothing more is written.
                  r.Dispose();

                  var newR =
                     RasterCreator.OpenRasterReader(fp, false, NeverCreatePyramid.Instance);
                  r = newR as GDALRawPixelsReaderWriter<TPixelType>;
                  if (r == null)
                  {
                     newR?.Dispose();
                     GlobalLog.LogWarning("The reopened raster was not of the expected pixeltype.");
                  }
               }

               if (r != null)
               {
                  for (var bandIdx = 0; bandIdx < actions.Length; bandIdx++)
                  {
                     if (actions[bandIdx] == ReaderStatsAction.Approximate)
                     {
                        var newStats = info?.getBandStats(bandIdx);
                        // Only exact stats supplied by the caller are written.
                        if (newStats != null && !newStats.isApprox)
                        {
                           var gdalBand = r.ds!.GetRasterBand(bmap[bandIdx]);
                           gdalBand.SetStatistics(newStats.min, newStats.max, newStats.mean, newStats.stdDev);

                           // The histogram range runs from the lower border of the first bin to
                           // the upper border of the last, and the counts are copied bin by bin.
                           if (newStats.hist is { BinCount: > 0 })
                           {
                              var h = newStats.hist;
                              var histBinCnt = new ulong[h.BinCount];
                              h.GetBinBorder(0, out var minAll, out _);
                              h.GetBinBorder(histBinCnt.Length - 1, out _, out var maxAll);
                              for (var i = 0; i < histBinCnt.Length; i++)
                              {
                                 histBinCnt[i] = h.GetCount(i);
                              }

                              gdalBand.SetDefaultHistogramEx(minAll, maxAll, histBinCnt);

                              // Marks the band so that the first histogram item is kept in
                              // .aux.xml rather than all of them being removed.
                              if (badHist.ContainsKey(bmap[bandIdx]))
                              {
                                 badHist[bmap[bandIdx]] = ReaderStatsAction.Approximate;
                              }
                           }
                        }
                     }
                  }
               }
            }

            r?.Dispose();

            if (badHist.Count > 0)
            {
               try
               {
                  var hasAuxFile = fp + ".aux.xml";
                  if (IO.File.Exists(hasAuxFile))
                  {
                     var xmlDoc = new XmlDocument();
                     xmlDoc.Load(hasAuxFile);
                     var pamRasters = xmlDoc.GetElementsByTagName("PAMRasterBand");

                     var foundHists = false;
                     foreach (XmlNode pamRaster in pamRasters)
                     {
                        // The band attribute is one-based, matching the keys taken from bmap.
                        var band = int.Parse(pamRaster.Attributes["band"]!.Value);
                        if (badHist.TryGetValue(band, out var val))
                        {
                           if (pamRaster.SelectSingleNode("Histograms") is { } histograms)
                           {
                              var hists = histograms.SelectNodes("HistItem")?.Cast<XmlNode>().ToArray();
                              if (hists != null)
                              {
                                 // Invalidate removes every HistItem; Approximate keeps the first
                                 // one (with 3 items, items 2 and 3 are removed).
                                 for (var i = val == ReaderStatsAction.Approximate ? 1 : 0;
                                      i < hists.Length;
                                      i++)
                                 {
                                    histograms.RemoveChild(hists[i]);
                                    foundHists = true;
                                 }
                              }
                           }
                        }
                     }

                     // The file is saved only when something was removed.
                     if (foundHists)
                     {
                        xmlDoc.Save(hasAuxFile);
                     }
                  }
               }
               catch (Exception e)
               {
                  GlobalLog.LogWarning(e, "Could not remove histograms from .aux.xml");
               }
            }
         }
      }
      else
      {
         // Without actions, for temp rasters, at levels above 0 or without a dataset, the reader
         // is only disposed.
         base.Dispose();
      }
   }

   /// <summary>
   /// Only an editing level-0 reader with a dataset flushes; other levels share the dataset with
   /// it.
   /// </summary>
   public override void FlushCache()
   {
      if (ds != null && pyramidLevel == 0 && EditMode)
      {
         lock (lockObject)
         {
            ds.FlushCache();
         }
      }
   }

   /// <summary>
   /// Creates the temp raster's dataset on first need: a new temp .img file with optimal creation
   /// options in its own shared pool, then the bands are set up. Later calls do nothing while
   /// dsUsage is set.
   /// </summary>
   private void checkDsCreated()
   {
      if (dsUsage == null)
      {
         const string ending = ".img";

         var fullTempFileName = RasterHelpers.getNewTempRasterFilePath(ending);

         dsUsage = new SharedResourcePool<Dataset>()
            .MakeShared(GDALRasterReaderHelpers.createDataset(fullTempFileName, info, RasterCreationOptions.Optimal)!);
         ds = dsUsage.Resource;
         driverName = ds.GetDriver().GetShortName();
         filePath = fullTempFileName;
         openOptions = null;

         initBands();
      }
   }

   public override bool HasPyramids
   {
      get
      {
         try
         {
            // Checks the first band's overviews; GDAL errors give false.
            return pyramidLevel == 0 && ds != null && ds.GetRasterBand(1).GetOverviewCount() > 0;
         }
         catch (Exception e)
         {
            GlobalLog.LogDebug(e, "GDAL GetOverviewCount failed.");
            return false;
         }
      }
   }

   /// <summary>
   /// Needs level 0, a real local file, a dataset and at least one possible level.
   /// </summary>
   public override bool CanCreatePyramid =>
      pyramidLevel == 0 && isRealRawFile && ds != null && GetMaxPyramidLevel() > 0;

   public override int GetMaxPyramidLevel()
   {
      // For the MBTiles driver the limit comes from RasterInformation.GetMaxPyramidLevel for the
      // raster size; other drivers use the base rule.
      if ("MBTiles".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
      {
         return RasterInformation.GetMaxPyramidLevel(info.Width, info.Height, 1, 1);
      }

      return base.GetMaxPyramidLevel();
   }

   /// <summary>
   /// GDAL config options set with Cpl.SetConfigOption are process-wide, so overview builds and
   /// removals are serialised here; as a static field of a generic class there is one lock per
   /// pixel type. It is always taken before lockObject.
   /// </summary>
   public static readonly object createOverviewsLock = new();

   public override void CreatePyramid(ProcessInfo processInfo, PyramidOptions? pyramidOptions)
   {
      if (!CanCreatePyramid) { throw new Exception("Cannot create Pyramid Level!"); }

      pyramidOptions = pyramidOptions ?? PyramidOptions.Optimal;

      // With a colour table in the first band, nearest resampling is used, so that overview pixels
      // stay valid palette indices.
      var hasColorTable = HasUniqueValueColors(0);

      var resampleType = hasColorTable
         ? PyramidResampleType.NEAREST.ToString()
         : pyramidOptions.ResampleType.ToString();


      try
      {
         var maxLevel = GetMaxPyramidLevel();
         var factors = pyramidOptions.DetermineLevels.DetermineFactors(info, maxLevel);
         if (factors != null && factors.Length > 0)
         {
            lock (createOverviewsLock)
            {
               lock (lockObject)
               {
                  using var progress =
                     processInfo.Pbc?.Create(ResLibGoStrings.Creating_Pyramid);

                  string? previousTiffUseOverviews = null;
                  try
                  {
                     // TIFF_USE_OVR=FALSE makes GeoTIFF overviews internal; the previous value is
                     // restored in the outer finally.
                     if (pyramidOptions.PreferInternalPyramids)
                     {
                        previousTiffUseOverviews = Cpl.GetConfigOption("TIFF_USE_OVR", "");
                        Cpl.SetConfigOption("TIFF_USE_OVR", "FALSE");
                     }

                     if (!string.IsNullOrEmpty(pyramidOptions.Compression))
                     {
                        if ("AUTO".Equals(pyramidOptions.Compression, StringComparison.InvariantCultureIgnoreCase) )
                        {
                           // AUTO uses JPEG for 3-band byte rasters without a colour table;
                           // everything else gets DEFLATE or LZW, as configured, with TIFF
                           // predictor 2 (horizontal differencing).
                           if (!hasColorTable && info.BandCount == 3 && info.PixelType == RasterPixelType.PT_UCHAR) { Cpl.SetConfigOption("COMPRESS_OVERVIEW", "JPEG"); }
                           else
                           {
                              // LZW or DEFLATE
                              if (RasterReadingWriting.CompressPyramidsPreferDeflateOverLZW)
                              {
                                 Cpl.SetConfigOption("COMPRESS_OVERVIEW",
                                    "DEFLATE");
                              }
                              else
                              {
                                 Cpl.SetConfigOption("COMPRESS_OVERVIEW",
                                    "LZW");
                              }

                              var pred = 2;
                              Cpl.SetConfigOption("PREDICTOR_OVERVIEW",
                                 pred.ToString(
                                    System.Globalization.CultureInfo.InvariantCulture));
                           }
                        }
                        else
                        {
                           Cpl.SetConfigOption("COMPRESS_OVERVIEW",
                              pyramidOptions.Compression);
                        }
                     }

                     // "NO" is used as the fallback when the option was not set before.
                     var previousUseRrd = "NO";
                     var previousHfaUseRrd = "NO";
                     if (pyramidOptions.ForceRRD)
                     {
                        previousUseRrd = Cpl.GetConfigOption("USE_RRD", previousUseRrd);
                        previousHfaUseRrd = Cpl.GetConfigOption("HFA_USE_RRD", previousHfaUseRrd);
                        Cpl.SetConfigOption("USE_RRD", "YES");
                        Cpl.SetConfigOption("HFA_USE_RRD", "YES");
                     }

                     try
                     {
                        // Builds one overview level for each factor, with progress and
                        // cancellation through GDALProgress.
                        ds!.BuildOverviews(resampleType, factors,
                           GDALProgress.Create(processInfo, progress, false),
                           IntPtr.Zero);
                     }
                     finally
                     {
                        // COMPRESS_OVERVIEW is reset to empty after the build, whether it succeeds
                        // or fails.
                        Cpl.SetConfigOption("COMPRESS_OVERVIEW", string.Empty);
                        if (pyramidOptions.ForceRRD)
                        {
                           Cpl.SetConfigOption("USE_RRD",
                              previousUseRrd);
                           Cpl.SetConfigOption("HFA_USE_RRD",
                              previousHfaUseRrd);
                        }
                     }
                  }
                  finally
                  {
                     if (pyramidOptions.PreferInternalPyramids)
                     {
                        Cpl.SetConfigOption("TIFF_USE_OVR",
                           previousTiffUseOverviews);
                     }
                  }
               }
            }
         }
      }
      catch (Exception e)
      {
         // On failure the pyramid files of filePath are deleted, and errors during that deletion
         // are ignored.
         try
         {
            foreach (var rasterPyramidPath in FS.GetRasterPyramidFiles(filePath))
            {
               FS.DeleteFile(rasterPyramidPath);
            }
         }
         catch
         {
            // ignored
         }

         // GDAL's "User terminated" message becomes an OperationCanceledException so callers can
         // treat it as cancellation.
         if (e.Message == "User terminated")
         {
            throw new OperationCanceledException(e.Message, e);
         }

         throw;
      }
   }

   /// <summary>
   /// Removes overviews by building with an empty factor list; this needs level 0, a real file, a
   /// dataset and edit mode, and otherwise does nothing.
   /// </summary>
   public override void DeletePyramid()
   {
      if (pyramidLevel == 0 && isRealRawFile && ds != null)
      {
         lock (createOverviewsLock)
         {
            if (EditMode)
            {
               lock (lockObject)
               {
                  var previousUseTifOverviews = Cpl.GetConfigOption("TIFF_USE_OVR", "");

                  try
                  {
                     Cpl.SetConfigOption("TIFF_USE_OVR", "FALSE");

                     ds.BuildOverviews(PyramidResampleType.NEAREST.ToString(), Array.Empty<int>(),
                        null,
                        IntPtr.Zero);
                  }
                  finally
                  {
                     Cpl.SetConfigOption("TIFF_USE_OVR", previousUseTifOverviews);
                  }
               }
            }
         }
      }
   }

   public override void MakePyramidEditable(bool editable)
   {
      editablePyramids = editable;
   }

   /// <summary>
   /// Read-only readers, and editors with editable pyramids, get a GDAL-backed reader for the level
   /// that shares this dataset and lock, with blocks marked initialized; other cases fall back to
   /// the base class.
   /// </summary>
   public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
   {
      if (!EditMode || editablePyramids)
      {
         if (dsUsage != null)
         {
            lock (lockObject)
            {
               return new GDALRawPixelsReaderWriter<TPixelType>(editablePyramids,
                  dsUsage.OfferShare(), lockObject,
                  filePath, openOptions,
                  newLevelIdx, fullRasterInfo, true);
            }
         }
      }

      return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
   }

   /// <summary>
   /// Guards disposal of adviseReadData.
   /// </summary>
   private readonly ReaderWriterLockSlim adviseReadLock = new();
   private AdviseReadData? adviseReadData;
   public override void ClearAdviseRead()
   {
      disposeAdviseReadData();
   }

   /// <summary>
   /// The check outside the lock is followed by a dispose under the write lock.
   /// </summary>
   private void disposeAdviseReadData()
   {
      if (adviseReadData != null)
      {
         adviseReadLock.EnterWriteLock();
         try
         {
            MiscHelpers.Dispose(ref adviseReadData!);
         }
         finally
         {
            adviseReadLock.ExitWriteLock();
         }
      }
   }

   /// <summary>
   /// Holds one pinned buffer with several bands laid out BandStride elements apart; IndexExtent is
   /// the area it covers.
   /// </summary>
   public class AdviseReadData : IDisposable
   {
      private readonly PinnedData buffer;
      private readonly Index2 Size;
      private readonly LongIndex2 Stride;
      public readonly IndexExtent IndexExtent;
      private readonly long BandStride;
      private readonly int[] dataBandIndices;

      public unsafe PinnedSpan2D<TPixelType> GetSpan(int bandIndex)
      {
         // The byte offset is channelIndex * BandStride * pixel size: channel 2 with BandStride
         // 65536 and float pixels starts 524288 bytes in.
         var channelIndex = dataBandIndices[bandIndex];
         return new PinnedSpan2D<TPixelType>((TPixelType*)(buffer.Pointer + (nint)(channelIndex * BandStride * sizeof(TPixelType))),
            Size, Stride);
      }

      public void Dispose()
      {
         buffer.Dispose();
      }
   }

   #region Utilities
   /// <summary>
   /// Converts a level pixel extent into full-resolution pixels, clamped to the raster: at level 2,
   /// X 10..19 becomes 40..79, and an end past the width is cut to width - 1.
   /// </summary>
   private IndexExtent GetFullLevelIndexExtent(in IndexExtent indexExtent)
   {
      IndexExtent fullLevelIndexExtent = default;
      if (pyramidLevel == 0)
      {
         fullLevelIndexExtent = indexExtent;
      }
      else
      {
         fullLevelIndexExtent.Start.X = Math.Min(fullRasterInfo.Width - 1,indexExtent.Start.X << pyramidLevel);
         fullLevelIndexExtent.Start.Y = Math.Min(fullRasterInfo.Height - 1,indexExtent.Start.Y << pyramidLevel);
         fullLevelIndexExtent.End.X = Math.Min(fullRasterInfo.Width, (indexExtent.End.X + 1) << pyramidLevel)-1;
         fullLevelIndexExtent.End.Y = Math.Min(fullRasterInfo.Height, (indexExtent.End.Y + 1) << pyramidLevel)-1;
      }

      return fullLevelIndexExtent;
   }

   #endregion

   #region MetaData
   public override string[]? GetMetaDataDomainList()
   {
      // Throws a NullReferenceException when there is no dataset.
      return ds!.GetMetadataDomainList();
   }

   /// <summary>
   /// Two names are served without asking GDAL: PYRAMIDLEVELS lists the first band's overview sizes
   /// and COLORINTERPRETATION each band's colour role; other domains go to the dataset. GDAL errors
   /// in the first two give null.
   /// </summary>
   public override string[]? GetMetaData(string domain)
   {
      lock (lockObject)
      {
         if (domain == "PYRAMIDLEVELS")
         {
            try
            {
               var firstBand = ds!.GetRasterBand(1);
               var overView = firstBand.GetOverviewCount();
               if (overView > 0)
               {
                  var res = new string[overView];
                  for (var i = 0; i < overView; i++)
                  {
                     var ovBand = firstBand.GetOverview(i);
                     // Gives entries such as "SIZE=512x256".
                     res[i] = $"SIZE={ovBand.XSize}x{ovBand.YSize}";
                  }

                  return res;
               }
            }
            catch
            {
               // ignore
            }

            return null;
         }

         if (domain == "COLORINTERPRETATION")
         {
            try
            {
               var cnt = approxBands!.Length;
               if (cnt > 0)
               {
                  var res = new string[cnt];
                  for (var i = 0; i < cnt; i++)
                  {
                     var val = Gdal.GetColorInterpretationName(approxBands![i]
                        .GetRasterColorInterpretation());
                     // Band numbers are one-based, as in "Band1=Red".
                     res[i] = $"Band{i + 1}={val}";
                  }

                  return res;
               }
            }
            catch
            {
               // ignore
            }

            return null;
         }

         return ds?.GetMetadata(domain);
      }
   }

   public override string? GetMetaDataItem(string name, string? domain)
   {
      lock (lockObject)
      {
         return ds?.GetMetadataItem(name, domain);
      }
   }

   /// <summary>
   /// Without a dataset the base class keeps the item.
   /// </summary>
   public override void SetMetaDataItem(string name, string? domain, string value)
   {
      lock (lockObject)
      {
         if (ds != null)
         {
            ds.SetMetadataItem(name, value, domain);
         }
         else
         {
            base.SetMetaDataItem(name, domain, value);
         }
      }
   }
   #endregion MetaData

   #region Block API
   /// <summary>
   /// Reports the first band's block size, or -1 for both without a dataset.
   /// </summary>
   public override void GetNativeBlockSize(out int w, out int h)
   {
      lock (lockObject)
      {
         if (ds != null)
         {
            ds.GetRasterBand(1).GetBlockSize(out w, out h);
         }
         else
         {
            w = -1;
            h = -1;
         }
      }
   }

   public override RasterBlockSetup? NativeBlockSetup => nativeBlockSetup;

   /// <summary>
   /// Buffer of no-data pixels reused for writing blocks without data.
   /// </summary>
   PinnedMemoryL<TPixelType>? noDataBlock;
   /// <summary>
   /// Grows only: a request for 256x256 = 65536 pixels allocates, and smaller later requests reuse
   /// that buffer. A zero no-data value relies on zero-initialised memory; other values are filled
   /// in explicitly.
   /// </summary>
   private unsafe TPixelType* getNoDataPtr(long size)
   {
      if (noDataBlock == null || noDataBlock.Length < size)
      {
         noDataBlock?.Dispose();
         noDataBlock = null!;

         var noDataValue = NumericConverter<TPixelType>.GetNoDataValue(info.NullableNoDataValue);
         var isZero = Generic.IsEqual(noDataValue, default(TPixelType));
         var allocated = PinnedMemoryL.Create<TPixelType>(size, isZero, allocatorMode);
         if (!isZero)
         {
            var span = allocated.GetSpan();

            IndexStartEndL range = new IndexStartEndL(span.Length);
            span.SetRangeUnsafe(ref range, noDataValue);
         }

         noDataBlock = allocated;
      }

      return noDataBlock.GetSpan().Pointer;
   }

   /// <summary>
   /// Fills the block from the GDAL bands: each data channel of the block (the combined channels
   /// of the setup, or the one band bandIndex) is read into its place with the block's strides;
   /// a native-sized block of a band-interleaved file is read as a whole GDAL block. Without a
   /// dataset (a temp raster not written yet) the block keeps initValue.
   /// </summary>
   public override unsafe void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block,
      TPixelType initValue)
   {
      // The block is initialised to initValue before the dataset check, so it is ready even when
      // nothing is read.
      InitBlock(blockSetup, block, false, initValue, allocatorMode);
      if (ds == null || approxBands == null)
      {
         return;
      }

      // Reads take the shared lock while useLockingWhenReading is set.
      if (useLockingWhenReading)
      {
         lock (lockObject)
         {
            transferBlock(blockSetup, bandIndex, block, false);
         }
      }
      else
      {
         transferBlock(blockSetup, bandIndex, block, false);
      }
   }

   /// <summary>
   /// Writes the block's data channels into the GDAL bands (creating the temp dataset on first
   /// write); a block without data is written as no data.
   /// </summary>
   public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
   {
      // Writing needs edit mode, and at a level above 0 a matching overview, or it throws.
      if (!EditMode) { throw new Exception("Cannot write to a raster that is not in edit mode."); }

      lock (lockObject)
      {
         checkDsCreated();
         if (actualBands == null) { throw new Exception("This pyramid level has no overview to write to."); }

         transferBlock(blockSetup, bandIndex, block, true);
      }
   }

   /// <summary>
   /// Moves one block between its memory and the GDAL bands in either direction. The window comes
   /// from the block index; blocks without data are written from the no-data buffer; whole-block
   /// I/O is used when the block matches the native layout, and windowed ReadRaster/WriteRaster
   /// otherwise.
   /// </summary>
   private unsafe void transferBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, bool write)
   {
      // Block (2, 1) of 256x256 starts at pixel (512, 256); in a 600x400 raster only 88x144 pixels
      // are valid.
      var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
      var w = Math.Min(block.ValidSize.X, info.Width - start.X);
      var h = Math.Min(block.ValidSize.Y, info.Height - start.Y);
      // Nothing to do for a block wholly outside the raster.
      if (w <= 0 || h <= 0)
      {
         return;
      }

      // Level pixels are read from the full resolution (GDAL resamples them) only when the level
      // has no overview of its own.
      var window = new IndexExtent(start.X, start.Y, start.X + w - 1, start.Y + h - 1);
      if (!hasCorrectResolutionData)
      {
         window = GetFullLevelIndexExtent(window);
      }

      // Whole-block I/O needs same-size, non-compact, non-pixel-interleaved blocks on a
      // band-interleaved level-0 file.
      var wholeNativeBlock = useReadWriteBlock && nativeBlockSetup != null &&
                             nativeBlockSetup.BlockSize.Equals(blockSetup.BlockSize) &&
                             !blockSetup.CompactBlocks && !blockSetup.PixelInterleaved;

      var pixelSize = sizeof(TPixelType);
      var hasData = block.pinnedData != null && block.pinnedData.Pointer != IntPtr.Zero;
      // A setup without combined channels moves only bandIndex.
      var channelCount = blockSetup.CombinedChannelIndices.IsDefault ? 1 : blockSetup.CombinedChannelIndices.Length;
      for (var c = 0; c < channelCount; c++)
      {
         var b = bandIndex;
         var dataIndex = 0;
         if (!blockSetup.CombinedChannelIndices.IsDefault)
         {
            b = blockSetup.CombinedChannelIndices[c].BandIndex;
            dataIndex = blockSetup.CombinedChannelIndices[c].DataIndex;
         }

         // Writes go to the bands holding this level's own pixels, and reads may come from the
         // full-resolution bands.
         var gdalBand = write ? actualBands![b] : approxBands![b];
         if (!hasData)
         {
            // A block without data (only when writing) goes out as no data.
            gdalBand.WriteRaster(window.Start.X, window.Start.Y, window.Width, window.Height,
               (IntPtr)getNoDataPtr((long)w * h), w, h, DTYPE, pixelSize, (long)w * pixelSize);
            continue;
         }

         // A channel's data starts dataIndex * BandStride pixels into the block.
         var ptr = (IntPtr)((byte*)block.data + dataIndex * block.BandStride * pixelSize);
         // ReadBlock/WriteBlock do no type conversion, so the band type must equal DTYPE.
         if (wholeNativeBlock && gdalBand.DataType == DTYPE)
         {
            if (write)
            {
               gdalBand.WriteBlock(block.BlockIndex.X, block.BlockIndex.Y, ptr);
            }
            else
            {
               gdalBand.ReadBlock(block.BlockIndex.X, block.BlockIndex.Y, ptr);
            }
         }
         else if (write)
         {
            // The buffer is w x h while the window can be larger; when reading the full-resolution
            // bands GDAL resamples into it. Strides are given in bytes.
            gdalBand.WriteRaster(window.Start.X, window.Start.Y, window.Width, window.Height, ptr, w, h, DTYPE,
               block.PixelStride.X * pixelSize, block.PixelStride.Y * pixelSize);
         }
         else
         {
            gdalBand.ReadRaster(window.Start.X, window.Start.Y, window.Width, window.Height, ptr, w, h, DTYPE,
               block.PixelStride.X * pixelSize, block.PixelStride.Y * pixelSize);
         }
      }
   }
   #endregion
}
