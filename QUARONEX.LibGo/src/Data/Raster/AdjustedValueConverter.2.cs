/*
 * Turns a double into the band's pixel type in two steps. First the adjustment's AdjustValue
 * transforms the value, then the band data's ClampToPixelType fits the result into the pixel type.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public struct AdjustedValueConverter<TPixelType, TBandData, TValueAdjustment> : IToPixelTypeConverter<TPixelType>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        private TBandData bandData;
        private TValueAdjustment adjustment;

        public AdjustedValueConverter(TBandData bandData, TValueAdjustment adjustment)
        {
            this.bandData = bandData;
            this.adjustment = adjustment;
        }

        /// <summary>
        /// Clamping comes after the adjustment, so an adjusted value that lands outside the pixel
        /// type's range is clamped, rather than the raw input.
        /// </summary>
        public TPixelType ToPixelType(double val)
        {
            return bandData.ClampToPixelType(adjustment.AdjustValue(val));
        }
    }
}
