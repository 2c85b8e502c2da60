/*
 * Wraps one band of a raster, or of a pyramid level, as a calculator input read through a
 * coordinate transform from output space to input space. For each pixel index, CreateInputPixels
 * takes the output level plus levelOffset, clamps it through the levels resource, and passes that
 * level's band to ProjectedRasterCalculatorInputPixels. It also passes a per-thread version of the
 * transform. The transform is disposed only when ownsBwTransform is set, and the levels share is
 * released in Dispose.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInput"/> for <see cref="DataRaster"/> with reprojection.<br/>
    /// The transform must be back-transform (output to input).<br/>
    /// Optionally you can give <see cref="DataRaster"/>-Levels and a <paramref name="levelOffset"/>.
    /// </summary>
    public sealed class ProjectedRasterCalculatorInput : RasterCalculatorInput
    {
        private readonly int bandIndex;
        private readonly DataRaster raster;
        private readonly SharedUsage<ManagedRasterLevels>? rasterLevelsUsage;
        private readonly int levelOffset;
        private readonly ResamplingTypes resamplingType;
        /// <summary>
        /// Maps output coordinates to input coordinates. Readers never receive this instance
        /// itself, only versions made for them in CreateInputPixels.
        /// </summary>
        private readonly ICoordTransform bwTransform;
        /// <summary>
        /// When false, the caller keeps responsibility for disposing bwTransform.
        /// </summary>
        private readonly bool ownsBwTransform;

        public override bool OnlyLocalData =>
            rasterLevelsUsage == null
            ? raster.OnlyLocalData
            : rasterLevelsUsage.Resource.OnlyLocalData;

        public override bool HasPyramids =>
            rasterLevelsUsage != null && rasterLevelsUsage.Resource.HasPyramids;

        public override bool IsSecretFilePath =>
            rasterLevelsUsage == null
            ? raster.IsSecretFilePath
            : rasterLevelsUsage.Resource.IsSecretFilePath;

        public ProjectedRasterCalculatorInput(int bandIndex, DataRaster raster, SharedUsageOffer<ManagedRasterLevels>? rasterLevelsUsageOffer, int levelOffset, ResamplingTypes resamplingType, ICoordTransform bwTransform, bool ownsBwTransform, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(cellSize, bandStatsProvider)
        {
            this.bandIndex = bandIndex;
            this.raster = raster;
            rasterLevelsUsage = rasterLevelsUsageOffer?.Take();
            this.levelOffset = levelOffset;
            this.resamplingType = resamplingType;
            this.bwTransform = bwTransform;
            this.ownsBwTransform = ownsBwTransform;
        }

        public override RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex)
        {
            DataRaster leveledRaster;

            if (rasterLevelsUsage != null)
            {
                int requestLevel = pixelIndex.Level + levelOffset;
                // The clamped level is used directly, even when it differs from the requested one.
                int raiseLevel = rasterLevelsUsage.Resource.GetClampedLevel(requestLevel);
                leveledRaster = rasterLevelsUsage.Resource.GetLevelRaster(raiseLevel);
            }
            else
            {
                leveledRaster = raster;
            }

            // Each reader gets its own version from CreateVersionForOtherThread, so readers on
            // separate threads do not share one transform instance. A null transform passes null
            // on.
            return new ProjectedRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, leveledRaster[bandIndex], resamplingType, bwTransform?.CreateVersionForOtherThread(), CellSize, bandStatsProvider);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ownsBwTransform)
                {
                    bwTransform.Dispose();
                }
                rasterLevelsUsage?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
