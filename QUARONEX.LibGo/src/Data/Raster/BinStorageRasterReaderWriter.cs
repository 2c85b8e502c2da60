/*
 * Reads and writes one pyramid level of a raster kept inside a shared binary storage. The level's
 * metadata, no-data value and per-band statistics come from a stored level object. Each instance
 * takes its own share of the storage usage and releases it on dispose. Readers for other levels,
 * and the readers that build pyramid levels, are made from further shares of that same usage.
 * Statistics are only stored and returned here, and changes to them or to the no-data value are
 * written back to the stored level object.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed partial class BinStorageRasterReaderWriter<TPixelType> : RasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        /// <summary>
        /// Share of the binary storage taken from the offer in the constructor; it is released in
        /// Dispose unless a pyramid build is running.
        /// </summary>
        private readonly SharedUsage<BinaryStorage> binStorageUsage;

        /// <summary>
        /// Stored level this instance reads; its Parent holds all levels, the storage path, the
        /// name and the modified flag.
        /// </summary>
        internal RasterLevelStoredObject ds;
        /// <summary>
        /// Cached copy of the no-data setting from info, converted to the pixel type; SetNoDataVal
        /// keeps it in step with info.
        /// </summary>
        internal bool hasNoDataVal;
        internal TPixelType noDataValue;

        private readonly BinStorageBandReaderWriter<TPixelType>[] bandReaderWriters;
        private readonly PinnedAllocatorMode allocatorMode;
        /// <summary>
        /// Set only while CreatePyramid runs, so a Dispose(true) reached during the build keeps the
        /// storage share.
        /// </summary>
        private bool _ignoreDisposeRequest;
        /// <summary>
        /// Block layout taken from the stored level's block size, built once in the constructor and
        /// not changed afterwards.
        /// </summary>
        private readonly RasterBlockSetup nativeBlockSetup;

        public override RasterReaderType ReaderType => RasterReaderType.BinStorage;

        public override bool SetNoDataVal(double? noDataVal)
        {
            bool result = base.SetNoDataVal(noDataVal);
            // Only an accepted change refreshes the cached no-data fields and writes the updated
            // info back to the stored level, and only in edit mode, with a level present and
            // source syncing not turned off.
            if (result && !DoNotSetSourceNoDataVal && EditMode && ds != null)
            {
                hasNoDataVal = info.HasNoDataVal;
                noDataValue = NumericConverter<TPixelType>.GetNoDataValue(info.NullableNoDataValue);
                ds.SetInfo(info);
            }
            return result;
        }

        public override void ClearCachedStats()
        {
            // Goes through SetCachedStats, so the parent is marked modified only if some band
            // actually held stats.
            for (int i = 0; i < ds.BandStats.Length; i++)
            {
                SetCachedStats(i, null);
            }
        }

        public override void SetCachedStats(int band, BandStats stats)
        {
            // Reference comparison: storing the same object again changes nothing and leaves the
            // parent's modified flag alone.
            if (!ReferenceEquals(ds.BandStats[band], stats))
            {
                ds.Parent.SetModified(true);
                ds.BandStats[band] = stats;
            }
        }

        public override BandStats? TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            // Returns whatever is stored for the band, which may be null; the force and mode
            // arguments are not used.
            return ds.BandStats[band];
        }

        private readonly object lockObject = new object();

        public BinStorageRasterReaderWriter(SharedUsageOffer<BinaryStorage> offer, RasterLevelStoredObject ds, bool edit)
        {
            binStorageUsage = offer.Take();
            editMode = edit;
            isTempRaster = false;
            // filePath joins the storage file path and the parent name, while name keeps only the
            // last segment of the parent name.
            filePath = Path.Combine(ds.Parent.Storage.FilePath, ds.Parent.Name);
            isRealRawFile = false;
            isSecretFilePath = false;
            name = Path.GetFileName(ds.Parent.Name);
            this.ds = ds;
            info = this.ds.Info;
            hasNoDataVal = info.HasNoDataVal;
            noDataValue = NumericConverter<TPixelType>.GetNoDataValue(info.NullableNoDataValue);
            nativeBlockSetup = new RasterBlockSetup(new Index2(this.ds.BlockSizeX, this.ds.BlockSizeY), false, false, 1, default(ImmutableArray<BandIndexPair>));

            // One band reader-writer per band in the level info, each given its index and this
            // instance.
            bandReaderWriters = new BinStorageBandReaderWriter<TPixelType>[info.BandCount];
            for (int i = 0; i < bandReaderWriters.Length; i++)
            {
                bandReaderWriters[i] = new BinStorageBandReaderWriter<TPixelType>(i, this);
            }
        }

        public override void GetNativeBlockSize(out int w, out int h)
        {
            w = nativeBlockSetup.BlockSize.X;
            h = nativeBlockSetup.BlockSize.Y;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Skipped while CreatePyramid has the flag set, so a dispose during the build
                // leaves the storage share held.
                if (!_ignoreDisposeRequest)
                {
                    binStorageUsage.Dispose();
                }
            }
        }

        public override void FlushCache()
        {
        }

        /// <summary>
        /// Only the base level reports pyramids, and only when the parent holds more than one
        /// level.
        /// </summary>
        public override bool HasPyramids => ds.Level == 0 && ds.Parent.Levels.Count > 1;

        public override bool CanCreatePyramid => ds.Level == 0 && GetMaxPyramidLevel() > 0;

        public override bool OnlyLocalData => true;

        public override void CreatePyramid(ProcessInfo processInfo, PyramidOptions? pyramidOptions)
        {
            // A null options argument falls back to PyramidOptions.Optimal.
            pyramidOptions = pyramidOptions ?? PyramidOptions.Optimal;

            DataRaster mainRaster = this.GetRaster(true);
            List<DataRaster> intermediateRasters = new List<DataRaster>();

            try
            {
                _ignoreDisposeRequest = true;

                using (IProgressBar pbcPyr = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Pyramid, ProgressStyle.Continuous))
                {
                    // The parent creates the level objects first; the loop below then fills each
                    // of them from the level before it.
                    this.ds.Parent.CreatePyramid();

                    if (pyramidOptions.ResampleType != PyramidResampleType.NONE)
                    {
                            ResamplingTypes resT = ResamplingTypes.Automatic;
                            // Rasters with unique-value colors use nearest neighbour whatever type
                            // was requested; otherwise NEAREST and CUBIC map directly and every
                            // other type becomes bilinear.
                            if (mainRaster.HasUniqueValueColors(0))
                                resT = ResamplingTypes.NearestNeighbor;
                            else
                                switch (pyramidOptions.ResampleType)
                                {
                                    case PyramidResampleType.NEAREST:
                                        resT = ResamplingTypes.NearestNeighbor;
                                        break;
                                    case PyramidResampleType.CUBIC:
                                        resT = ResamplingTypes.Bicubic;
                                        break;
                                    default:
                                        resT = ResamplingTypes.Bilinear;
                                        break;
                                }
                            DataRaster lastLevel = mainRaster;

                            var levels = this.ds.Parent.Levels;
                            int[] bandMapping = RasterHelpers.GetDefaultMapping(mainRaster.BandCount);
                            // Each level i is resampled from level i-1 rather than from the base,
                            // and progress is i divided by the level count, e.g. 0.25, 0.5 and
                            // 0.75 with four levels.
                            for (int i = 1; i < levels.Count; i++)
                            {

                                // Each level gets an editable reader on a further share of the
                                // same storage; its raster is kept in intermediateRasters so it
                                // can be disposed or discarded later.
                                BinStorageRasterReaderWriter<TPixelType> rw = new BinStorageRasterReaderWriter<TPixelType>(binStorageUsage.OfferShare(), levels[i], true);
                                DataRaster raster = rw.GetRaster(false);

                                intermediateRasters.Add(raster);

                                raster.InsertResampled(processInfo, lastLevel, bandMapping, resT, 0, true, raster.getFullIndexExtent(), true);
                                if (pbcPyr != null)
                                    pbcPyr.SetProgress((double)i / levels.Count);
                                lastLevel = raster;
                            }
                    }

                    // Intermediate rasters stay open until all levels are filled, because each one
                    // is the source for the next.
                    intermediateRasters.ForEach(r => r.Dispose());
                }
            }
            catch
            {
                // On any failure the written levels are discarded and the whole pyramid is
                // deleted; the exception is not rethrown.
                intermediateRasters.ForEach(r => r.Discard());

                DeletePyramid();
            }
            finally
            {
                // Runs on success and failure; the main raster is disposed while the flag is still
                // set, and only then is the flag cleared.
                mainRaster.Dispose();
                _ignoreDisposeRequest = false;
            }
        }

        public override void DeletePyramid()
        {
            this.ds.Parent.DeletePyramid();
        }

        public override void MakePyramidEditable(bool editable)
        {
        }

        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
        {
            // Levels the parent holds get a reader on a further share of the storage with the same
            // edit mode; higher indices go to the base class.
            if (newLevelIdx < this.ds.Parent.Levels.Count)
                return new BinStorageRasterReaderWriter<TPixelType>(binStorageUsage.OfferShare(), this.ds.Parent.Levels[newLevelIdx], this.EditMode);

            return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
        }

        public override RasterBlockSetup NativeBlockSetup => nativeBlockSetup;

        PinnedMemory2D<TPixelType> noDataBlock = null;
        /// <summary>
        /// Lazily builds one block of the native block size filled with the no-data value and
        /// reuses it for later calls; the check, lock and recheck create it at most once per
        /// instance.
        /// </summary>
        private PinnedSpan2D<TPixelType> getNativeNoDataSpan()
        {
            if (noDataBlock == null)
                lock (lockObject)
                    if (noDataBlock == null)
                    {
                        TPixelType noData = NumericConverter<TPixelType>.GetNoDataValue(info.NullableNoDataValue);
                        // When no-data equals the default value, the fill below is skipped and the
                        // creation flag is passed as true instead.
                        bool isZero = Generic.IsEqual(noData, default(TPixelType));

                        var block = PinnedMemory2D.Create<TPixelType>(nativeBlockSetup.BlockSize, isZero, PinnedAllocatorMode.Default);
                        if (!isZero)
                        {
                            var span = block.GetSpan2D();
                            var extend = span.GetFullIndexExtent();
                            span.SetRangeUnsafe(extend, noData);
                        }
                        noDataBlock = block;
                    }
            return noDataBlock.GetSpan2D();
        }

    }
}
