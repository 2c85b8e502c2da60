/*
 * Wraps a raster reader so that each block read from a band passes through a value adjustment
 * before the caller gets it, and lets several adjustments be chained into one.
 * AdjustedValuesRasterReaderWriter copies the wrapped reader's metadata and forwards caching,
 * statistics and disposal to it. It hands out AdjustedValuesBandReaderWriter instances that read
 * through the wrapped band and then modify the block in place. MultiValueAdjustment can be passed
 * as that adjustment to run several in sequence. Writing is refused, so the wrapper is read-only.
 */
using System;
using QUARONEX.LibGo.VectorData;
using QUARONEX.LibGo.Utils;
using QUARONEX.LibGo.Utils.Expressions;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Runs its adjustments in array order on the same block, so each sees the values left by the
    /// previous one; an empty array leaves the block unchanged.
    /// </summary>
    public class MultiValueAdjustment<TPixelType> : IValueAdjustment<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        private readonly IValueAdjustment<TPixelType>[] valueAdjustments;

        public MultiValueAdjustment(IValueAdjustment<TPixelType>[] valueAdjustments)
        {
            this.valueAdjustments = valueAdjustments;
        }

        public void AdjustValues(ReaderWriterBlock<TPixelType> block)
        {
            foreach (var valueAdjustment in valueAdjustments)
                valueAdjustment.AdjustValues(block);
        }
    }

    public class AdjustedValuesRasterReaderWriter<TPixelType> : RasterReaderWriter<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        private readonly IRasterReaderWriter<TPixelType> otherReader;

        private readonly IValueAdjustment<TPixelType> valueAdjustment;

        public AdjustedValuesRasterReaderWriter(IRasterReaderWriter<TPixelType> otherReader,
                                                IValueAdjustment<TPixelType> valueAdjustment)
        {
            // Copies identity and file metadata from the wrapped reader so the wrapper reports the
            // same raster; editMode is set false to match band writes throwing.
            this.otherReader = otherReader;
            this.valueAdjustment = valueAdjustment;
            this.info = otherReader.Info;
            this.origInfo = otherReader.OrigInfo;
            this.editMode = false;
            this.filePath = otherReader.FilePath;
            this.isSecretFilePath = otherReader.IsSecretFilePath;
            this.name = otherReader.Name;
            this.isRealRawFile = otherReader.IsRealRawFile;
            this.isTempRaster = otherReader.IsTempRaster;
        }

        public override bool OnlyLocalData => otherReader.OnlyLocalData;

        public override RasterReaderType ReaderType => otherReader.ReaderType;

        public override void FlushCache()
        {
            otherReader.FlushCache();
        }

        /// <summary>
        /// The wrapper owns the wrapped reader: disposing it with disposing true disposes
        /// otherReader as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                otherReader.Dispose();
        }

        public override void ClearCachedStats(int bandIdx)
        {
            otherReader.ClearCachedStats(bandIdx);
        }

        public override BandStats TryGetBandStats(int band, bool forceStatsComputation,
                                                  bool forceHistComputation,
                                                  GetStatsMode statsMode)
        {
            // Statistics come from the wrapped reader and are not recomputed from adjusted values.
            return otherReader.TryGetBandStats(band, forceStatsComputation, forceHistComputation, statsMode);
        }

        public override IBandReaderWriter<TPixelType> GetBandReaderWriter(int i)
        {
            // Each call builds a new band wrapper around a fresh band reader from the wrapped
            // raster, and that band wrapper's Dispose disposes it.
            return new AdjustedValuesBandReaderWriter(this, i, otherReader.GetBandReaderWriter(i), valueAdjustment);
        }

        public sealed class AdjustedValuesBandReaderWriter : IBandReaderWriter<TPixelType>
        {
            private readonly AdjustedValuesRasterReaderWriter<TPixelType> rasterReader;

            private readonly int idx;

            private readonly IBandReaderWriter<TPixelType> otherBandReader;

            private readonly IValueAdjustment<TPixelType> valueAdjustment;

            public AdjustedValuesBandReaderWriter(AdjustedValuesRasterReaderWriter<TPixelType> rasterReader,
                                                  int idx,
                                                  IBandReaderWriter<TPixelType> otherBandReader,
                                                  IValueAdjustment<TPixelType> valueAdjustment)
            {
                this.rasterReader = rasterReader;
                this.idx = idx;
                this.otherBandReader = otherBandReader;
                this.valueAdjustment = valueAdjustment;
            }

            public void readBlock(ReaderWriterBlock<TPixelType> block)
            {
                // The inner read fills the block first and the adjustment then changes it in
                // place; with a null adjustment this is a plain pass-through.
                otherBandReader.readBlock(block);
                if (valueAdjustment != null)
                    valueAdjustment.AdjustValues(block);
            }

            public void writeBlock(ReaderWriterBlock<TPixelType> block)
            {
                throw new NotSupportedException();
            }

            public bool EditMode => false;

            public RasterInformation Info => otherBandReader.Info;

            public IRasterReaderWriter ReaderWriter => rasterReader;

            public void ClearCache()
            {
                otherBandReader.ClearCache();
            }

            public void ClearCachedStats()
            {
                rasterReader.ClearCachedStats(idx);
            }

            public void SetCachedStats(BandStats stats)
            {
                // The raster wrapper does not override SetCachedStats, so these stats go to its
                // base implementation, while clearing is forwarded to the wrapped reader.
                rasterReader.SetCachedStats(idx, stats);
            }

            public BandStats TryGetBandStats(bool forceStatsComputation, bool forceHistComputation,
                                             GetStatsMode statsMode)
            {
                return rasterReader.TryGetBandStats(idx, forceStatsComputation, forceHistComputation, statsMode);
            }

            public void Dispose()
            {
                otherBandReader.Dispose();
            }
        }
    }
}
