using System;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Pixel access of one calculator input in the output grid: the indexers take output pixel
    /// coordinates (integer or fractional) and give the input's value there, NaN for no data;
    /// CurrentValue is the value at the output pixel being computed.
    /// </summary>
    public abstract class RasterCalculatorInputPixels : IDisposable
    {
        public readonly int InputIndex;
        public readonly int InputLength;
        public readonly PixelIndex CurrentIndex;
        protected readonly DVector2 cellSize;
        private readonly IBandStatsProvider? statsProvider;
        private BandStats? stats;

        protected RasterCalculatorInputPixels(int inputIndex, int inputLength, PixelIndex currentIndex, DVector2 cellSize, IBandStatsProvider? statsProvider)
        {
            InputIndex = inputIndex;
            InputLength = inputLength;
            CurrentIndex = currentIndex;
            this.cellSize = cellSize;
            this.statsProvider = statsProvider;
        }

        public abstract double this[int x, int y] { get; }
        public abstract double this[double x, double y] { get; }

        public double CurrentValue => this[CurrentIndex.X, CurrentIndex.Y];

        /// <summary>
        /// An input stands for its value at the output pixel being computed in calculator
        /// expressions (input[0] + input[1], IsNoData(a)).
        /// </summary>
        public static implicit operator double(RasterCalculatorInputPixels input) => input.CurrentValue;

        public double CellSizeX => cellSize.X;
        public double CellSizeY => cellSize.Y;

        /// <summary>
        /// Statistics of the input band, NaN when it has no statistics provider.
        /// </summary>
        public double Min => Stats?.min ?? double.NaN;
        public double Max => Stats?.max ?? double.NaN;
        public double Mean => Stats?.mean ?? double.NaN;
        public double StdDev => Stats?.stdDev ?? double.NaN;

        private BandStats? Stats => stats ??= statsProvider?.TryGetStats(false, GetStatsMode.Approx);

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
