using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Data.Raster
{
	/// <summary>
	/// pixel converter that adjusts (e.g. scales, normalizes, etc.) values according to IValueAdjustment values
	/// such pixel converters are used by the QUARONEX PyramidCreating/converting/extracting/rasterIO code 
	/// to adjust values e.g. when target and destination format are different bit-widths
	/// 
	/// they can also be used manually for threaded conversions in general, as
	/// if this type of value adjustement is needed (e.g. byte to uint, float to byte, etc.), this type of converter achieves it in addition to the normal type conversion
	/// </summary>
	public struct AdjustedValuePixelConverter<TSourcePixelType, TTargetPixelType, TValueAdjustment> : IPixelConverter<TSourcePixelType, TTargetPixelType>
where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
where TTargetPixelType : unmanaged, IConvertible, IComparable<TTargetPixelType>
where TValueAdjustment : struct, IValueAdjustment
    {
        TValueAdjustment adjustment;
        /// <summary>
        /// Always true, because every value passes through the adjustment.
        /// </summary>
        public bool ValuesWillBeAdjusted { get { return true; } }
        public AdjustedValuePixelConverter(TValueAdjustment adjustment)
        {
            this.adjustment = adjustment;
        }
        public TTargetPixelType ToPixelType(TSourcePixelType value)
        {
            // Every value goes through a double: the source value is converted to double,
            // adjusted, then converted to the target type.
            return Generic.FromDouble<TTargetPixelType>(adjustment.AdjustValue(Generic.ToDouble<TSourcePixelType>(value)));
        }
    }
}
