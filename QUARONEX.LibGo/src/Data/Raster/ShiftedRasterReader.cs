/*
 * Builds a view of a source raster whose values pass through per-band value adjustments.
 * CreateShiftedReader derives the adjustments and per-band converters from the target info and the
 * source pixel type. Generics.Call then swaps the Dummy type arguments for the target pixel type,
 * the runtime type of converter[0], and the source pixel and band data types. The typed helper
 * converts the converters to a typed array and constructs the reader.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System.Numerics;
using DummyNumber = QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Factories that build a shifted view applying value adjustments to a source raster.
/// </summary>
public static class ShiftedRasterReader
{
    public static IRasterReaderWriter CreateShiftedReader(RasterInformation info, UsageOffer<DataRaster> origRasterOffer, ValueAdjustments valueAdjustments)
    {
        AdjustedValueConverter.GetSimpleAdjustments(valueAdjustments, info, origRasterOffer.Resource.PixelType, out var adjustments, out var converter);

        // Same runtime type dispatch as the resampled factory; converter[0] picks the converter
        // type for all bands.
        IRasterReaderWriter result = (IRasterReaderWriter)Generics.Call(createShiftedReaderGenHelper<DummyNumber, DummyPixelConverter<DummyNumber, DummyNumber>, DummyNumber, DummyBandData<DummyNumber>>,
            info, origRasterOffer, converter, adjustments,
            RasterInformation.GetPixelType(info.PixelType), converter[0].GetType(), origRasterOffer.Resource.GetPixelType(), origRasterOffer.Resource.GetBandDataType());
        return result;
    }

    private static ShiftedRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData> createShiftedReaderGenHelper<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
        (RasterInformation info, UsageOffer<DataRaster> origRasterOffer, object[] converter, IValueAdjustment[]? valueAdjustment)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        // TConverter was chosen from converter[0]'s runtime type, so the other bands' converters
        // have to be of that same type.
        var conv = converter.GetTypedArray<TConverter>();
        // The offer is passed on untaken, so the new reader is what takes it; nothing here takes
        // or disposes it.
        return new ShiftedRasterReader<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(info, origRasterOffer, conv, valueAdjustment);
    }
}
