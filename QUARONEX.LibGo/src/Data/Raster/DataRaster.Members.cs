/*
 * Implements a multi-band raster whose pixel type and band storage type are fixed generic
 * arguments, handing cache, statistics and read-ahead work to each band's data class and to the
 * shared RasterReaderWriter. Untyped entry points that take a plain DataRaster source look up the
 * source's runtime pixel and band-data types and pass them to Generics.Call, which reaches private
 * helpers that cast the source and call the typed overloads. Those typed overloads either hand a
 * single mapped band to the band itself or split the target extent into blocks, run them through
 * RunForBlocks (split when more than one worker thread is configured) and report progress per
 * block. Dispose decides per band whether statistics are saved, recomputed or removed, disposes
 * band data before the reader/writer, then rewrites the .info.xml and .bstats.bin side files and
 * unregisters the raster; Discard skips all statistics work.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using Res = QUARONEX.LibGo.ResLibGoStrings;
using System.Numerics;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed partial class DataRaster<TPixelType, TBandData> : DataRaster<TPixelType>
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        // we can use fields here instead of having to call into DataRaster because we know at compile time, TPixelType and TBandData will not change any more
        private readonly Band<TPixelType, TBandData>[] bands;
        /// <summary>
        /// Band storage objects used for cache, read-ahead and statistics calls; when this array
        /// has a single entry, GetRelevantBandDatas returns it for any band selection.
        /// </summary>
        private readonly TBandData[] bandDatas;


        #region UndisposedObjectTracking

        /// <summary>
        /// Calls to this method are removed at compile time unless ENABLE_DEBUG_CHECKS is defined,
        /// so release builds register nothing with UndisposedObjectTracker.
        /// </summary>
        [Conditional("ENABLE_DEBUG_CHECKS")]
        private void trackInstance()
        {
            // Capturing Environment.StackTrace is costly, so it is taken only when
            // CollectStackTrace is set; otherwise the tracker receives null.
            var stackTrace = CollectStackTrace ? Environment.StackTrace : null;
            UndisposedObjectTracker.TrackObject(this, stackTrace);
        }

        /// <summary>
        /// Also compiled away without ENABLE_DEBUG_CHECKS, so tracking and untracking are either
        /// both present or both absent.
        /// </summary>
        [Conditional("ENABLE_DEBUG_CHECKS")]
        private void stopTracking()
        {
            UndisposedObjectTracker.StopTracking(this);
        }

        /// <summary>
        /// Being a static field of a generic class, there is one flag per closed
        /// DataRaster&lt;TPixelType, TBandData&gt; type, not one for all rasters.
        /// </summary>
        public static bool CollectStackTrace = true;

        #endregion

        /// <summary>
        /// Typed band access by position; an index outside the band array throws from the array
        /// access, there is no extra check.
        /// </summary>
        public Band<TPixelType, TBandData> this[int index]
        {
            get
            {
                return bands[index];
            }
        }


        #region DataRaster<TPixelType, TBandData>
        /// <summary>
        /// These report the compile-time generic arguments; the insert methods pass the values
        /// returned by a source's versions of these calls to Generics.Call to choose the typed
        /// helper overloads.
        /// </summary>
        public override Type GetPixelType() => typeof(TPixelType);
        public override Type GetBandDataType() => typeof(TBandData);


        #endregion


        #region overrides for properties
        /// <summary>
        /// Band-data caches are flushed first and the reader/writer cache last.
        /// </summary>
        public override void FlushCache()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.FlushCache();
            RasterReaderWriter.FlushCache();
        }
        /// <summary>
        /// Unlike FlushCache this leaves the reader/writer's own cache alone and instead drops the
        /// statistics cached for it.
        /// </summary>
        public override void ClearCache()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.ClearCache();
            Stats.ClearCachedStats(RasterReaderWriter);
        }
        /// <summary>
        /// Sums the cached bytes of each band-data object; with a single shared band-data entry the
        /// total counts that entry once.
        /// </summary>
        public override long GetCachedBytes() => bandDatas.Sum(bd => bd.DataClass.GetCachedBytes());
        /// <summary>
        /// Block statistics come from the data class of band 0 only.
        /// </summary>
        public override RasterBlockStats GetBlockStats(ProcessInfo processInfo, bool forceStatsComputation, bool withHist) => bands[0].DataClass.GetBlockStats(processInfo, forceStatsComputation, withHist);
        /// <summary>
        /// An empty extent returns at once; otherwise the single extent is wrapped in a one-element
        /// list for the list overload.
        /// </summary>
        public override void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, IndexExtent indexExtent)
        {
            if (indexExtent.isEmpty) return;
            AdviseRead(processInfo, bands, new List<IndexExtent>(1) { indexExtent });
        }
        /// <summary>
        /// Maps requested band indices to their band-data objects in request order, e.g. bands [2,
        /// 0] with three entries give [bandDatas[2], bandDatas[0]]; with only one band-data object
        /// the whole array is returned and the indices are not looked up.
        /// </summary>
        private TBandData[] GetRelevantBandDatas(ReadOnlySpan<int> bands)
        {
            if (bandDatas.Length == 1) return bandDatas;
            var relevantBandDatas = new TBandData[bands.Length];
            for (int bandIndex = 0; bandIndex < bands.Length; bandIndex++)
                relevantBandDatas[bandIndex] = bandDatas[bands[bandIndex]];
            return relevantBandDatas;
        }
        /// <summary>
        /// Two-phase read-ahead: each relevant band-data object first reports a helper with the
        /// tiles it lacks, then, if any are missing, the reader/writer is advised of those extents
        /// and each helper reads its tiles. Helpers are disposed in the outer finally even when
        /// cancellation or a read throws.
        /// </summary>
        public override void AdviseRead(ProcessInfo processInfo, ReadOnlySpan<int> bands, List<IndexExtent> indexExtents)
        {
            // Nothing to prefetch without extents or bands, so no helpers are requested.
            if (indexExtents.Count == 0 || bands.Length == 0) return;
            var helpers = new List<IAdviseReadHelper>();
            try
            {
                // Total of missing tiles over all helpers; zero means every requested tile is
                // already cached and no reading happens.
                int missingTileCount = 0;
                foreach (var bandData in GetRelevantBandDatas(bands))
                {
                    var helper = bandData.DataClass.AdviseRead(indexExtents);
                    // A null helper contributes nothing and is neither counted nor disposed.
                    if (helper != null)
                    {
                        missingTileCount += helper.MissingTileCount;
                        helpers.Add(helper);
                    }
                }
                if (missingTileCount > 0)
                {
                    // Cancellation is checked only once, after all helpers exist and before any
                    // reading, so a cancel here still reaches the finally that disposes them.
                    processInfo.ThrowIfCancellationRequested();
                    // SelectMany is lazy, so each helper's missing-tile extents are enumerated
                    // only when the reader/writer consumes them; the helpers stay undisposed until
                    // the outer finally.
                    RasterReaderWriter.AdviseRead(processInfo, bands, helpers.SelectMany(h => h.EnumerateIndexExtentsOfMissingTiles()));
                    try
                    {
                        // The worker thread count is only ever raised to the reader's preferred
                        // count, never lowered, and the changed ProcessInfo is used just for the
                        // helpers' reads.
                        int readerThreadCount = RasterReaderWriter.OptimalAdviseReadThreadCount;
                        if (readerThreadCount > processInfo.WorkerThreadCount) // can happen, if a reader can perform a great deal of background reading, e.g. probably a database
                            processInfo = processInfo.WithWorkerThreadCount(readerThreadCount);
                        foreach (var helper in helpers)
                            helper.ReadMissingTiles(processInfo);
                    }
                    finally { RasterReaderWriter.ClearAdviseRead(); }
                }
            }
            finally
            {
                // Runs on success and on failure, releasing every helper collected so far.
                foreach (var helper in helpers)
                    helper.Dispose();
            }
        }
        /// <summary>
        /// Drops the statistics cached for the reader/writer without touching pixel caches.
        /// </summary>
        public override void ClearCachedStats() => Stats.ClearCachedStats(RasterReaderWriter);
        /// <summary>
        /// The reader/writer is updated only when the base class reports that the no-data value was
        /// accepted; the base result is returned unchanged.
        /// </summary>
        public override bool SetNoDataVal(double? newNoDataVal)
        {
            if (base.SetNoDataVal(newNoDataVal))
            {
                RasterReaderWriter.SetNoDataVal(newNoDataVal);
                return true;
            }
            return false;
        }
        #endregion


        #region pixel block access
        /// <summary>
        /// Creates a typed pixel accessor over this whole raster.
        /// </summary>
        public RasterPixels<TPixelType, TBandData> GetPixels()
        {
            return RasterPixels<TPixelType, TBandData>.Create(this);
        }
        /// <summary>
        /// The untyped and pixel-typed base hooks both return the fully typed accessor, so callers
        /// of any level get the same object kind.
        /// </summary>
        protected override RasterPixels getPixelsBase() => GetPixels();
        protected override RasterPixels<TPixelType> getPixelsBaseGen() => GetPixels();
        /// <summary>
        /// Creates a read accessor that goes through the given band mapping.
        /// </summary>
        public MappedRasterPixels<TPixelType, TBandData> GetSourcePixels(RasterBandMapping mapping)
        {
            return MappedRasterPixels<TPixelType, TBandData>.CreateSource(this, mapping);
        }
        /// <summary>
        /// Base hooks routed to the typed source accessor.
        /// </summary>
        protected override MappedRasterPixels getSourcePixelsBase(RasterBandMapping mapping) => GetSourcePixels(mapping);
        protected override MappedRasterPixels<TPixelType> getSourcePixelsBaseGen(RasterBandMapping mapping) => GetSourcePixels(mapping);
        /// <summary>
        /// Creates a write accessor that goes through the given band mapping.
        /// </summary>
        public MappedRasterPixels<TPixelType, TBandData> GetTargetPixels(RasterBandMapping mapping)
        {
            return MappedRasterPixels<TPixelType, TBandData>.CreateTarget(this, mapping);
        }
        /// <summary>
        /// Base hooks routed to the typed target accessor.
        /// </summary>
        protected override MappedRasterPixels getTargetPixelsBase(RasterBandMapping mapping) => GetTargetPixels(mapping);
        protected override MappedRasterPixels<TPixelType> getTargetPixelsBaseGen(RasterBandMapping mapping) => GetTargetPixels(mapping);

        #endregion


        #region raster-block-related pixel access
        /// <summary>
        /// Pixel access limited to one block, addressed by its block index.
        /// </summary>
        public override RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex)
        {
            return RasterBlockPixels<TPixelType>.Create(this, bindex);
        }
        /// <summary>
        /// Base hook routed to the typed block accessor.
        /// </summary>
        protected override RasterBlockPixels getBlockPixelsBase(Index2 bindex) => GetBlockPixels(bindex);
        /// <summary>
        /// Mapped read access to one block.
        /// </summary>
        public override MappedRasterBlockPixels<TPixelType> GetSourceBlockPixels(RasterBandMapping mapping, Index2 bindex)
        {
            return MappedRasterBlockPixels<TPixelType>.CreateSource(this, mapping, bindex);
        }
        /// <summary>
        /// Base hook routed to the typed mapped source block accessor.
        /// </summary>
        protected override MappedRasterBlockPixels getSourceBlockPixelsBase(RasterBandMapping mapping, Index2 bindex) => GetSourceBlockPixels(mapping, bindex);
        /// <summary>
        /// Mapped write access to one block; the resampled and transformed inserts use this per
        /// target block.
        /// </summary>
        public override MappedRasterBlockPixels<TPixelType> GetTargetBlockPixels(RasterBandMapping mapping, Index2 bindex)
        {
            return MappedRasterBlockPixels<TPixelType>.CreateTarget(this, mapping, bindex);
        }
        /// <summary>
        /// Base hook routed to the typed mapped target block accessor.
        /// </summary>
        protected override MappedRasterBlockPixels getTargetBlockPixelsBase(RasterBandMapping mapping, Index2 bindex) => GetTargetBlockPixels(mapping, bindex);

        #endregion


        #region insert functions
        /// <summary>
        /// Inserts the whole source by passing its full index extent to the extent overload.
        /// </summary>
        public override void InsertData(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, bool requestImmediateWrite)
        {
            InsertData(processInfo, source, bandMapping, insertNoData, targetStart, source.getFullIndexExtent(), requestImmediateWrite);
        }
        /// <summary>
        /// With equal pixel types no conversion is needed and only the source band-data type is
        /// substituted into the helper; otherwise a converter from the source pixel type to this
        /// pixel type is built and the helper is reached with converter type, source pixel type and
        /// source band-data type, in the order of its generic parameters.
        /// </summary>
        public override void InsertData(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
        {
            if (source.PixelType == this.PixelType)
                Generics.Call<ProcessInfo, DataRaster, int[], bool, Index2, IndexExtent, bool>(insertDataSamePixelTypeGenHelper<DummyBandData<TPixelType>>,
                    processInfo, source, bandMapping, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite, new[] { source.GetBandDataType() });
            else
            {
                // One converter from the source pixel type to this raster's pixel type.
                var converter = PixelConverter.CreatePixelConverter(source.GetPixelType(), this.GetPixelType());
                // Sized by this raster's band count because the converter array is indexed by
                // target band index.
                var toPixelTypeConverters = new object[this.BandCount];
                for (int i = 0; i < toPixelTypeConverters.Length; i++) // all the same since the source has the same pixel type for each band
                    toPixelTypeConverters[i] = converter;
                // The DummyPixelConverter, DummyNumber and DummyBandData arguments only close the
                // helper so a delegate can be formed; the three runtime types listed after the
                // arguments are put in their places.
                Generics.Call<ProcessInfo, object[], DataRaster, int[], bool, Index2, IndexExtent, bool>(insertDataGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>,
                    processInfo, toPixelTypeConverters, source, bandMapping, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite, new[] { converter.GetType(), source.GetPixelType(), source.GetBandDataType() });
            }
        }
        /// <summary>
        /// Full-extent form of the adjusted insert.
        /// </summary>
        public override void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, TValueAdjustment[] adjustments, bool requestImmediateWrite)
        {
            InsertAdjustedData(processInfo, source, bandMapping, insertNoData, targetStart, source.getFullIndexExtent(), adjustments, requestImmediateWrite);
        }
        /// <summary>
        /// Dispatches on source pixel type, source band-data type and the adjustment type; no
        /// same-type shortcut exists here because adjustments always go through converters.
        /// </summary>
        public override void InsertAdjustedData<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
        {
            Generics.Call<ProcessInfo, DataRaster, int[], bool, Index2, IndexExtent, TValueAdjustment[], bool>(insertAdjustedDataGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>,
                processInfo, source, bandMapping, insertNoData, targetStart, sourceIndexExtent, adjustments, requestImmediateWrite, new[] { source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment) });
        }

        #region insert helper

        /// <summary>
        /// Builds clamped per-band converters from NoDataInfo and the adjustments, casts the source
        /// to its now-known typed form and calls the typed InsertData overload.
        /// </summary>
        private void insertAdjustedDataGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
            where TValueAdjustment : struct, IValueAdjustment
        {
            // The cast succeeds because the generic arguments were taken from this same source's
            // own type queries.
            InsertData(processInfo, AdjustedValueConverter.GetClampedAdjustedValueConverters<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustments), (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
        }

        /// <summary>
        /// Turns the object array of converters into a TConverter array before calling the typed
        /// InsertData overload.
        /// </summary>
        private void insertDataGenHelper<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, Array converters, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            InsertData(processInfo, converters.GetTypedArray<TConverter>(), (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
        }

        /// <summary>
        /// Same-pixel-type path: the source is cast with this raster's pixel type and its own
        /// band-data type, and no converters are built.
        /// </summary>
        private void insertDataSamePixelTypeGenHelper<TSourceBandData>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TSourceBandData : struct, IBandData<TPixelType>
        {
            InsertDataSamePixelType(processInfo, (DataRaster<TPixelType, TSourceBandData>)source, bandMapping, insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
        }
        #endregion

        #endregion


        #region resampled insert functions

        #region insert helpers
        /// <summary>
        /// Shared by the resampled and transformed inserts: one converter is placed at every target
        /// band index, and its runtime type is returned through the out parameter for
        /// Generics.Call.
        /// </summary>
        private Array CreateToPixelTypeConverters(Type sourcePixelType, out Type converterType)
        {
            var converter = PixelConverter.CreatePixelConverter(sourcePixelType, this.GetPixelType());
            converterType = converter.GetType();
            var toPixelTypeConverters = new object[this.BandCount];
            for (int i = 0; i < toPixelTypeConverters.Length; i++) // all the same since the source has the same pixel type for each band
                toPixelTypeConverters[i] = converter;
            return toPixelTypeConverters;
        }
        /// <summary>
        /// Untyped resampled insert; reaches insertResampledGenHelper with converter type, source
        /// pixel type and source band-data type.
        /// </summary>
        public override void InsertResampled(ProcessInfo processInfo, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
        {
            var toPixelTypeConverters = CreateToPixelTypeConverters(source.GetPixelType(), out var converterType);
            Generics.Call<ProcessInfo, Array, DataRaster, int[], ResamplingTypes, double, bool, IndexExtent, bool>(insertResampledGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>,
                processInfo, toPixelTypeConverters, source, bandMapping, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite, new[] { converterType, source.GetPixelType(), source.GetBandDataType() });
        }
        /// <summary>
        /// Untyped adjusted resampled insert; clamped adjusted converters are built in the helper
        /// instead of plain pixel converters.
        /// </summary>
        public override void InsertAdjustedResampled<TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
        {
            Generics.Call<ProcessInfo, DataRaster, int[], ResamplingTypes, double, bool, IndexExtent, TValueAdjustment[], bool>(insertAdjustedResampledGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>,
                processInfo, source, bandMapping, type, noDataThresh, insertNoData, targetIndexExtent, adjustments, requestImmediateWrite, new[] { source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment) });
        }

        #region insert helper
        /// <summary>
        /// Builds clamped adjusted converters from NoDataInfo and the adjustments, then calls the
        /// typed InsertResampled.
        /// </summary>
        private void insertAdjustedResampledGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(ProcessInfo processInfo, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
            where TValueAdjustment : struct, IValueAdjustment
        {
            InsertResampled(processInfo, AdjustedValueConverter.GetClampedAdjustedValueConverters<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustments), (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
        }
        /// <summary>
        /// Unpacks the converter array to TConverter[] and calls the typed InsertResampled.
        /// </summary>
        private void insertResampledGenHelper<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, Array converters, DataRaster source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            InsertResampled(processInfo, converters.GetTypedArray<TConverter>(), (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
        }
        #endregion

        /// <summary>
        /// Typed resampled insert: a null mapping becomes the default mapping over this raster's
        /// bands, no mapped band returns at once, one mapped band is passed to that band, and
        /// several bands are processed block by block.
        /// </summary>
        public void InsertResampled<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, TConverter[] converter, DataRaster<TSourcePixelType, TSourceBandData> source, int[] bandMapping, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // Default mapping sized by this raster's band count.
            if (bandMapping == null)
                bandMapping = RasterHelpers.GetDefaultMapping(this.BandCount);
            var mapping = new RasterBandMapping(bandMapping, true);
            // A mapping with no target bands leaves the raster untouched.
            if (mapping.MappedTargetBandIndices.Length == 0)
                return;
            // The single band gets the type as given, so ResamplingTypes.Default reaches the band
            // unchanged; the cell-ratio choice below happens only for several bands.
            if(mapping.MappedTargetBandIndices.Length == 1)
            {
                int targetBandIndex = mapping.MappedTargetBandIndices[0];
                int sourceBandIndex = mapping.GetSourceBandIndex(targetBandIndex);
                bands[targetBandIndex].InsertResampled(processInfo, converter[targetBandIndex], source[sourceBandIndex], type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
                return;
            }

            // Blocks covering the target extent, split into smaller parts only when more than one
            // worker thread can run them.
            var blocks = GetRelevantBlocks(targetIndexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.Split : SplitBlockMode.None);
            long count = blocks.GetPartCount();
            // Leaving here also keeps the progress increment below from dividing by zero.
            if (count == 0) return;

            using var progressBar = processInfo.Pbc?.Create(Res.Resampling_Raster, ProgressStyle.Continuous);
            // Each finished block adds an equal share, e.g. 4 blocks add 0.25 each to reach 1.
            float progressIncrement = 1f / count;
            // Default resampling chooses a method here. When the target cell is at
            // least three times the source cell on either axis, area resampling is used, otherwise
            // bilinear. Example: target cell 30 and source cell 10 give a ratio of 3, so
            // AreaResample.
            if (type == ResamplingTypes.Default)
            {
                double ratioX = CellSize.X / source.CellSize.X;
                if (CellSize.Y / source.CellSize.Y >= 3d || ratioX >= 3d)
                    type = ResamplingTypes.AreaResample;
                else
                    type = ResamplingTypes.Bilinear;
            }
            // Values can be copied directly only when both pixel types match and no mapped band's
            // converter adjusts values; a single adjusting converter turns copying off for all
            // bands.
            bool canCopyValuesSamePixelType = typeof(TPixelType) == typeof(TSourcePixelType);
            if (canCopyValuesSamePixelType)
            {
                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                    if (converter[targetBandIndex].ValuesWillBeAdjusted)
                    {
                        canCopyValuesSamePixelType = false;
                        break;
                    }
            }
            // Each block is processed on its own, possibly in parallel, with its own target block
            // accessor.
            blocks.RunForBlocks(processInfo, targetBlockInfo =>
            {
                using (var targetPixels = this.GetTargetBlockPixels(mapping, targetBlockInfo.Index))
                {
                    // Resamples each mapped target band from the source band the mapping assigns
                    // to it, using that target band's converter.
                    foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                        RasterBlockHelpers.InsertResampled<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
                            (converter[targetBandIndex], targetPixels[targetBandIndex], type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source[mapping.GetSourceBandIndex(targetBandIndex)]);

                    // Writing is requested for when the block accessor is disposed at the end of
                    // the using block, immediately if requestImmediateWrite is set.
                    targetPixels.RequestWriteOnDispose(requestImmediateWrite);
                    // The progress bar is null when the ProcessInfo has no progress bar creator,
                    // and the call is then skipped.
                    progressBar?.IncrementProgress(progressIncrement);
                }
            });
        }
        #endregion
        #endregion


        #region transformed insert functions
        #region insert helper
        /// <summary>
        /// Untyped transformed insert; reaches insertTransformedGenHelper with converter type,
        /// source pixel type and source band-data type.
        /// </summary>
        public override void InsertTransformed(ProcessInfo processInfo, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
        {
            var toPixelTypeConverters = CreateToPixelTypeConverters(source.GetPixelType(), out var converterType);
            Generics.Call<ProcessInfo, Array, ICoordTransform, DataRaster, int[], ProjectionQuality, ResamplingTypes, double, bool, IndexExtent, bool>(insertTransformedGenHelper<DummyPixelConverter<DummyNumber, TPixelType>, DummyNumber, DummyBandData<DummyNumber>>,
                processInfo, toPixelTypeConverters, transf, source, bandMapping, projectionQuality, resamplingType, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite, new[] { converterType, source.GetPixelType(), source.GetBandDataType() });
        }
        /// <summary>
        /// Untyped adjusted transformed insert; adjusted converters are built in the helper.
        /// </summary>
        public override void InsertAdjustedTransformed<TValueAdjustment>(ProcessInfo processInfo, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustments, bool requestImmediateWrite)
        {
            Generics.Call<ProcessInfo, ICoordTransform, DataRaster, int[], ProjectionQuality, ResamplingTypes, double, bool, IndexExtent, TValueAdjustment[], bool>(insertAdjustedTransformedGenHelper<DummyNumber, DummyBandData<DummyNumber>, TValueAdjustment>,
                processInfo, transf, source, bandMapping, projectionQuality, resamplingType, noDataThresh, insertNoData, targetIndexExtent, adjustments, requestImmediateWrite, new[] { source.GetPixelType(), source.GetBandDataType(), typeof(TValueAdjustment) });
        }

        #region adjust helper
        /// <summary>
        /// Builds clamped adjusted converters from NoDataInfo and the adjustment values, then calls
        /// the typed InsertTransformed.
        /// </summary>
        private void insertAdjustedTransformedGenHelper<TSourcePixelType, TSourceBandData, TValueAdjustment>(ProcessInfo processInfo, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, TValueAdjustment[] adjustment, bool requestImmediateWrite)
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
          where TSourceBandData : struct, IBandData<TSourcePixelType>
          where TValueAdjustment : struct, IValueAdjustment
        {
            InsertTransformed(processInfo, AdjustedValueConverter.GetClampedAdjustedValueConverters<TSourcePixelType, TPixelType, TValueAdjustment>(NoDataInfo, adjustment), transf, (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, projectionQuality, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
        }
        /// <summary>
        /// Unpacks the converter array to TConverter[] and calls the typed InsertTransformed.
        /// </summary>
        private void insertTransformedGenHelper<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, Array converters, ICoordTransform transf, DataRaster source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
           where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
           where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            InsertTransformed(processInfo, converters.GetTypedArray<TConverter>(), transf, (DataRaster<TSourcePixelType, TSourceBandData>)source, bandMapping, projectionQuality, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
        }
        #endregion

        #endregion

        /// <summary>
        /// Typed transformed insert: without a transform it falls back to resampling, with one
        /// mapped band it goes to that band, and otherwise each target block is filled by
        /// projecting through the transform.
        /// </summary>
        public void InsertTransformed<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, TConverter[] converter, ICoordTransform transf, DataRaster<TSourcePixelType, TSourceBandData> source, int[] bandMapping, ProjectionQuality projectionQuality, ResamplingTypes type, double noDataThresh, bool insertNoData, IndexExtent targetIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
           where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
           where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // Default resampling is replaced by bilinear for transformed inserts, and this
            // happens before the null-transform fallback. So InsertResampled never sees
            // Default from here and skips its own cell-ratio choice.
            if (type == ResamplingTypes.Default)
                type = ResamplingTypes.Bilinear;
            // Without a coordinate transform this is a plain resampled insert with the same
            // converters and mapping.
            if (transf == null)
            {
                InsertResampled(processInfo, converter, source, bandMapping, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
                return;
            }
            // Default mapping sized by this raster's band count.
            if (bandMapping == null)
                bandMapping = RasterHelpers.GetDefaultMapping(this.BandCount);

            var mapping = new RasterBandMapping(bandMapping, true);
            if (mapping.MappedTargetBandIndices.Length == 0)
                return;
            // One mapped band: the band handles the transform and its own block iteration.
            if (mapping.MappedTargetBandIndices.Length == 1)
            {
                int targetBandIndex = mapping.MappedTargetBandIndices[0];
                int sourceBandIndex = mapping.GetSourceBandIndex(targetBandIndex);
                bands[targetBandIndex].InsertTransformed(processInfo, converter[targetBandIndex], transf, source[sourceBandIndex], projectionQuality, type, noDataThresh, insertNoData, targetIndexExtent, requestImmediateWrite);
                return;
            }

            // Blocks are taken from band 0 over the target extent, split only when more than one
            // worker thread is configured.
            var blocks = this[0].GetRelevantBlocks(targetIndexExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.Split : SplitBlockMode.None);
            long count = blocks.GetPartCount();
            // No blocks means no work and avoids a division by zero below.
            if (count == 0) return;
            
            using var progressBar = processInfo.Pbc?.Create(Res.Resampling_Raster, ProgressStyle.Continuous);
            float progressIncrement = 1f / count;
            // Same rule as in the resampled insert: direct copying needs equal pixel types and no
            // value-adjusting converter on any mapped band.
            bool canCopyValuesSamePixelType = typeof(TPixelType) == typeof(TSourcePixelType);
            foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                canCopyValuesSamePixelType &= !converter[targetBandIndex].ValuesWillBeAdjusted;
            
            // RunForBlocks carries a per-thread transform: the block callback receives it and
            // returns it, the initializer starts it as null and the final callback disposes it.
            blocks.RunForBlocks<ICoordTransform>(processInfo, (targetBlockInfo, state, threadTransform) =>
            {
                ICoordTransform used_trafo = null;
                // With no thread copy yet and a null state, the shared transform is used as is and
                // nothing is stored; with a non-null state a version for this thread is created
                // once and kept in threadTransform.
                if (threadTransform == null)
                {
                    if (state == null)
                    {
                        used_trafo = transf;
                    }
                    else
                    {
                        used_trafo = threadTransform = transf.CreateVersionForOtherThread();
                    }
                }
                else
                {
                    // A thread copy made for an earlier block is reused.
                    used_trafo = threadTransform;
                }
                using (var targetPixels = this.GetTargetBlockPixels(mapping, targetBlockInfo.Index))
                {
                    // All mapped bands of the block are filled in one call, unlike the resampled
                    // path, which loops over bands here.
                    RasterBlockHelpers.InsertTransformedMultiBand(mapping, this, converter, targetPixels, projectionQuality, used_trafo, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
                    targetPixels.RequestWriteOnDispose(requestImmediateWrite);
                    progressBar?.IncrementProgress(progressIncrement);
                    // Returns null when the shared transform was used, so only copies made for a
                    // thread are handed to the disposal callback.
                    return threadTransform;
                }
            }, () => null, threadTransf =>
            {
                // Disposes only per-thread copies; the caller's transf is never returned as thread
                // state and so is not disposed here.
                if (threadTransf != null) threadTransf.Dispose();
            });
        }

        #region special

        /// <summary>
        /// Dispatches on the target's band-data type; the pixel type is the same on both sides.
        /// </summary>
        public override void CreateReduced(ProcessInfo processInfo, int[] bandMapping, DataRaster target)
        {
            Generics.Call<ProcessInfo, int[], DataRaster>(createReducedGenHelper<DummyBandData<TPixelType>>, processInfo, bandMapping, target, new[] { target.GetBandDataType() });
        }
        /// <summary>
        /// Builds a reduced raster by nearest-sample subsampling with whole-number step factors per
        /// axis; the mapping is indexed by target band and holds source band indices.
        /// </summary>
        public void CreateReduced<TTargetBandData>(ProcessInfo processInfo, int[] bandMapping, DataRaster<TPixelType, TTargetBandData> target) where TTargetBandData : struct, IBandData<TPixelType>
        {
            // Default mapping sized by the target's band count.
            if (bandMapping == null)
                bandMapping = RasterHelpers.GetDefaultMapping(target.BandCount);
            // A single mapped band is reduced by the band itself into target band 0.
            if (bandMapping.Length == 1)
            {
                this[bandMapping[0]].CreateReduced(processInfo, target[0]);
                return;
            }

            // Steps come from the last-pixel distance, e.g. source width 101 and target width 26
            // give 100 / 25 = 4, so target column 25 reads source column 100; width 101 to 31
            // gives 3.33 and throws.
            double rsx = (double)(Width - 1) / (target.Width - 1);
            double rsy = (double)(Height - 1) / (target.Height - 1);
            int rix = (int)rsx;
            int riy = (int)rsy;
            // Both axes must have a whole-number step; a fractional step cannot map target pixels
            // onto source pixels.
            if (rix != rsx || riy != rsy) throw new Exception("Reduction not possible.");

            // Iterates every block of the target, split only when more than one worker thread is
            // configured.
            var blocks = target.GetAllBlocks(processInfo.WorkerThreadCount > 1 ? SplitBlockMode.Split : SplitBlockMode.None);
            using var progressBar = processInfo.Pbc?.Create(Res.Resampling_Raster, ProgressStyle.Continuous);
            // Each block adds an equal share of the progress.
            float progressIncrement = 1f / blocks.GetPartCount();

            blocks.RunForBlocks(processInfo, targetBlock =>
            {
                for (int i = 0; i < bandMapping.Length; i++)
                {
                    // For each mapped band, target band i's block is written from source band
                    // bandMapping[i], read through a whole-raster accessor.
                    using (var targetPixels = target[i].GetBlockPixels(targetBlock.Index))
                    using (var pixels = this[bandMapping[i]].GetPixels())
                    {
                        // Index extent bounds are inclusive, hence the <= comparisons.
                        for (int y = targetBlock.IndexExtent.Start.Y; y <= targetBlock.IndexExtent.End.Y; y++)
                            for (int x = targetBlock.IndexExtent.Start.X; x <= targetBlock.IndexExtent.End.X; x++)
                                targetPixels[x, y] = pixels[rix * x, riy * y];
                    }
                }
                progressBar?.IncrementProgress(progressIncrement);
            });
            // Sets progress to 1 after all blocks run.
            progressBar?.SetProgress(1f);
        }

        #region special helper
        /// <summary>
        /// Casts the untyped target to its band-data type found at runtime and calls the typed
        /// CreateReduced.
        /// </summary>
        private void createReducedGenHelper<TTargetBandData>(ProcessInfo processInfo, int[] bandMapping, DataRaster targetI) where TTargetBandData : struct, IBandData<TPixelType>
        {
            CreateReduced<TTargetBandData>(processInfo, bandMapping, (DataRaster<TPixelType, TTargetBandData>)targetI);
        }
        #endregion
        #endregion

        #endregion


        #region public parameter change methods
        /// <summary>
        /// These four methods switch on or off, for each band-data object, computing block
        /// statistics or histograms when a block is unloaded.
        /// </summary>
        public override void EnableComputeBlockStatsWhenUnloadingBlock()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.EnableComputeBlockStatsWhenUnloadingBlock();
        }
        public override void EnableComputeBlockHistWhenUnloadingBlock()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.EnableComputeBlockHistWhenUnloadingBlock();
        }
        public override void DisableComputeBlockStatsWhenUnloadingBlock()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.DisableComputeBlockStatsWhenUnloadingBlock();
        }
        public override void DisableComputeBlockHistWhenUnloadingBlock()
        {
            foreach (var bandData in bandDatas) bandData.DataClass.DisableComputeBlockHistWhenUnloadingBlock();
        }

        #endregion


        #region dispose

        /// <summary>
        /// Disposal order: skip if already disposed, discard temp rasters instead, refuse
        /// usage-wrapped instances, prepare statistics for real raw files, dispose band data, let
        /// the reader/writer handle statistics while disposing, write side files, then unregister.
        /// </summary>
        public override void Dispose()
        {
            if (IsDisposed) return;
            // Temp rasters go through Discard, so no statistics are computed or saved for them.
            if (this.IsTempRaster)
            {
                this.Discard();
                return;
            }
            // A usage-wrapped instance is only logged as an error and stays open.
            if (((IDisposableEx)this).UsageWrapped) { GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly."); return; }

            #region statistics handling

            RasterInfoAndStats stats = null;
            bool createdBlockStatsForSaving = false;
            RasterBlockStats blockStatsToSave = null;
            ReaderStatsAction[] statsActionArray = null;
            // Statistics handling and side files apply only to real raw files; for others only
            // disposal and unregistering happen.
            if (IsRealRawFile)
            {
                // Band save modes are OR-ed over all bands as flags, so one band asking to save or
                // remove stats affects the combined mode.
                var statsModeB = this.Stats.SaveBlockStatsMode;
                var statsModeBand = SaveStatsMode.DoNothing;
                int bi;
                for (bi = 0; bi < BandCount; bi++)
                    statsModeBand |= this.Stats.GetSaveBandStatsMode(bi);

                // Statistics are computed, not only read, when any of the three dispose-time save
                // fields is set.
                bool computeStats = saveSeparateStatsWhenDisposing || saveHistogramWhenDisposing || saveBlockStatsWhenDisposing;
                // The existing .info.xml is deleted when any band asks to remove stats or the
                // raster was edited; a failure to delete is ignored.
                if ((statsModeBand & SaveStatsMode.RemoveStats) != 0 || WasEdited)
                {
                    try { FS.DeleteFileIfExists(FilePath + ".info.xml"); } catch { }
                }
                // Same rule for .bstats.bin, driven by the block stats mode.
                if ((statsModeB & SaveStatsMode.RemoveStats) != 0 || WasEdited)
                {
                    try { FS.DeleteFileIfExists(FilePath + ".bstats.bin"); } catch { }
                }

                // Band statistics are gathered only when saving is requested; a failure is logged
                // as a warning and leaves stats null.
                if (saveSeparateStatsWhenDisposing || saveHistogramWhenDisposing || (statsModeBand & SaveStatsMode.SaveStats) != 0)
                {
                    using var disposable = ProcessInfo.Create(out var processInfo, Res.Computing_Band_Statistics);
                    try
                    {
                        stats = new RasterInfoAndStats(processInfo, this, computeStats, saveHistogramWhenDisposing, GetStatsMode.Full);
                    }
                    catch (Exception exc) { processInfo.LogWarning(exc); }
                }

                // The flag is set before GetBlockStats runs, so if it throws, the .bstats.bin step
                // below still runs and deletes the old file without writing a new one.
                if (saveBlockStatsWhenDisposing || (statsModeB & SaveStatsMode.SaveStats) != 0)
                {
                    using var disposable = ProcessInfo.Create(out var processInfo, Res.Computing_Band_Statistics);
                    try
                    {
                        createdBlockStatsForSaving = true;
                        blockStatsToSave = GetBlockStats(processInfo, computeStats, saveHistogramWhenDisposing);
                    }
                    catch (Exception exc) { processInfo.LogWarning(exc); }
                }

                // determine what to do concerning band stats:
                for (int i = 0; i < BandCount; i++)
                {
                    // Per band: SaveStats becomes Save if band statistics were gathered, else
                    // Compute; RemoveStats or an edited band becomes Remove; ReaderStats becomes
                    // None. An edited band in SaveStats mode still gets Save or Compute, since
                    // that test comes first.
                    var statsMode = this.Stats.GetSaveBandStatsMode(i);
                    if (statsMode == SaveStatsMode.SaveStats)
                    {
                        // The action array is created only when the first band needs an entry;
                        // bands with other modes keep the default element value.
                        if(statsActionArray == null) statsActionArray = new ReaderStatsAction[this.BandCount];
                        statsActionArray[i] = stats?.getBandStats(i) != null ? ReaderStatsAction.Save : ReaderStatsAction.Compute;
                    }
                    else if (statsMode == SaveStatsMode.RemoveStats || bands[i].WasEdited)
                    {
                        if (statsActionArray == null) statsActionArray = new ReaderStatsAction[this.BandCount];
                        statsActionArray[i] = ReaderStatsAction.Remove;
                    }
                    else if (statsMode == SaveStatsMode.ReaderStats)
                    {
                        if (statsActionArray == null) statsActionArray = new ReaderStatsAction[this.BandCount];
                        statsActionArray[i] = ReaderStatsAction.None;
                    }
                }
            }

            #endregion

            // Band data is disposed before the reader/writer.
            foreach (var bandData in bandDatas) bandData.DataClass.Dispose();

            // The allow flags are read before the reader/writer is disposed, so the side-file
            // steps below need not query it afterwards.
            bool wasAllowed_info_xml = this.RasterReaderWriter.AllowInfoXml;
            bool wasAllowed_bstats_bin = this.RasterReaderWriter.AllowBstatsBin;
            // With per-band actions the reader/writer applies them while disposing; otherwise it
            // is disposed plainly.
            if (statsActionArray != null)
                this.RasterReaderWriter.HandleStatsAndDispose(statsActionArray, stats);
            else this.RasterReaderWriter.Dispose();

            #region save info.xml and bstats.bin

            // .info.xml is written only if allowed and statistics were gathered; a failure is
            // logged, not thrown.
            if (wasAllowed_info_xml && stats != null)
            {
                try
                {
                    stats.Save(FilePath + ".info.xml");
                }
                catch (Exception exc)
                {
                    GlobalLog.LogWarning(exc, "Could not remove .info.xml file.");
                }
            }

            if (wasAllowed_bstats_bin && createdBlockStatsForSaving)
            {   // save new created block stats, even if blockStatsToSave is null (then no block stats will be saved, but existing are removed)
                try
                {
                    // The old file is deleted first, so when no block statistics were produced the
                    // file is simply gone.
                    string bstatsPath = FilePath + ".bstats.bin";
                    FS.DeleteFileIfExists(bstatsPath);
                    if(blockStatsToSave != null)
                    {
                        using var file = FS.CreateFile(bstatsPath);
                        using var wr = new BinaryWriter(file.Stream);
                        blockStatsToSave.Write(wr);
                    }
                }
                catch (Exception exc)
                {
                    GlobalLog.LogWarning(exc, "Could not remove .bstats.bin file.");
                }
            }
            #endregion


            // Marked disposed before unregistering, and the raster registry and cache manager
            // entry are both removed under the openedRasters lock with the same key.
            IsDisposed = true;
            lock (openedRasters)
            {
                openedRasters.Remove(keyObject);
                CacheManager.RemoveUser(keyObject);
            }
        }

        /// <summary>
        /// Closes without any statistics or side-file work: band data is discarded rather than
        /// disposed, the reader/writer is disposed and the raster is unregistered just as in
        /// Dispose.
        /// </summary>
        public override void Discard()
        {
            if (IsDisposed) return;
            // As in Dispose, a usage-wrapped instance is logged and left open.
            if (((IDisposableEx)this).UsageWrapped) { GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly."); return; }
            foreach (var bandData in bandDatas) bandData.DataClass.Discard();
            RasterReaderWriter.Dispose();
            IsDisposed = true;
            lock (openedRasters)
            {
                openedRasters.Remove(keyObject);
                CacheManager.RemoveUser(keyObject);
            }
        }
        #endregion
    }
}
