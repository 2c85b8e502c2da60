/*
 * Converts a source pixel to the target type in three steps: it widens the pixel to double,
 * applies the value adjustment, then passes the result with the target's no-data info to
 * FromDoubleClamped.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct ClampedAdjustedValueConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment> : IPixelConverter<TSourcePixelType, TTargetPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TValueAdjustment : struct, IValueAdjustment
    {
        private readonly NoDataInfo<TTargetPixelType> noDataInfo;
        private readonly TValueAdjustment adjustment;

        public ClampedAdjustedValueConverter(NoDataInfo<TTargetPixelType> noDataInfo, TValueAdjustment adjustment)
        {
            this.noDataInfo = noDataInfo;
            this.adjustment = adjustment;
        }

        public bool ValuesWillBeAdjusted => true;

        public bool IsSamePixelTypeWithoutAdjustment => false;

        /// <summary>
        /// Example path: the source value becomes a double, AdjustValue transforms it, and
        /// FromDoubleClamped produces the target pixel.
        /// </summary>
        public TTargetPixelType ToPixelType(TSourcePixelType a)
        {
            return adjustment.AdjustValue(a.ToDouble()).FromDoubleClamped<TTargetPixelType>(noDataInfo);
        }

        /// <summary>
        /// Returns the source value without the adjustment. The adjustment is applied only on the
        /// way into the target type, in ToPixelType and FromDouble.
        /// </summary>
        public double ToDouble(TSourcePixelType a)
        {
            return a.ToDouble();
        }

        /// <summary>
        /// Callers that already hold a double get the same adjustment and clamped conversion as
        /// ToPixelType.
        /// </summary>
        public TTargetPixelType FromDouble(double a)
        {
            return adjustment.AdjustValue(a).FromDoubleClamped<TTargetPixelType>(noDataInfo);
        }
    }
}
