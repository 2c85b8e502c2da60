/*
 * Converts source pixels to the target type through double, passing the target's no-data info to
 * FromDoubleClamped. No value adjustment is involved.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct ClampedValueConverter<TSourcePixelType, TTargetPixelType> : IPixelConverter<TSourcePixelType, TTargetPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
    {
        private readonly NoDataInfo<TTargetPixelType> noDataInfo;

        public ClampedValueConverter(NoDataInfo<TTargetPixelType> noDataInfo)
        {
            this.noDataInfo = noDataInfo;
        }

        /// <summary>
        /// Reports true even though no adjustment object is applied, and marks the conversion as
        /// not a plain same-type copy.
        /// </summary>
        public bool ValuesWillBeAdjusted => true;

        public bool IsSamePixelTypeWithoutAdjustment => false;

        public TTargetPixelType ToPixelType(TSourcePixelType a)
        {
            return a.ToDouble().FromDoubleClamped<TTargetPixelType>(noDataInfo);
        }

        /// <summary>
        /// Returns the source value widened to double, unchanged.
        /// </summary>
        public double ToDouble(TSourcePixelType a)
        {
            return a.ToDouble();
        }

        /// <summary>
        /// Uses the same conversion that ToPixelType uses after its own widening step.
        /// </summary>
        public TTargetPixelType FromDouble(double a)
        {
            return a.FromDoubleClamped<TTargetPixelType>(noDataInfo);
        }
    }
}
