/*
 * Passes each ProcessPixel call to several processors in the order given and reports the first
 * processor's RasterInfo, so an empty array makes RasterInfo throw an index error.
 */
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class CombinedPixelProcessor : IPixelProcessor
    {
        private readonly IPixelProcessor[] pixelProcessors;
        public CombinedPixelProcessor(params IPixelProcessor[] pixelProcessors)
        {
            this.pixelProcessors = pixelProcessors;
        }

        public RasterInformation RasterInfo
        {
            get
            {
                return pixelProcessors[0].RasterInfo;
            }
        }

        public void ProcessPixel(int x, int y)
        {
            foreach (var pp in pixelProcessors)
            {
                pp.ProcessPixel(x, y);
            }
        }
    }
}
