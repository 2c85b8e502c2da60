/*
 * Wraps one band of a raster, or of a chosen pyramid level of it, as a calculator input whose
 * reader returns band values without comparing them to a nodata value. CreateInputPixels picks the
 * level once per pixel index: the output level plus levelOffset, clamped by the shared levels
 * resource. If clamping changed the level, a resampling reader maps coordinates through map space.
 * Otherwise a reader with fixed pixel offsets is used. The shared levels usage taken in the
 * constructor is released in Dispose.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInput"/> for correct nodata (value What Not to see) handling, as stored in the <see cref="RasterInformation.NoDataValue"/>.<br/>
    /// Optionally you can give <see cref="DataRaster"/>-Levels, a <paramref name="levelOffset"/> and a <paramref name="resamplingType"/>.
    /// </summary>
    public sealed class CorrectNoDataRasterCalculatorInput : RasterCalculatorInput
    {
        private readonly int bandIndex;
        private readonly DataRaster raster;
        /// <summary>
        /// Null when no levels offer was given, and then every query goes to raster directly.
        /// </summary>
        private readonly SharedUsage<ManagedRasterLevels>? rasterLevelsUsage;
        private readonly int levelOffset;
        private readonly ResamplingTypes resamplingType;

        public override bool OnlyLocalData =>
            rasterLevelsUsage == null
            ? raster.OnlyLocalData
            : rasterLevelsUsage.Resource.OnlyLocalData;

        /// <summary>
        /// Without a levels usage no pyramids are reported, whatever the raster itself holds.
        /// </summary>
        public override bool HasPyramids =>
            rasterLevelsUsage != null && rasterLevelsUsage.Resource.HasPyramids;

        public override bool IsSecretFilePath =>
            rasterLevelsUsage == null
            ? raster.IsSecretFilePath
            : rasterLevelsUsage.Resource.IsSecretFilePath;

        public CorrectNoDataRasterCalculatorInput(int bandIndex, DataRaster raster, SharedUsageOffer<ManagedRasterLevels>? rasterLevelsUsageOffer, int levelOffset, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(cellSize, bandStatsProvider)
        {
            this.bandIndex = bandIndex;
            this.raster = raster;
            // Taking the offer holds a share of the levels resource until Dispose. A null offer
            // leaves the field null.
            rasterLevelsUsage = rasterLevelsUsageOffer?.Take();
            this.levelOffset = levelOffset;
            this.resamplingType = resamplingType;
        }

        public override RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex)
        {
            DataRaster leveledRaster;

            if (rasterLevelsUsage != null)
            {
                // Example: output level 2 with levelOffset 1 requests level 3. If GetClampedLevel
                // returns 1 instead, the band of level 1 is read and resampled.
                int requestLevel = pixelIndex.Level + levelOffset;
                int raiseLevel = rasterLevelsUsage.Resource.GetClampedLevel(requestLevel);
                leveledRaster = rasterLevelsUsage.Resource.GetLevelRaster(raiseLevel);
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

            // Reached when no clamping happened or no levels exist. The band is then read through
            // offsets fixed at the output's top-left pixel.
            return new CorrectNoDataRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, leveledRaster[bandIndex], resamplingType, CellSize, bandStatsProvider);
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
