using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
  /// <summary>
  /// Helper class to speed up and simplify no data checks and value handling
  /// </summary>
  /// <typeparam name="TPixelType">the pixel type</typeparam>
  public sealed class NoDataInfo<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
  {
    /// <summary>
    /// whether there is a no data value
    /// </summary>
    public bool HasNoDataValue { get; private set; }
    /// <summary>
    /// the no data value as double
    /// If <see cref="HasNoDataValue"/> is <c>false</c> that value is <see cref="double.MinValue"/>
    /// </summary>
    public double DoubleNoDataValue { get; private set; }
    /// <summary>
    /// the nullable no data value as double
    /// </summary>
    public double? NullableNoDataValue
    {
      get
      {
        if (!HasNoDataValue)
          return null;
        return DoubleNoDataValue;
      }
    }
    /// <summary>
    /// the no data value in the pixel type
    /// </summary>
    public TPixelType NoDataValue { get; private set; }

    /// <summary>
    /// the return value if no data pixels should not be externally visible
    /// </summary>
    /// <remarks>
    /// this is currently either no data value or the lowest pixel value
    /// </remarks>
    public TPixelType FallbackValue { get; private set; }

    /// <summary>
    /// the lowerst theoretically ontianable minimum data value in the pixel type
    /// </summary>
    public double PossibleMinValue { get; private set; }
    /// <summary>
    /// the highest theoretically obtaininable maximum data value in the pixel type
    /// </summary>
    public double PossibleMaxValue { get; private set; }

    /// <summary>
    /// Creates a new NoDataInfo
    /// </summary>
    /// <param name="nullableNoDataValue"></param>
    public NoDataInfo(double? nullableNoDataValue)
    {
      SetNullableNoDataValue(nullableNoDataValue);
    }

    /// <summary>
    /// sets the no data info for a changing no data value or raster
    /// </summary>
    /// <param name="nullableNoDataValue"></param>
    public void SetNullableNoDataValue(double? nullableNoDataValue)
    {
      HasNoDataValue = nullableNoDataValue.HasValue;
      // Without a no-data value, DoubleNoDataValue is double.MinValue and HasNoDataValue is false;
      // check HasNoDataValue rather than this value.
      DoubleNoDataValue = nullableNoDataValue ?? double.MinValue;

      NoDataValue = NumericConverter<TPixelType>.GetNoDataValue(nullableNoDataValue);

      // The possible data range depends on the pixel type and the no-data value.
      RasterHelpers.GetPossibleMinMax(NumericConverter<TPixelType>.PixelType,
        nullableNoDataValue, out var min, out var max, out var typeMin);

      PossibleMinValue = min;
      PossibleMaxValue = max;

      // The fallback is the type minimum reported by GetPossibleMinMax, converted to the pixel
      // type.
      FallbackValue = Generic.FromDouble<TPixelType>(typeMin);
    }
  }
}
