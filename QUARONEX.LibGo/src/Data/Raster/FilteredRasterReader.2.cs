/*
 * Produces a read-only float raster whose values come from applying a square filter kernel around
 * each pixel of a source DataRaster. FilteredRasterReader takes a usage of the source raster,
 * derives float-typed metadata from it, and forwards pyramid, advise-read and locality queries to
 * it. Band readers are built through a generic helper so that FloatFilteredBandReader matches the
 * source band's pixel and band-data types. Each block read evaluates the filter per output pixel
 * under the source cache lock. No cache or statistics are kept here: flushing and clearing do
 * nothing and stats lookups return null.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.DataStructures;
using QUARONEX.LibGo.VectorData;
using QUARONEX.LibGo.Utils;
using QUARONEX.LibGo.Utils.Expressions;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.CodeAttributes;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Experimental;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class FilteredRasterReader : RasterReaderWriter<float>
    {
        private readonly Usage<DataRaster> origRasterUsage;
        
        private readonly double[] filter;

        private readonly bool allMustBeDefined;

        public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

        private DataRaster origRaster => origRasterUsage.Resource;

        public override int GetMaxPyramidLevel() => origRaster.RasterReaderWriter.GetMaxPyramidLevel();

        public override bool UseAdviseRead => origRaster.RasterReaderWriter.UseAdviseRead;

        public override bool OnlyLocalData => origRaster.OnlyLocalData;

        public override void AdviseRead(UniqueList<IndexExtent> missingBlocks)
        {
            // The source cache lock is held while forwarding the request, and finally releases it
            // even if the call throws.
            origRaster.CacheManager.EnterLockIfUsed();
            try
            {
                origRaster.RasterReaderWriter.AdviseRead(missingBlocks);
            }
            finally
            {
                origRaster.CacheManager.ExitLockIfUsed();
            }
        }

        public FilteredRasterReader(UsageOffer<DataRaster> origRasterOffer, double[] filter, bool allMustBeDefined)
        {
            // Take must run first because origRaster reads the resource from this usage, and each
            // metadata line below depends on it.
            origRasterUsage = origRasterOffer.Take();
            // Metadata is copied from the source, but the pixel type is forced to float, whatever
            // the source pixel type.
            info = new RasterInformation((RasterInformation)origRaster, RasterPixelType.PT_FLOAT);
            origInfo = origRaster.OrigInfo;
            editMode = false;
            isTempRaster = false;
            filePath = origRaster.FilePath;
            isSecretFilePath = origRaster.IsSecretFilePath;
            isRealRawFile = false;
            name = origRaster.Name + "_Filtered";
            this.filter = filter;
            this.allMustBeDefined = allMustBeDefined;
        }

        public override void FlushCache()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the usage taken in the constructor; band readers never dispose the source.
            if (disposing)
                origRasterUsage.Dispose();
        }

        public override IBandReaderWriter<float> GetBandReaderWriter(int i)
        {
            // The helper is passed with DummyNumber placeholder type arguments together with the
            // source raster's pixel type and band-data type, which select the concrete
            // instantiation.
            return (IBandReaderWriter<float>)Generics.Call<int, IBandReaderWriter<float>>(createFilteredBandReaderGenHelper<DummyNumber, DummyBandData<DummyNumber>>, i,
                                                                                          origRaster.GetPixelType(), origRaster.GetBandDataType());
        }

        private IBandReaderWriter<float> createFilteredBandReaderGenHelper<TSourcePixelTypeSource, TSourceBandData>(int i)
            where TSourcePixelTypeSource : unmanaged, IConvertible, IComparable<TSourcePixelTypeSource>
            where TSourceBandData : struct, IBandData<TSourcePixelTypeSource>
        {
            // The cast requires origRaster[i] to be a Band with exactly these type arguments.
            return new FloatFilteredBandReader<TSourcePixelTypeSource, TSourceBandData>(i,
                                                                                        (Band<TSourcePixelTypeSource, TSourceBandData>)origRaster[i],
                                                                                        this, filter, allMustBeDefined);
        }

        public override void ClearCachedStats(int bandIdx)
        {
        }

        public override BandStats TryGetBandStats(int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            // Nothing is cached, so band-level TryGetBandStats also returns null.
            return null;
        }

        public sealed class FloatFilteredBandReader<TSourcePixelType, TSourceBandData> : IBandReaderWriter<float>
            where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            private Band<TSourcePixelType, TSourceBandData> origBand;
            private readonly int idx;
            private readonly FilteredRasterReader rasterReader;
            private readonly double[] filter;
            private readonly bool allMustBeDefined;
            private readonly int filterRadius;

            public IRasterReaderWriter ReaderWriter => rasterReader;

            public FloatFilteredBandReader(int idx, Band<TSourcePixelType, TSourceBandData> origBand,
                                           FilteredRasterReader rasterReader,
                                           double[] filter,
                                           bool allMustBeDefined)
            {
                this.rasterReader = rasterReader;
                this.idx = idx;
                this.origBand = origBand;
                this.Info = new RasterInformation(rasterReader.info, 1);
                this.filter = filter;
                this.allMustBeDefined = allMustBeDefined;
                // Integer arithmetic: a 9-element kernel gives (int)3 / 2 = 1, a 25-element one 5
                // / 2 = 2, and a non-square 12 gives (int)3.46 = 3, then 1.
                this.filterRadius = (int)Math.Sqrt(filter.Length) / 2;
            }

            public void readBlock(ReaderWriterBlock<float> dataBlock)
            {
                var startX = dataBlock.startX;
                var startY = dataBlock.startY;
                var w = dataBlock.w;
                var h = dataBlock.h;
                var totW = dataBlock.TotalWidth;

                // The source band's cache lock is taken once for the whole block rather than per
                // pixel, and finally releases it even if a read throws.
                origBand.CacheManager.EnterLockIfUsed();
                try
                {
                    var filteredNoData = (float)Info.DoubleNoDataValue;
                    var data = dataBlock.CreateDataArray();
                    for (var i = 0; i < h; i++)
                    {
                        // Rows use stride TotalWidth, which can exceed w, so row i starts at i *
                        // totW; with totW 256 and i 2 the row starts at 512.
                        var dataStartI = i * totW;
                        for (var j = 0; j < w; j++)
                        {
                            // Each pixel is read at its absolute raster position; a false return
                            // writes the float no-data value instead.
                            if (origBand.TryGetInterpolatedValue(filter, allMustBeDefined, filterRadius, startX + j, startY + i, out var v))
                                data[dataStartI + j] = (float)v;
                            else
                                data[dataStartI + j] = filteredNoData;
                        }
                    }
                }
                finally
                {
                    origBand.CacheManager.ExitLockIfUsed();
                }
            }

            public void writeBlock(ReaderWriterBlock<float> dataBlock)
            {
                throw new NotSupportedException("FilterRasterReader does not support writing");
            }

            public bool EditMode => rasterReader.EditMode;

            public RasterInformation Info { get; }

            public void ClearCache()
            {
            }

            public void ClearCachedStats()
            {
                rasterReader.ClearCachedStats(idx);
            }

            public void SetCachedStats(BandStats stats)
            {
                rasterReader.SetCachedStats(idx, stats);
            }

            public BandStats TryGetBandStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
            {
                return rasterReader.TryGetBandStats(idx, forceStatsComputation, forceHistComputation, statsMode);
            }

            public void Dispose()
            {
                // Only drops the source band reference; the source raster stays owned by the
                // raster reader's usage.
                origBand = null;
            }
        }
    }
}
