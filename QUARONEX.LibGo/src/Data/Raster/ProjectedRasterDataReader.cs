/*
 * Presents a source raster in another spatial reference as a read-only reader. It holds usages of
 * the source raster, an optional set of source levels, and a forward and a backward coordinate
 * transform. The backward transform takes target map coordinates into source map coordinates, and
 * the forward transform goes the other way. AdviseRead and MapToOrigDPixel both go through the
 * backward transform, and OrigDPixelToMap through the forward one. Pyramid requests build new
 * projected readers on source levels shifted by levelOffset, with transforms fitted to the level
 * grid. Stats and metadata come from the source, with stats passed through per-band value
 * adjustments.
 */
using System;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.RawRaster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class ProjectedRasterDataReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> :
        RasterReaderWriter<TPixelType>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TConverter : struct, IToPixelTypeConverter<TPixelType>
        where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
        where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
    {
        #region Private Properties, Fields

        private readonly RasterDataInfo<TPixelType>      rasterInfo;
        /// <summary>
        /// Taken in the constructor and released in Dispose; origRaster is its resource cast to the
        /// concrete generic type, so the source must match TSourcePixelType and TSourceBandData or
        /// the cast throws.
        /// </summary>
        private readonly Usage<IRasterData>              origRasterUsage;
        private readonly RasterData<TSourcePixelType, TSourceBandData> origRaster;
        private readonly SharedUsage<ManagedRasterDataLevels>          origLevels;
        /// <summary>
        /// Added to a requested pyramid index to pick the source level, then clamped to the level
        /// range.
        /// </summary>
        private readonly int                                           levelOffset;

        /// <summary>
        /// Both usages are owned by this reader and released in Dispose.
        /// </summary>
        private readonly SharedUsage<ICoordTransform> fwTransformUsage;
        private readonly SharedUsage<ICoordTransform> bwTransformUsage;

        public    ICoordTransform FwTransform => fwTransformUsage.Resource;
        public    ICoordTransform BwTransform => bwTransformUsage.Resource;
        public    ProjectionQuality TransformQuality           { get; }
        public override bool       UsesResampleType            => true;

        private   ResamplingTypes resampleType;
        public override ResamplingTypes ResampleType => resampleType;

        /// <summary>
        /// Returns whether the stored type actually changed.
        /// </summary>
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
        /// True only when no value adjustments exist and source and target pixel types are
        /// identical.
        /// </summary>
        private readonly bool canCopyValuesSamePixelType;

        #endregion

        #region RasterReaderWriter impl

        public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

        public override bool HasPyramids
        {
            get
            {
                // With a level set, pyramid availability comes from it rather than from the base
                // reader.
                if (origLevels != null)
                    return origLevels.Resource.HasPyramids;
                return base.HasPyramids;
            }
        }

        public override bool OnlyLocalData  => origRaster.OnlyLocalData;
        public override bool UseAdviseRead  => origRaster.RasterReaderWriter.UseAdviseRead;

        /// <summary>
        /// Each missing target block becomes a target map extent, then is projected into source
        /// coordinates with BwTransform and turned into a source pixel range. Blocks whose
        /// projection fails, which come out empty, or which span over 1024 source pixels in either
        /// direction are dropped. For example, a footprint of 2000 by 300 pixels is not advised.
        /// </summary>
        public override void AdviseRead(UniqueList<IndexExtent> missingBlocks)
        {
            if (UseAdviseRead && missingBlocks.Count > 0)
            {
                var transformedRanges = new UniqueList<IndexExtent>(missingBlocks.Count);

                foreach (var loadRange in missingBlocks)
                {
                    var transformedExtent = info.getExtent(loadRange);

                    if (GeometryHelpers.TryProjectExtent(transformedExtent, out transformedExtent, BwTransform))
                    {
                        var pixelRange = origRaster.getRelevantPixelRange(transformedExtent);

                        if (!pixelRange.isEmpty && pixelRange.Width <= 1024 && pixelRange.Height <= 1024)
                            transformedRanges.Add(pixelRange);
                    }
                }

                // Forwarded even when every range was dropped.
                origRaster.AdviseRead(transformedRanges);
            }

        }

        #endregion

        private readonly PinnedAllocatorMode allocatorMode = PinnedAllocatorMode.NativeWithMemoryPressure;

        /// <summary>
        /// Every offer is taken here, so this reader owns the resulting usages; origLevels may be
        /// null.
        /// </summary>
        internal ProjectedRasterDataReader(RasterInformation info,
                                           SharedUsageOffer<ICoordTransform> fwTransformOffer,
                                           SharedUsageOffer<ICoordTransform> bwTransformOffer,
                                           ProjectionQuality transformQuality,
                                           ResamplingTypes resampleType,
                                           UsageOffer<IRasterData> origRasterOffer,
                                           SharedUsageOffer<ManagedRasterDataLevels> origLevels,
                                           int levelOffset,
                                           TConverter[] converter,
                                           IValueAdjustment[] valueAdjustment)
        {
            rasterInfo = new RasterDataInfo<TPixelType>(info);
            this.info  = rasterInfo;


            origRasterUsage = origRasterOffer.Take();
            origRaster      = (RasterData<TSourcePixelType, TSourceBandData>)origRasterUsage.Resource;
            this.levelOffset = levelOffset;

            fwTransformUsage = fwTransformOffer.Take();
            bwTransformUsage = bwTransformOffer.Take();
            TransformQuality = transformQuality;

            this.resampleType = resampleType;

            origInfo       = new RasterInformation(origRaster);
            editMode       = false;
            isTempRaster   = false;
            filePath       = origRaster.FilePath;
            isSecretFilePath = origRaster.IsSecretFilePath;
            isRealRawFile = false;
            // The "_Projected" suffix keeps this reader's name distinct from the source's.
            name           = origRaster.Name + "_Projected";

            this.converter      = converter;
            this.valueAdjustment= valueAdjustment;
            this.origLevels = origLevels?.Take();

            canCopyValuesSamePixelType = this.valueAdjustment == null &&
                                        typeof(TPixelType) == typeof(TSourcePixelType);
        }

        #region Public Functions

        /// <summary>
        /// With levelOffset 2 and MaxLevel 4, level 1 reads source level 3, and level 5 is clamped
        /// to 4.
        /// </summary>
        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
        {
            if (origLevels != null)
            {
                // Project from level offset level
                var newLevelInfo = ManagedRasterLevels.GetLevelRasterInfo(info, newLevelIdx);

                var levelOffer       = origLevels.Resource.GetLevelRasterOffer(Math.Max(0, Math.Min(newLevelIdx + levelOffset, origLevels.Resource.MaxLevel)));
                var resourcePool     = new SharedResourcePool<ICoordTransform>();
                // Transforms are recreated to fit the level grid. These local usages are released
                // when the method returns, after the new reader has taken its shares from the
                // offers.
                using var fwTransformLvlUsage = resourcePool.MakeShared(FwTransform.CreateMatching(newLevelInfo.Extent, newLevelInfo.Width, newLevelInfo.SpatRef));
                using var bwTransformLvlUsage = resourcePool.MakeShared(BwTransform.CreateMatching(newLevelInfo.Extent, newLevelInfo.Width, newLevelInfo.SpatRef));

                return (IRasterReaderWriter<TPixelType>)ProjectedRasterReader.CreateProjectedReader(
                    newLevelInfo,
                    fwTransformLvlUsage.OfferShare(),
                    bwTransformLvlUsage.OfferShare(),
                    TransformQuality,
                    resampleType,
                    levelOffer,
                    valueAdjustments: ValueAdjustments.Create(valueAdjustment));
            }

            return base.GetRasterReaderForLvl(newLevelIdx, resampleType);
        }

        public override void FlushCache() { }

        /// <summary>
        /// Releases every usage taken in the constructor; the level set only if one was given.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                origRasterUsage.Dispose();

                fwTransformUsage.Dispose();
                bwTransformUsage.Dispose();

                origLevels?.Dispose();
            }
        }

        public override IBandReaderWriter<TPixelType> GetBandReaderWriter(int i)
        {
            throw new NotSupportedException();
        }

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
        /// The same index selects the source band and its adjustment, so bands correspond one to
        /// one.
        /// </summary>
        public override BandStats TryGetBandStats(int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            var stats = origRaster[band].TryGetStats(forceStatsComputation, forceHistComputation, statsMode);
            if (valueAdjustment != null)
                stats = valueAdjustment[band].AdjustStats(stats);
            return stats;
        }

        /// <summary>
        /// Target map coordinate to source map coordinate via BwTransform, then to a source pixel
        /// by the source's own mapping.
        /// </summary>
        public override DVector2 MapToOrigDPixel(DVector2 mapCoord)
        {
            return origRaster.MapToOrigDPixel(BwTransform.Transform(mapCoord));
        }

        /// <summary>
        /// The inverse path: source pixel to source map coordinate, then FwTransform into target
        /// coordinates.
        /// </summary>
        public override DVector2 OrigDPixelToMap(DVector2 pixelCoord)
        {
            return FwTransform.Transform(origRaster.OrigDPixelToMap(pixelCoord));
        }

        public override void WriteBlock(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
