/*
 * Wraps one band of a raster, or of a pyramid level, as a calculator input that always reads
 * through ResampleRasterCalculatorInputPixels. CreateInputPixels computes the output level plus
 * levelOffset, lets the levels resource clamp it and takes that level's band. When no levels were
 * offered, it uses raster itself. Because the reader maps every coordinate through map space, a
 * level change needs no separate branch. The shared levels usage taken in the constructor is
 * released in Dispose.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInput"/> for <see cref="DataRaster"/>, it does not consider No-Data.<br/>
    /// Optionally you can give <see cref="DataRaster"/>-Levels and a <paramref name="levelOffset"/>.
    /// </summary>
    public sealed class ResampleRasterCalculatorInput : RasterCalculatorInput
    {
        private readonly int bandIndex;
        private readonly DataRaster raster;
        private readonly SharedUsage<ManagedRasterLevels>? rasterLevelsUsage;
        private readonly int levelOffset;
        private readonly ResamplingTypes resamplingType;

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

        public ResampleRasterCalculatorInput(int bandIndex, DataRaster raster, SharedUsageOffer<ManagedRasterLevels>? rasterLevelsUsageOffer, int levelOffset, ResamplingTypes resamplingType, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(cellSize, bandStatsProvider)
        {
            this.bandIndex = bandIndex;
            this.raster = raster;
            // A null offer leaves rasterLevelsUsage null, which makes HasPyramids false and routes
            // the data properties to raster.
            rasterLevelsUsage = rasterLevelsUsageOffer?.Take();
            this.levelOffset = levelOffset;
            this.resamplingType = resamplingType;
        }

        public override RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex)
        {
            DataRaster leveledRaster;

            if (rasterLevelsUsage != null)
            {
                // Example: output level 0 with levelOffset 2 requests level 2. Whatever level the
                // resource clamps that to is read and resampled onto the output grid.
                int requestLevel = pixelIndex.Level + levelOffset;
                int raiseLevel = rasterLevelsUsage.Resource.GetClampedLevel(requestLevel);
                leveledRaster = rasterLevelsUsage.Resource.GetLevelRaster(raiseLevel);
            }
            else
            {
                leveledRaster = raster;
            }

            return new ResampleRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, leveledRaster[bandIndex], resamplingType, CellSize, bandStatsProvider);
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
