/*
 * Wraps one raster of a mosaic as a cache-managed item that builds, on first use, a reader
 * delivering that raster in the mosaic's target grid. Each public call locks the shared
 * cacheManager and runs LoadInternal, then forwards to the built reader or to one of its band
 * readers. LoadInternal builds a shifted, resampled or projected reader. The choice depends on
 * whether the source and target spatial references match and whether the cell grids line up. It
 * then registers the item with the cache manager. UnloadInternal disposes everything LoadInternal
 * built, so the next call rebuilds it.
 */
using System;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster
{
    public class MosaicReaderItem<TPixelType, TConverter> : CachedItem
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TConverter : struct, Helpers.NumericConverters.INumericConverter<TPixelType>
    {
        #region Public Fields and Properties

        /// <summary>
        /// Source description for this item: raster info, level usage, value adjustments and the
        /// source/target band mapping used by LoadInternal.
        /// </summary>
        public readonly VirtualRasterItem RasterItem;

        /// <summary>
        /// Mosaic reader whose Info, ResampleType and ProjectionQuality define the grid and
        /// sampling this item must match.
        /// </summary>
        private readonly MosaicRasterReader<TPixelType, TConverter> targetReader;

        public DMultiPolygon ClipPolygonInPixelSpace        { get; }
        public DMultiPolygon UnFeatheredPolygonInPixelSpace { get; }
        public int FeatheringPixels                         { get; }

        public readonly IndexExtent IndexExtent;

        public override bool IsLoaded => Reader != null;

        #endregion

        #region Loading handling

        /// <summary>
        /// Null while unloaded; IsLoaded and LoadInternal both test it.
        /// </summary>
        private IRasterReaderWriter<TPixelType> Reader;
        private IOtherBandReader<TPixelType>[] BandReaders;

        /// <summary>
        /// Runs under the cacheManager lock taken by every caller in this class. An unloaded item
        /// is built and registered with the cache manager; a loaded one only reports an access.
        /// </summary>
        private void LoadInternal()
        {
            if (Reader == null)
            {
                IRasterReaderWriter<TPixelType> spatiallyTransformedReader;

                var targetRasterInfo = targetReader.Info;
                var rasterInfo       = RasterItem.RasterInfo; // Actual raster info of the raster in the filesystem

                // The using releases this method's level share when LoadInternal returns. The
                // readers built below receive level offers taken from it before then.
                using var sharedRasterLevelUsage = RasterItem.GetRasterUsage();
                var       levels                 = sharedRasterLevelUsage.Resource;

                if (SpatRefHelpers.IsEqualOrCannotTransform(rasterInfo.SpatRef, targetRasterInfo.SpatRef))
                {
                    // Level grids are relevant for SpatRef with a fixed relationship such as banded products
                    // and pyramid levels
                    var levelRaster = levels.GetLevelRasterOffer(levels.GetSuggestedLevel(targetRasterInfo.CellSize.X, 1.5));

                    // && binds tighter than ||. A shift-only reader is chosen for nearest
                    // neighbour with identical cell size, or for identical cell size and cell
                    // borders; anything else is resampled.
                    if (targetReader.ResampleType == ResamplingTypes.NearestNeighbor &&
                        RasterHelpers.HasIdenticalCellSize(levelRaster.Resource, targetRasterInfo) ||
                        RasterHelpers.HasIdenticalCellSizeAndCellBorders(levelRaster.Resource, targetRasterInfo))
                    {
                        spatiallyTransformedReader = (IRasterReaderWriter<TPixelType>)ShiftedRasterReader.CreateShiftedReader(targetRasterInfo, levelRaster, RasterItem.ValueAdjustments);
                    }
                    else
                    {
                        spatiallyTransformedReader = (IRasterReaderWriter<TPixelType>)ResampledRasterReader.CreateResampledReader(targetRasterInfo, levelRaster, targetReader.ResampleType, RasterItem.ValueAdjustments);
                    }
                }
                else
                {
                    // Level grids are not relevant here, as the maps can have a non-linear transformation relationship.
                    // Have to check with loaded vertices available in the source image.
                    var rasterProjInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(rasterInfo,
                        rasterInfo.NullableNoDataValue,
                        targetRasterInfo.SpatRef,
                        out var fwTransform,
                        out var bwTransform,
                        out var projectQuality);

                    // A quality set on the mosaic reader overrides the one derived for this
                    // raster.
                    if (targetReader.ProjectionQuality != null)
                        projectQuality = targetReader.ProjectionQuality.Value;

                    var projectedLevel = 0;
                    var projectedResolution = rasterProjInfo.CellSize.X;

                    // Doubles the source resolution per level while the target cell is over 1.5
                    // times coarser. Example: projected cell 10, target cell 35. Level 0 gives 35
                    // > 15, so level 1 with resolution 20; 35 > 30 gives level 2 with resolution
                    // 40; 35 > 60 fails, so level 2 is used, capped at MaxLevel.
                    while (targetRasterInfo.CellSize.X > 1.5 * projectedResolution && projectedLevel < levels.MaxLevel)
                    {
                        projectedLevel++;
                        projectedResolution = rasterProjInfo.CellSize.X * Math.Pow(2, projectedLevel);
                    }

                    if (projectedLevel > levels.MaxLevel)
                        projectedLevel = levels.MaxLevel;

                    spatiallyTransformedReader = (IRasterReaderWriter<TPixelType>)ProjectedRasterReader.CreateProjectedReader(targetRasterInfo,
                        fwTransform,
                        bwTransform,
                        projectQuality,
                        targetReader.ResampleType,
                        levels.GetLevelRasterOffer(projectedLevel),
                        levelOffset: projectedLevel,
                        valueAdjustments: RasterItem.ValueAdjustments);
                }

                Reader      = spatiallyTransformedReader;
                // TargetBand -1 maps each target band i to source band i. Otherwise only slot
                // TargetBand is filled, from SourceBand, so FillBlock must then be called with
                // that index.
                BandReaders = new IOtherBandReader<TPixelType>[targetRasterInfo.BandCount];

                if (RasterItem.TargetBand == -1)
                    for (var i = 0; i < BandReaders.Length; i++) BandReaders[i] = (IOtherBandReader<TPixelType>)Reader.GetBandReaderWriter(i);
                else
                    BandReaders[RasterItem.TargetBand] = (IOtherBandReader<TPixelType>)Reader.GetBandReaderWriter(RasterItem.SourceBand);

                cacheManager.AddCachedItem(this);
            }
            else
            {
                cacheManager.ItemAccessed(this);
            }
        }

        /// <summary>
        /// Band readers are disposed before the reader that produced them. Slots may be null when
        /// only one band was mapped. Clearing both fields makes IsLoaded false.
        /// </summary>
        protected override void UnloadInternal()
        {
            foreach (var r in BandReaders)
                r?.Dispose();

            BandReaders = null;


            Reader.Dispose();
            Reader = null;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Loading and reading happen under one lock on cacheManager, so another locked call of
        /// this class cannot unload the reader between them.
        /// </summary>
        public void FillBlock(int bandIdx, BlockData<TPixelType> block, bool insertNoData)
        {
            lock (cacheManager)
            {
                LoadInternal();

                BandReaders[bandIdx].fillBlock(block, insertNoData);
            }
        }

        internal void AdviseRead(UniqueList<IndexExtent> tmpList)
        {
            lock (cacheManager)
            {
                LoadInternal();

                Reader.AdviseRead(tmpList);
            }
        }

        internal string[] GetMetaData(string domain)
        {
            lock (cacheManager)
            {
                LoadInternal();

                return Reader.GetMetaData(domain);
            }
        }

        internal string GetMetaDataItem(string name, string domain)
        {
            lock (cacheManager)
            {
                LoadInternal();

                return Reader.GetMetaDataItem(name, domain);
            }
        }

        #endregion
    }

}
