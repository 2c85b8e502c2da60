/*
 * Builds readers that present a source raster on a target grid without coordinate transforms.
 * Target extents map straight onto source pixel ranges. The static factory turns runtime pixel,
 * converter and band-data types into generic arguments and creates the generic reader. The generic
 * reader owns the source and optional level usages and serves pyramid levels from source levels
 * shifted by levelOffset. Stats and metadata come from the source. Band access and writing throw
 * NotSupportedException.
 */
using System;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.RasterBandData;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.RawRaster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class ResampledRasterDataReader
    {
        /// <summary>
        /// With no valueAdjustments, adjustment and converter stay null. Without converters, the
        /// band data type for the target pixel type takes the converter slot and must satisfy
        /// IToPixelTypeConverter.
        /// </summary>
        public static IRasterReaderWriter CreateResampledReader(RasterInformation      info,
                                                                UsageOffer<IRasterData> origRasterOffer,
                                                                ResamplingTypes         resampleType,
                                                                ValueAdjustments        valueAdjustments,
                                                                SharedUsageOffer<ManagedRasterDataLevels> origLevels = null,
                                                                int                     levelOffset = 0)
        {
            IValueAdjustment[] adjustment = null;
            object[]           converter  = null;
            valueAdjustments?.GetAdjustments(info.BandCount, info.PixelType, out adjustment, out converter);
            // The dummy type arguments only name the helper; the Type array supplies the real ones
            // in order: target pixel type, converter type, source pixel type and source band data
            // type.
            return (IRasterReaderWriter)Generics.Call(createResampledReaderGenHelper<DummyNumber, DummyBandData<DummyNumber>, DummyNumber, DummyRasterBandData<DummyNumber>>,
                info,
                origRasterOffer,
                resampleType,
                converter,
                adjustment,
                origLevels,
                levelOffset,
                new Type[]
                {
                    RasterInformation.GetPixelType(info.PixelType),
                    converter != null ? converter[0].GetType() : BandDataHelper.GetBandDataType(info.PixelType, BandDataMode.Simple),
                    origRasterOffer.Resource.GetPixelType(),
                    origRasterOffer.Resource.GetBandDataType()
                });
        }

        /// <summary>
        /// Converter objects are unboxed to TConverter, so each must be exactly that type. Without
        /// them, each band gets a default converter.
        /// </summary>
        private static ResampledRasterDataReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> createResampledReaderGenHelper<
            TPixelType, TConverter, TSourcePixelType, TSourceBandData>(RasterInformation info,
            UsageOffer<IRasterData> origRasterOffer,
            ResamplingTypes resampleType,
            object[] converter,
            IValueAdjustment[] valueAdjustment,
            SharedUsageOffer<ManagedRasterDataLevels> origLevels, int levelOffset)
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
            where TConverter : struct, IToPixelTypeConverter<TPixelType>
            where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
            where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            TConverter[] castedConverter;
            if (converter != null)
            {
                castedConverter = converter.Cast<TConverter>().ToArray();
            }
            else
            {
                castedConverter = new TConverter[info.BandCount];
                for (var i = 0; i < castedConverter.Length; i++)
                    castedConverter[i] = default(TConverter);
            }

            return new ResampledRasterDataReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(info,
                origRasterOffer,
                resampleType,
                castedConverter, valueAdjustment,
                origLevels, levelOffset);
        }
    }

    public sealed class ResampledRasterDataReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> :
        RasterReaderWriter<TPixelType>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TConverter : struct, IToPixelTypeConverter<TPixelType>
        where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
        where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
    {
        #region Private Properties, Fields

        /// <summary>
        /// Taken in the constructor and released in Dispose; origRaster is the same resource cast
        /// to the concrete generic type.
        /// </summary>
        private readonly Usage<IRasterData> origRasterUsage;
        private readonly RasterData<TSourcePixelType, TSourceBandData> origRaster;
        private readonly SharedUsage<ManagedRasterDataLevels> origLevels;
        private readonly int levelOffset;
        private readonly RasterDataInfo<TPixelType> rasterInfo;

        public override bool UsesResampleType => true;

        private ResamplingTypes resampleType;
        public override ResamplingTypes ResampleType => resampleType;

        /// <summary>
        /// Reported from the source reader, not from the level set.
        /// </summary>
        public override int GetMaxPyramidLevel()
        {
            return origRaster.RasterReaderWriter.GetMaxPyramidLevel();
        }

        public override bool SetResampleType(ResamplingTypes resampleType)
        {
            if (this.resampleType != resampleType)
            {
                this.resampleType = resampleType;
                return true;
            }

            return false;
        }

        private readonly TConverter[]       converter;
        private readonly IValueAdjustment[] valueAdjustment;
        /// <summary>
        /// True only with no value adjustments and identical source and target pixel types.
        /// </summary>
        private readonly bool copyValuesSamePixelType;

        #endregion

        #region RasterReaderWriter impl

        public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

        public override bool HasPyramids
        {
            get
            {
                if (origLevels != null)
                    return origLevels.Resource.HasPyramids;
                return base.HasPyramids;
            }
        }

        public override bool OnlyLocalData  => origRaster.OnlyLocalData;
        public override bool UseAdviseRead  => origRaster.RasterReaderWriter.UseAdviseRead;

        /// <summary>
        /// Unlike the projected reader, extents go to source pixel ranges without any transform and
        /// without a size limit; only empty ranges are dropped.
        /// </summary>
        public override void AdviseRead(UniqueList<IndexExtent> missingBlocks)
        {
            if (UseAdviseRead && missingBlocks.Count > 0)
            {
                var transformedRanges = new UniqueList<IndexExtent>(missingBlocks.Count);

                foreach (var loadRange in missingBlocks)
                {
                    var transformedExtent = info.getExtent(loadRange);
                    var pixelRange = origRaster.getRelevantPixelRange(transformedExtent);

                    if (!pixelRange.isEmpty)
                        transformedRanges.Add(pixelRange);
                }

                // Forwarded even when every range was dropped.
                origRaster.AdviseRead(transformedRanges);
            }

        }

        #endregion

        private readonly PinnedAllocatorMode allocatorMode = PinnedAllocatorMode.NativeWithMemoryPressure;

        /// <summary>
        /// All offers are taken here, so the reader owns the usages; origLevels may be null.
        /// </summary>
        internal ResampledRasterDataReader(RasterInformation info,
                                           UsageOffer<IRasterData> origRasterOffer,
                                           ResamplingTypes resampleType,
                                           TConverter[] converter,
                                           IValueAdjustment[] valueAdjustment,
                                           SharedUsageOffer<ManagedRasterDataLevels> origLevels, int levelOffset)
        {
            rasterInfo = new RasterDataInfo<TPixelType>(info);
            this.info  = rasterInfo;

            origRasterUsage = origRasterOffer.Take();
            origRaster      = (RasterData<TSourcePixelType, TSourceBandData>)origRasterUsage.Resource;
            this.origLevels = origLevels?.Take();
            this.levelOffset = levelOffset;

            this.resampleType = resampleType;

            origInfo         = new RasterInformation(origRaster);
            editMode         = false;
            isTempRaster     = false;
            filePath         = origRaster.FilePath;
            isSecretFilePath = origRaster.IsSecretFilePath;
            isRealRawFile    = false;
            // The "_Resampled" suffix keeps this reader's name distinct from the source's.
            name             = origRaster.Name + "_Resampled";

            this.converter            = converter;
            this.valueAdjustment      = valueAdjustment;
            copyValuesSamePixelType = this.valueAdjustment == null &&
                                      typeof(TPixelType) == typeof(TSourcePixelType);
        }

        #region Public Functions

        /// <summary>
        /// With levelOffset 1 and MaxLevel 3, level 2 reads source level 3, and level 4 is also
        /// clamped to 3.
        /// </summary>
        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
        {
            if (origLevels != null)
            {
                // Resample from level offset level
                var newLevelInfo = ManagedRasterLevels.GetLevelRasterInfo(info, newLevelIdx);
                var levelOffer = origLevels.Resource.GetLevelRasterOffer(Math.Max(0, Math.Min(newLevelIdx + levelOffset, origLevels.Resource.MaxLevel)));

                // The new reader gets no level set and a zero offset, the factory defaults.
                return (IRasterReaderWriter<TPixelType>)ResampledRasterDataReader.CreateResampledReader(newLevelInfo,
                    levelOffer,
                    resampleType,
                    ValueAdjustments.Create(valueAdjustment));
            }
            else
            {
                return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
            }
        }

        public override void FlushCache() { }

        /// <summary>
        /// Releases the source usage and, if one was taken, the level set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                origRasterUsage.Dispose();
                origLevels?.Dispose();
            }
        }

        public override IBandReaderWriter<TPixelType> GetBandReaderWriter(int i)
        {
            throw new NotSupportedException();
        }

        public override void WriteBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Metadata is read straight from the source raster.
        /// </summary>
        public override string[] GetMetaData(string domain)
        {
            return origRaster?.GetMetaData(domain);
        }

        public override string GetMetaDataItem(string name, string domain)
        {
            return origRaster?.GetMetaDataItem(name, domain);
        }

        public override void ClearCachedStats(int bandIdx)
        {
        }

        /// <summary>
        /// The band index selects both the source band and its adjustment.
        /// </summary>
        public override BandStats TryGetBandStats(int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            var stats = origRaster[band].TryGetStats(forceStatsComputation, forceHistComputation, statsMode);
            if (valueAdjustment != null)
                stats = valueAdjustment[band].AdjustStats(stats);
            return stats;
        }
        #endregion
    }
}
