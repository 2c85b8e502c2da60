/*
 * Supplies a calculator input whose every pixel reads as one fixed number. The input stores only
 * the value and cell size, and CreateInputPixels hands out, for each pixel index, a
 * ConstRasterCalculatorInputPixels that returns that value at any position.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInput"/> for a constant value.
    /// </summary>
    public sealed class ConstRasterCalculatorInput : RasterCalculatorInput
    {
        /// <summary>
        /// Value.
        /// </summary>
        public readonly double Value;

        public override bool OnlyLocalData => true;

        /// <summary>
        /// Pyramids are reported as present because the value is the same at every level, and
        /// CreateInputPixels never looks at pixelIndex.Level.
        /// </summary>
        public override bool HasPyramids => true;

        public override bool IsSecretFilePath => false;

        /// <summary>
        /// Creates <see cref="ConstRasterCalculatorInput"/> with the given value.
        /// </summary>
        public ConstRasterCalculatorInput(double value, DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
            : base(cellSize, bandStatsProvider ?? new SimpleStatsProvider(new BandStats(false, 1L, value, value, value, 0d, false), true))
        {
            // When no stats provider is passed, the base receives a provider built from this value
            // alone.
            this.Value = value;
        }

        public override RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex)
        {
            return new ConstRasterCalculatorInputPixels(inputIndex, inputLength, pixelIndex, Value, CellSize, bandStatsProvider);
        }
    }
}
