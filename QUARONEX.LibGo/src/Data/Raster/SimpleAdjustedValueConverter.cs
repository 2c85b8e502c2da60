/*
 * Converts source pixels to the target type by widening them to double and applying the value
 * adjustment. It then calls the plain FromDouble, with no no-data info passed in.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct SimpleAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment> : IPixelConverter<TSourcePixelType, TTargetPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        private readonly TValueAdjustment adjustment;

        public SimpleAdjustedValueConverter(TValueAdjustment adjustment)
        {
            this.adjustment = adjustment;
        }

        public bool ValuesWillBeAdjusted => true;

        public bool IsSamePixelTypeWithoutAdjustment => false;

        /// <summary>
        /// Unlike the clamped converters, this path passes no no-data info, so the target
        /// conversion is whatever FromDouble does on its own.
        /// </summary>
        public TTargetPixelType ToPixelType(TSourcePixelType a)
        {
            return adjustment.AdjustValue(a.ToDouble()).FromDouble<TTargetPixelType>();
        }

        /// <summary>
        /// Gives the unadjusted source value; the adjustment is applied only when producing target
        /// pixels.
        /// </summary>
        public double ToDouble(TSourcePixelType a)
        {
            return a.ToDouble();
        }

        /// <summary>
        /// Applies the same adjustment as ToPixelType, so callers working in doubles get consistent
        /// results.
        /// </summary>
        public TTargetPixelType FromDouble(double a)
        {
            return adjustment.AdjustValue(a).FromDouble<TTargetPixelType>();
        }
    }
}
