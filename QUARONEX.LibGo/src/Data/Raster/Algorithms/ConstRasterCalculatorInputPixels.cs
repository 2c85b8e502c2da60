/*
 * Answers pixel queries for a constant input. Both the integer and the sub-pixel indexer return
 * the stored value without reading any band, so position, offsets and nodata play no part.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// <see cref="RasterCalculatorInputPixels"/> for <see cref="ConstRasterCalculatorInput"/>.
    /// </summary>
    public sealed class ConstRasterCalculatorInputPixels : RasterCalculatorInputPixels
    {
        /// <summary>
        /// Value.
        /// </summary>
        public readonly double Value;

        /// <summary>
        /// Creates <see cref="ConstRasterCalculatorInputPixels"/>.
        /// </summary>
        public ConstRasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, double value, DVector2 cellSize, IBandStatsProvider? statsProvider)
            : base(inputIndex, inputLength, currentIndex, cellSize, statsProvider)
        {
            Value = value;
        }

        /// <summary>
        /// Any coordinate, even one far outside the output raster, yields Value unchanged.
        /// </summary>
        public override double this[int x, int y] => Value;
        public override double this[double x, double y] => Value;
    }
}
