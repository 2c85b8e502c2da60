/*
 * Wraps a raster reader-writer so that pixel values equal to given values can be replaced by
 * others, with SimpleValueAdjustment rewriting block data in place. The public CreateSimple
 * overloads work on the untyped interface: they resolve the runtime pixel type and its numeric
 * converter type, then use Generics.Call to run a generic helper with those types in place of the
 * dummy placeholders. The helpers build one SimpleValueAdjustment per real change, combine several
 * into a MultiValueAdjustment, and wrap the source in
 * AdjustedValuesRasterReaderWriter<TPixelType>. When nothing would change, the source
 * reader-writer is returned unwrapped.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class AdjustedValuesRasterReaderWriter
    {
        public static IRasterReaderWriter CreateSimple(IRasterReaderWriter rasterReaderWriter, double oldValue, double newValue)
        {
            // The check is on the doubles, so a no-op mapping hands back the very instance the
            // caller passed in.
            if (oldValue == newValue)
                return rasterReaderWriter;
            var pixelType = rasterReaderWriter.Info.PixelType;
            var type = RasterInformation.GetPixelType(pixelType);
            // The delegate's placeholder type arguments only identify which generic method to
            // call; the type array, pixel type first and its converter type second, supplies the
            // real type arguments at call time.
            return (IRasterReaderWriter)Generics.Call(new Func<IRasterReaderWriter, double, double, IRasterReaderWriter>(createSimpleGenHelper<DummyNumber, DummyNumericConverter<DummyNumber>>), rasterReaderWriter, oldValue, newValue, new[] { type, NumericConverterHelper.GetConverterType(type) });
        }

        public static IRasterReaderWriter CreateSimple(IRasterReaderWriter rasterReaderWriter, Dictionary<double,double> adjustmentValues)
        {
            // Only an empty dictionary is caught here; a dictionary whose entries all map a value
            // to itself still reaches the helper, which then returns the source unwrapped.
            if (adjustmentValues.Count == 0)
                return rasterReaderWriter;
            var pixelType = rasterReaderWriter.Info.PixelType;
            var type = RasterInformation.GetPixelType(pixelType);
            return (IRasterReaderWriter)Generics.Call(new Func<IRasterReaderWriter, Dictionary<double, double>, IRasterReaderWriter>(createSimpleGenHelper<DummyNumber, DummyNumericConverter<DummyNumber>>), rasterReaderWriter, adjustmentValues, new[] { type, NumericConverterHelper.GetConverterType(type) });
        }


        private static IRasterReaderWriter createSimpleGenHelper<TPixelType, TConverter>(IRasterReaderWriter rasterReaderWriter, double oldValue, double newValue)
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
            where TConverter : struct, INumericConverter<TPixelType>
        {
            var valAdjust = new SimpleValueAdjustment<TPixelType,TConverter>(oldValue, newValue);
            // The cast requires the reader-writer to implement the typed interface for the pixel
            // type resolved from its own Info.
            return new AdjustedValuesRasterReaderWriter<TPixelType>((IRasterReaderWriter<TPixelType>)rasterReaderWriter, valAdjust);
        }

        private static IRasterReaderWriter createSimpleGenHelper<TPixelType, TConverter>(IRasterReaderWriter rasterReaderWriter, Dictionary<double, double> values)
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
            where TConverter : struct, INumericConverter<TPixelType>
        {
            List<IValueAdjustment<TPixelType>> adjustments = new List<IValueAdjustment<TPixelType>>(values.Count);
            foreach (var kv in values)
            {
                // Identity pairs are dropped while still in double, before any conversion to the
                // pixel type.
                if (kv.Key == kv.Value)
                    continue;
                adjustments.Add(new SimpleValueAdjustment<TPixelType, TConverter>(kv.Key, kv.Value));
            }

            if (adjustments.Count == 0)
                return rasterReaderWriter;

            IValueAdjustment<TPixelType> multiAdjustment;
            // A single adjustment is used directly instead of being wrapped in a
            // MultiValueAdjustment.
            if (adjustments.Count == 1)
                multiAdjustment = adjustments[0];
            else
                multiAdjustment = new MultiValueAdjustment<TPixelType>(adjustments.ToArray());

            return new AdjustedValuesRasterReaderWriter<TPixelType>((IRasterReaderWriter<TPixelType>)rasterReaderWriter, multiAdjustment);
        }

    }

    /// <summary>
    /// Replaces, in place, every element of a block's data array that equals one value with
    /// another. Both values are converted to the pixel type once, in the constructor, through the
    /// converter's FromDouble, so matching happens on pixel-type values rather than doubles.
    /// </summary>
    public class SimpleValueAdjustment<TPixelType, TConverter> : IValueAdjustment<TPixelType>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TConverter : struct, INumericConverter<TPixelType>
    {
        /// <summary>
        /// Kept as a non-readonly field so converter calls run on this instance rather than on a
        /// defensive copy C# may make for a readonly struct field.
        /// </summary>
        private TConverter converter;
        private readonly TPixelType oldVal;
        private readonly TPixelType newVal;

        public SimpleValueAdjustment(double oldVal, double newVal)
        {
            converter = new TConverter();
            this.oldVal = converter.FromDouble(oldVal);
            this.newVal = converter.FromDouble(newVal);
        }

        public void AdjustValues(ReaderWriterBlock<TPixelType> block)
        {
            var arr = block.data;
            for (int i = 0; i < arr.Length; i++)
            {
                // Equality goes through the converter because TPixelType is only constrained to
                // IComparable and IConvertible, which gives generic code no == operator.
                if (converter.AreEqual(arr[i], oldVal))
                    arr[i] = newVal;
            }
        }

    }

}
