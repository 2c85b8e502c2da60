/*
 * Presents an opened raster as an array of typed bands built on one
 * IRasterReaderWriter<TPixelType>, and forwards metadata, path, resampling and coordinate queries
 * to that reader-writer. The constructor creates one RasterBand per band; when the reader-writer
 * has a native block setup with combined channel indices, all bands share one band-data reader and
 * each points at its own data index, otherwise each band gets its own reader. One RasterDataStats
 * instance is passed to every band reader. Cache clearing, no-data changes and disposal go to each
 * band first and then to the reader-writer. Temporary rasters are discarded instead of disposed,
 * and an instance wrapped as a usage refuses direct disposal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Extensions;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Math.Histograms;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Volumes;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class RasterData<TPixelType, TBandData> : RasterDataInfo<TPixelType>, IRasterData<TPixelType>, IDisposableEx
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IRasterBandData<TPixelType>
    {
        /// <summary>
        /// Set only at the end of Dispose or Discard, after the bands and the reader-writer have
        /// been released.
        /// </summary>
        public bool IsDisposed { get; private set; }

        bool IDisposableEx.UsageWrapped { get; set; }

        RasterInformation IRasterData.Info => this;

        IRasterReaderWriter IRasterData.RasterReaderWriter => RasterReaderWriter;
        public IRasterReaderWriter<TPixelType> RasterReaderWriter { get; }
        public bool IsTempRaster => RasterReaderWriter.IsTempRaster;

        public string[] GetMetaData(string domain) => RasterReaderWriter.GetMetaData(domain);
        public string GetMetaDataItem(string name, string domain) => RasterReaderWriter.GetMetaDataItem(name, domain);
        public void SetMetaDataItem(string name, string domain, string val) => RasterReaderWriter.SetMetaDataItem(name, domain, val);

        public Type GetPixelType() => typeof(TPixelType);
        public Type GetBandDataType() => typeof(TBandData);

        IRasterBand IRasterData.this[int b] => bands[b];
        IRasterBand<TPixelType> IRasterData<TPixelType>.this[int b] => bands[b];

        public RasterBand<TPixelType, TBandData> this[int b] => bands[b];

        /// <summary>
        /// Band 0's data; SetResampleType also treats band 0 as representative of all bands.
        /// </summary>
        public TBandData Data => bands[0].BandData;

        private readonly RasterBand<TPixelType, TBandData>[] bands;

        public string Name { get; set; }

        public string FilePath => RasterReaderWriter.FilePath;
        public bool IsSecretFilePath => RasterReaderWriter.IsSecretFilePath;
        public string NameOrPath => RasterReaderWriter.NameOrPath;
        public bool IsRealRawFile => RasterReaderWriter.IsRealRawFile;
        public bool OnlyLocalData => RasterReaderWriter.OnlyLocalData;
        public string[] OpenOptions => RasterReaderWriter.OpenOptions;

        /// <summary>
        /// Computed from FilePath and OpenOptions on the first GetCacheKey call and reused
        /// afterwards.
        /// </summary>
        private string cacheKey = null;

        public string GetCacheKey()
        {
            if (cacheKey == null)
                cacheKey = IRasterData.GetCacheKey(FilePath, OpenOptions);
            return cacheKey;
        }

        /// <summary>
        /// The base constructor copies the reader-writer's raster information, which supplies
        /// BandCount; bandInfos must hold at least BandCount entries.
        /// </summary>
        internal RasterData(IRasterReaderWriter<TPixelType> rasterReaderWriter, BandInfo[] bandInfos, ThreadSafeCacheManager cacheManager)
        : base(rasterReaderWriter.Info)
        {
            RasterReaderWriter = rasterReaderWriter;
            Name = RasterReaderWriter.Name;

            bands = new RasterBand<TPixelType, TBandData>[BandCount];

            RasterDataStats stats = new RasterDataStats(BandCount);

            var nativeBlockSetup = rasterReaderWriter.NativeBlockSetup;
            if (nativeBlockSetup != null && nativeBlockSetup.CombinedChannelIndices.IsNotDefault)
            {
                // Band-data creation takes a single HasData flag here, so the flags of all bands
                // are ORed together.
                bool hasData = false;
                foreach (var bandInfo in bandInfos)
                    hasData |= bandInfo.HasData; // all bands access the same native data on disk, so they either all have data or don't have data

                // The shared reader gets -1 where the per-band path passes the band index.
                var sharedDataReader = RasterBandDataCreator.Create<TPixelType, TBandData>(rasterReaderWriter, this, hasData, -1, stats, cacheManager);
                for (int b = 0; b < bands.Length; ++b)
                    bands[b] = new RasterBand<TPixelType, TBandData>(this, b, nativeBlockSetup.CombinedChannelIndices[b].DataIndex, sharedDataReader, bandInfos[b]);
            }
            else
                for (int b = 0; b < bands.Length; ++b)
                    bands[b] = new RasterBand<TPixelType, TBandData>(this, b, 0, RasterBandDataCreator.Create<TPixelType, TBandData>(rasterReaderWriter, this, bandInfos[b].HasData, b, stats, cacheManager), bandInfos[b]);
        }

        public bool UsesResampleType => RasterReaderWriter.UsesResampleType;
        public ResamplingTypes ResampleType => RasterReaderWriter.ResampleType;

        /// <summary>
        /// Succeeds only when the reader-writer uses a resample type, is not in edit mode, band 0's
        /// data can clear its cache, and the reader-writer accepts the new type; the short-circuit
        /// keeps the reader-writer unchanged when the cache cannot be cleared. Cached blocks are
        /// then dropped without saving, so later reads go back to the reader-writer with the new
        /// setting.
        /// </summary>
        public bool SetResampleType(ResamplingTypes resampleType)
        {
            if (UsesResampleType && !RasterReaderWriter.EditMode)
            {
                var data = bands[0].BandData;
                if (data.CanClearCache && RasterReaderWriter.SetResampleType(resampleType))
                {
                    ClearCache(false);
                    return true;
                }
            }
            return false;
        }

        public DVector2 MapToOrigDPixel(DVector2 mapCoord)
        {
            return RasterReaderWriter.MapToOrigDPixel(mapCoord);
        }

        public DVector2 OrigDPixelToMap(DVector2 pixelCoord)
        {
            return RasterReaderWriter.OrigDPixelToMap(pixelCoord);
        }

        /// <summary>
        /// Collects, across all bands, the extents of blocks not yet read into a UniqueList, so an
        /// extent reported by several bands is passed only once; nothing is sent when no unread
        /// block is found.
        /// </summary>
        public void AdviseRead(IndexExtent indexExtent)
        {
            if (!RasterReaderWriter.UseAdviseRead || indexExtent.isEmpty) return;
            UniqueList<IndexExtent> extents = new UniqueList<IndexExtent>();
            foreach (var band in bands)
                band.CheckForUnreadBlocks(indexExtent, extents);
            if (extents.Count > 0)
                RasterReaderWriter.AdviseRead(extents);
        }

        public void AdviseRead(ICollection<IndexExtent> indexExtents)
        {
            // Every extent is checked against every band, and all results go into one
            // de-duplicated list and a single AdviseRead call.
            if (!RasterReaderWriter.UseAdviseRead || indexExtents.Count == 0) return;
            UniqueList<IndexExtent> extents = new UniqueList<IndexExtent>();
            foreach (var indexExtent in indexExtents)
                foreach (var band in bands)
                    band.CheckForUnreadBlocks(indexExtent, extents);
            if(extents.Count > 0)
                RasterReaderWriter.AdviseRead(extents);
        }

        /// <summary>
        /// saveChanges is passed only to the bands; the reader-writer's own cache is cleared after
        /// all bands.
        /// </summary>
        public void ClearCache(bool saveChanges)
        {
            foreach (var band in bands)
                band.ClearCache(saveChanges);
            RasterReaderWriter.ClearCache();
        }

        public void ClearCachedStats()
        {
        }

        /// <summary>
        /// The base call updates this object's no-data value and derived range first; only on
        /// success does each band copy those values from this object and the reader-writer receive
        /// the new value. The result reflects the base call alone.
        /// </summary>
        public override bool SetNoDataVal(double? newNoDataVal)
        {
            bool isSuccess = base.SetNoDataVal(newNoDataVal);
            if (isSuccess)
            {
                foreach (var band in bands)
                    band.UpdateNoDataValFrom(this);
                RasterReaderWriter.SetNoDataVal(newNoDataVal);
            }
            return isSuccess;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            // Temporary rasters go through Discard, which repeats the usage-wrapped check.
            if (IsTempRaster)
            {
                Discard();
                return;
            }
            // A usage-wrapped instance logs an error and returns without releasing anything,
            // leaving IsDisposed false.
            if (((IDisposableEx)this).UsageWrapped)
            {
                GlobalLog.LogError("This resource was wrapped as a usage and should not be disposed directly.", true);
                return;
            }
            for (int b = 0; b < bands.Length; b++)
                bands[b].Dispose();
            RasterReaderWriter.Dispose();
            IsDisposed = true;
        }

        /// <summary>
        /// Same sequence as Dispose, except the bands are discarded instead of disposed; the
        /// reader-writer is disposed either way.
        /// </summary>
        public void Discard()
        {
            if (IsDisposed)
                return;
            if (((IDisposableEx)this).UsageWrapped)
            {
                GlobalLog.LogError("This resource was wrapped as a usage and should not be disposed directly.", true);
                return;
            }
            for (int b = 0; b < bands.Length; b++)
                bands[b].Discard();
            RasterReaderWriter.Dispose();
            IsDisposed = true;
        }


    }

}
