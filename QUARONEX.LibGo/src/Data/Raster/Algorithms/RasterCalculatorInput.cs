using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// One input of the raster calculator: creates, for each output pixel index (thread, level),
    /// the pixel access the calculator functions read; cell size and statistics are the input's.
    /// </summary>
    public abstract class RasterCalculatorInput : IDisposable
    {
        public readonly DVector2 CellSize;
        protected readonly IBandStatsProvider? bandStatsProvider;

        protected RasterCalculatorInput(DVector2 cellSize, IBandStatsProvider? bandStatsProvider)
        {
            CellSize = cellSize;
            this.bandStatsProvider = bandStatsProvider;
        }

        public abstract bool OnlyLocalData { get; }
        public abstract bool HasPyramids { get; }
        public abstract bool IsSecretFilePath { get; }

        public abstract RasterCalculatorInputPixels CreateInputPixels(int inputIndex, int inputLength, PixelIndex pixelIndex);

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
