/*
 * Wraps one band of a raster, or of a pyramid level, as a calculator input whose readers turn
 * values equal to the band's nodata value into NaN. CreateInputPixels takes the output level plus
 * levelOffset and lets the levels resource clamp it. When the clamped level differs, the band is
 * read through a resampling reader that maps coordinates through map space. Otherwise it is read
 * through a WrongNoDataRasterCalculatorInputPixels with fixed offsets. Without levels, raster
 * itself is read, and the levels share taken in the constructor is released in Dispose.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInput"/> for "wrong" nodata (value What Not to see) handling, as read fromt <see cref="IBand.NoDataValue"/> (instead of <see cref="RasterInformation.NoDataValue"/>).<br/>
    /// Optionally you can give <see cref="DataRaster"/>-Levels, a <paramref name="levelOffset"/> and a <paramref name="resamplingType"/>.
    /// </summary>
    public sealed class WrongNoDataRasterCalculatorInput : RasterCalculatorInput
    {
        private readonly int bandIndex;
        private readonly DataRaster raster;
        private readonly SharedUsage<ManagedRasterLevels>? rasterLevelsUsage;
        private readonly int levelOffset;
        private readonly ResamplingTypes resamplingType;

        /// <summary>
        /// Data locality and the secret-path flag come from the levels resource when one is held,
        /// and otherwise from raster.
        /// </summary>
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

        public WrongNoDataRasterCalculatorInput(int bandIndex, DataRaster raster, SharedUsageOffer<ManagedRasterLevels>? rasterLevelsUsageOffer, int levelOffset, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(cellSize, bandStatsProvider)
        {
            this.bandIndex = bandIndex;
            this.raster = raster;
            // Taking the offer holds a share of the levels resource for the lifetime of this
            // input.
            rasterLevelsUsage = rasterLevelsUsageOffer?.Take();
            this.levelOffset = levelOffset;
            this.resamplingType = resamplingType;
        }

        public override RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex)
        {
            DataRaster leveledRaster;

            if (rasterLevelsUsage != null)
            {
                int requestLevel = pixelIndex.Level + levelOffset;
                int raiseLevel = rasterLevelsUsage.Resource.GetClampedLevel(requestLevel);
                leveledRaster = rasterLevelsUsage.Resource.GetLevelRaster(raiseLevel);
                // Example: output level 4 with levelOffset 0 requests level 4. If clamping yields
                // 2, the band of level 2 is resampled onto the level 4 grid.
                if (raiseLevel != requestLevel)
                {
                    // We will need to resample from a higher level to match the requested level
                    return new ResampleRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, leveledRaster[bandIndex], resamplingType, CellSize, bandStatsProvider);
                }
            }
            else
            {
                // No levels available
                leveledRaster = raster;
            }

            // Reached with an unclamped level or with no levels at all.
            return new WrongNoDataRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, leveledRaster[bandIndex], resamplingType, CellSize, bandStatsProvider);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                rasterLevelsUsage?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
