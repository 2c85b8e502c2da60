/*
 * Gives bands backed by SimpleBandData a GetSingleBlockPixels method that returns the band's
 * TryGetSingleBlockPixels result.
 */
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

public static class SimpleBandDataExtensions
{
    public static BlockPixels<TPixelType> GetSingleBlockPixels<TPixelType>(this Band<TPixelType, SimpleBandData<TPixelType>> band)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        => band.TryGetSingleBlockPixels();
}
