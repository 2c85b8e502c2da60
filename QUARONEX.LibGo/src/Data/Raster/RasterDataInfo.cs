/*
 * Extends RasterInformation with no-data and value-range details typed to the pixel type. The
 * typed no-data value, the possible minimum and maximum, and a fallback value are derived together
 * from PixelType and the nullable no-data value through RasterHelpers.GetPossibleMinMax, and
 * recomputed whenever SetNoDataVal succeeds. The band-count constructor and UpdateNoDataValFrom
 * copy these derived values from another instance instead of recomputing them.
 */
using System;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public class RasterDataInfo<TPixelType> : RasterInformation
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        public TPixelType NoDataValue { get; private set; }
        public TPixelType FallbackValue { get; private set; }

        private double possibleMinValue;
        private double possibleMaxValue;

        public double PossibleMinValue => possibleMinValue;
        public double PossibleMaxValue => possibleMaxValue;

        /// <summary>
        /// When no no-data value is set, returns the converter's default no-data value instead of
        /// NoDataValue.
        /// </summary>
        public TPixelType GetNoDataOrDefaultNoData()
        {
            if (HasNoDataVal)
                return NoDataValue;
            return NumericConverter<TPixelType>.DefaultNoDataValue;
        }

        public RasterDataInfo(RasterInformation other)
            : base(other)
        {
            // Relies on the base constructor having already copied NullableNoDataValue; the
            // fallback comes back as a double and is converted to the pixel type.
            NoDataValue = NumericConverter<TPixelType>.GetNoDataValue(NullableNoDataValue);
            RasterHelpers.GetPossibleMinMax(PixelType, NullableNoDataValue, out possibleMinValue, out possibleMaxValue, out double fallbackValue);
            FallbackValue = NumericConverter<TPixelType>.Converter.FromDouble(fallbackValue);
        }

        /// <summary>
        /// Copies the derived values as they are, so they stay tied to the source's no-data
        /// setting.
        /// </summary>
        public RasterDataInfo(RasterDataInfo<TPixelType> other, int bandCount)
            : base(other, bandCount)
        {
            possibleMaxValue = other.possibleMaxValue;
            possibleMinValue = other.possibleMinValue;
            FallbackValue = other.FallbackValue;
            NoDataValue = other.NoDataValue;
        }

        public override bool SetNoDataVal(double? newNoDataVal)
        {
            // The derived values are refreshed only if the base accepts the change; on failure
            // they keep matching the old no-data value.
            bool result = base.SetNoDataVal(newNoDataVal);
            if (result)
            {
                NoDataValue = NumericConverter<TPixelType>.GetNoDataValue(NullableNoDataValue);
                RasterHelpers.GetPossibleMinMax(PixelType, NullableNoDataValue, out possibleMinValue, out possibleMaxValue, out double fallbackValue);
                FallbackValue = NumericConverter<TPixelType>.Converter.FromDouble(fallbackValue);
            }
            return result;
        }

        /// <summary>
        /// Copies the whole no-data state, flag, value and derived range, from other; RasterData
        /// calls this on each band after its own SetNoDataVal succeeds.
        /// </summary>
        public void UpdateNoDataValFrom(RasterDataInfo<TPixelType> other)
        {
            setNoDataValInternalUnchecked(other.HasNoDataVal, other.DoubleNoDataValue);
            possibleMaxValue = other.possibleMaxValue;
            possibleMinValue = other.possibleMinValue;
            FallbackValue = other.FallbackValue;
            NoDataValue = other.NoDataValue;
        }
    }
}
