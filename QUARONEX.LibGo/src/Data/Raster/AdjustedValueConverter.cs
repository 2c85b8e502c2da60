/*
 * Builds per-band pixel converter objects that turn source pixels into a target pixel type,
 * optionally applying a value adjustment and, in the clamped variants, using the target's no-data
 * information. The two Get…Adjustments methods normalize the adjustment list to one entry per
 * target band and call a Create…Converter method for each band. Those methods pick a plain
 * converter when a band has no adjustment. Otherwise they instantiate a generic converter through
 * Generics.Call from the runtime pixel types and the adjustment's concrete type. The last two
 * methods build typed converter arrays directly when every type is known at compile time.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

public static class AdjustedValueConverter
{
    /// <summary>
    /// A very simple adjustment. Useful for comparing performance differences with
    /// <see cref="GetClampedAdjustments"/>.
    /// </summary>
    /// <param name="adjustments">Optional. Any band that is 'null' will not be adjusted.</param>
    /// <param name="targetInfo">Used for: BandCount, PixelType</param>
    /// <param name="sourcePixelType">Input PixelType.</param>
    /// <param name="valueAdjustments">Return value: Used to access the band adjustment.</param>
    /// <param name="typeConverters">Return value: Used to access the value conversion.</param>
    public static void GetSimpleAdjustments(ValueAdjustments? adjustments, RasterInformation targetInfo, RasterPixelType sourcePixelType, out IValueAdjustment?[] valueAdjustments, out object[] typeConverters)
    {
        if (adjustments == null)
        {
            // With no adjustments the band-adjustment array stays null and every band shares one
            // converter instance, so callers must check valueAdjustments for null before indexing
            // it.
            valueAdjustments = null;
            var pc = PixelConverter.CreatePixelConverter(RasterInformation.GetPixelType(sourcePixelType), RasterInformation.GetPixelType(targetInfo.PixelType));
            typeConverters = new object[targetInfo.BandCount];
            for (var i = 0; i < typeConverters.Length; i++)
                typeConverters[i] = pc;
            return;
        }
        else
        {
            if (targetInfo.BandCount != adjustments.valueAdjustments.Length)
            {
                // A single adjustment is broadcast to every target band; any other length that
                // differs from the band count throws.
                if (adjustments.valueAdjustments.Length == 1)
                {
                    valueAdjustments = new IValueAdjustment?[targetInfo.BandCount];
                    for (var i = 0; i < valueAdjustments.Length; i++)
                        valueAdjustments[i] = adjustments.valueAdjustments[0];
                }
                else
                {
                    throw new Exception("BandCount does not match the IValueAdjustment[] length");
                }
            }
            else
            {
                // The caller's array reference is kept, so later changes to its elements show
                // through valueAdjustments.
                valueAdjustments = adjustments.valueAdjustments;
            }

            typeConverters = new object[targetInfo.BandCount];
            for (var bandIdx = 0; bandIdx < typeConverters.Length; bandIdx++)
                typeConverters[bandIdx] = CreateSimplePixelConverter(sourcePixelType, targetInfo.PixelType, valueAdjustments[bandIdx]);
        }
    }

    public static object CreateSimplePixelConverter(RasterPixelType sourcePixelType, RasterPixelType targetPixelType, IValueAdjustment? adjustment)
    {
        if (adjustment == null)
            return PixelConverter.CreatePixelConverter(RasterInformation.GetPixelType(sourcePixelType), RasterInformation.GetPixelType(targetPixelType));

        // The type array supplies, in order, the source pixel type, the target pixel type and the
        // adjustment's runtime type for the helper's three type parameters, so the converter is
        // specialized on the concrete adjustment struct.
        return Generics.Call(createSimpleAdjustedValueConverterGenHelper<DummyNumber, DummyNumber, DummyValueAdjustment>, adjustment, [
            RasterInformation.GetPixelType(sourcePixelType),
            RasterInformation.GetPixelType(targetPixelType),
            adjustment.GetType()
        ]);
    }

    private static object createSimpleAdjustedValueConverterGenHelper<TSourcePixelType, TTargetPixelType, TValueAdjustment>(IValueAdjustment adjustment)
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        // Casting the interface to a struct type parameter unboxes it, which succeeds only when
        // TValueAdjustment is exactly the adjustment's runtime type; passing adjustment.GetType()
        // above keeps the two in step.
        return new SimpleAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>((TValueAdjustment)adjustment);
    }

    /// <summary>
    /// Takes adjustments (optional) and creates band adjustments and generic clamped pixel converters accordingly.
    /// </summary>
    /// <param name="adjustments">Optional. Any band that is 'null' will not be adjusted.</param>
    /// <param name="targetInfo">Used for: BandCount, PixelType</param>
    /// <param name="noDataInfo">noData information for the target pixel type.</param>
    /// <param name="sourcePixelType">Input PixelType.</param>
    /// <param name="valueAdjustments">Return value: Used to access the band adjustment.</param>
    /// <param name="typeConverters">Return value: Used to access the value conversion.</param>
    public static void GetClampedAdjustments<TTargetPixelType>(
        ValueAdjustments? adjustments,
        RasterInformation targetInfo,
        NoDataInfo<TTargetPixelType> noDataInfo,
        RasterPixelType sourcePixelType,
        out IValueAdjustment?[] valueAdjustments,
        out object[] typeConverters)
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
    {
        if (adjustments == null)
        {
            valueAdjustments = null;
            // Clamped converters take the target type from TTargetPixelType rather than from
            // targetInfo, of which only BandCount is read in this method.
            var pc = CreateClampedPixelConverter(
                sourcePixelType, noDataInfo, null);

            typeConverters = new object[targetInfo.BandCount];
            for (var i = 0; i < typeConverters.Length; i++)
                typeConverters[i] = pc;
            return;
        }
        else
        {
            if (targetInfo.BandCount != adjustments.valueAdjustments.Length)
            {
                // Same rule as GetSimpleAdjustments: one adjustment serves all bands, and any
                // other mismatched length throws.
                if (adjustments.valueAdjustments.Length == 1)
                {
                    valueAdjustments = new IValueAdjustment?[targetInfo.BandCount];
                    for (var i = 0; i < valueAdjustments.Length; i++)
                        valueAdjustments[i] = adjustments.valueAdjustments[0];
                }
                else
                {
                    throw new Exception("BandCount does not match the IValueAdjustment[] length");
                }
            }
            else
            {
                valueAdjustments = adjustments.valueAdjustments;
            }

            typeConverters = new object[targetInfo.BandCount];
            for (var bandIdx = 0; bandIdx < typeConverters.Length; bandIdx++)
            {
                // Every band receives the same noDataInfo, so clamping and no-data handling follow
                // one target definition across bands.
                typeConverters[bandIdx] = CreateClampedPixelConverter(
                    sourcePixelType, noDataInfo,
                    valueAdjustments[bandIdx]);
            }
        }
    }

    public static object CreateClampedPixelConverter<TTargetPixelType>(RasterPixelType sourcePixelType, NoDataInfo<TTargetPixelType> noDataInfo, IValueAdjustment? adjustment)
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
    {
        if (adjustment == null)
        {
            // Only the source type is resolved at run time here; the target is the caller's
            // compile-time TTargetPixelType, passed via typeof so it matches the type of
            // noDataInfo.
            return Generics.Call(
                createClampedValueConverterGenHelper<DummyNumber, TTargetPixelType>, noDataInfo, [
                    RasterInformation.GetPixelType(sourcePixelType),
                    typeof(TTargetPixelType),
                ]);
        }

        // The type array is ordered as the helper's type parameters: source pixel type, target
        // pixel type, then the adjustment's runtime type.
        return Generics.Call(
            createClampedAdjustedValueConverterGenHelper<DummyNumber, TTargetPixelType, DummyValueAdjustment>, noDataInfo, adjustment,
            [
                RasterInformation.GetPixelType(sourcePixelType),
                typeof(TTargetPixelType),
                adjustment.GetType()
            ]);
    }

    private static object createClampedValueConverterGenHelper<TSourcePixelType, TTargetPixelType>(NoDataInfo<TTargetPixelType> noDataInfo)
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
    {
        return new ClampedValueConverter<TSourcePixelType, TTargetPixelType>(noDataInfo);
    }

    private static object createClampedAdjustedValueConverterGenHelper<TSourcePixelType, TTargetPixelType, TValueAdjustment>(NoDataInfo<TTargetPixelType> noDataInfo, IValueAdjustment adjustment)
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        // The unboxing cast has the same exact-type requirement as in the simple helper.
        return new ClampedAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>(noDataInfo, (TValueAdjustment)adjustment);
    }

    #region Modular convertion constructors

    /// <summary>
    /// Creates simple adjusted value converters.
    /// </summary>
    public static SimpleAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>[] GetSimpleAdjustedValueConverters<TSourcePixelType, TTargetPixelType, TValueAdjustment>(TValueAdjustment[] adjustments)
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        // One converter per adjustment, in the same order; the length follows the adjustments
        // array, and there is no band broadcast or null handling because TValueAdjustment is a
        // non-nullable struct.
        var res = new SimpleAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>[adjustments.Length];
        for (var i = 0; i < res.Length; i++)
            res[i] = new SimpleAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>(adjustments[i]);
        return res;
    }

    /// <summary>
    /// Creates clamped adjusted value converters.
    /// </summary>
    public static ClampedAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>[] GetClampedAdjustedValueConverters<TSourcePixelType, TTargetPixelType, TValueAdjustment>(NoDataInfo<TTargetPixelType> noDataInfo, TValueAdjustment[] adjustments)
        where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        // As above but clamped, with every element built from the same noDataInfo.
        var res = new ClampedAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>[adjustments.Length];
        for (var i = 0; i < res.Length; i++)
            res[i] = new ClampedAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment>(noDataInfo, adjustments[i]);
        return res;
    }

    #endregion
}
