/*
 * Declares a per-pixel callback over x and y, together with the raster information it works on.
 */
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public interface IPixelProcessor
    {
        RasterInformation RasterInfo { get; }

        void ProcessPixel(int x, int y);
    }
}
