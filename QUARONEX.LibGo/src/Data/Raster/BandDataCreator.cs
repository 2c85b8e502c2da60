/*
 * Builds a band-data struct of any type by reflection, calling its constructor that takes the
 * raster, the hasData flag and the band index; a type without that constructor fails at runtime.
 */
using System.Numerics;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

public static class BandDataCreator
{
    public static TBandData Create<TPixelType, TBandData>(DataRaster<TPixelType, TBandData> raster, bool hasData, int bandIndex)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        return (TBandData)Activator.CreateInstance(typeof(TBandData), raster, hasData, bandIndex);
    }
}
