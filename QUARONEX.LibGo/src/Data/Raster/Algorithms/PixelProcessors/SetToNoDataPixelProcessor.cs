/*
 * Builds a processor that writes no-data through the setters CreateSetToNoData adds for the given
 * raster, and returns null when none were added.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public static class SetToNoDataPixelProcessor
    {
        public static IPixelProcessor? CreateSimple(RasterPixels raster)
        {
            List<BandValSetter> setters = new List<BandValSetter>();
            BandValSetter.CreateSetToNoData(setters, raster);

            return SetToConstPixelProcessor.CreateSimple(setters);
        }
    }
}
