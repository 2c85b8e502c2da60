/*
 * Declares per-pixel access to one raster plane, addressed either by x and y or by an Index2.
 * Byte, int, float and double values are each offered in plain, Unsafe, Try and TryGetValid forms,
 * with matching setters and no-data setters. Size and index checks come from ISpan2D, and the
 * default methods here use them to guard their reads. The two Safe getters fall back to 0 outside
 * the raster, and SetDoubleClamped limits a double to the range of Info.PixelType before handing
 * it to SetDouble. The generic form binds the interface to one numeric pixel type and adds no-data
 * information and typed valid-value reads.
 */
using System.Numerics;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public partial interface IPixels : ISpan2D
{
    RasterInformation Info { get; }

    // getter

    byte GetByte(int x, int y);
    byte GetByte(Index2 index);
    int GetInt(int x, int y);
    int GetInt(Index2 index);
    float GetFloat(int x, int y);
    float GetFloat(Index2 index);
    double GetDouble(int x, int y);
    double GetDouble(Index2 index);

    /// <summary>
    /// Each Unsafe getter has a plain counterpart. GetFloatSafe and GetDoubleSafe below call the
    /// Unsafe form only after IsValidIndex has accepted the index.
    /// </summary>
    byte GetByteUnsafe(int x, int y);
    byte GetByteUnsafe(Index2 index);
    int GetIntUnsafe(int x, int y);
    int GetIntUnsafe(Index2 index);
    float GetFloatUnsafe(int x, int y);
    float GetFloatUnsafe(Index2 index);
    double GetDoubleUnsafe(int x, int y);
    double GetDoubleUnsafe(Index2 index);

    // setter

    void SetByte(int x, int y, byte val);
    void SetByte(Index2 index, byte val);
    void SetInt(int x, int y, int val);
    void SetInt(Index2 index, int val);
    void SetFloat(int x, int y, float val);
    void SetFloat(Index2 index, float val);
    void SetDouble(int x, int y, double val);
    void SetDouble(Index2 index, double val);

    void SetRangeDouble(in IndexExtent indexExtent, double val);

    void SetByteUnsafe(int x, int y, byte val);
    void SetByteUnsafe(Index2 index, byte val);
    void SetIntUnsafe(int x, int y, int val);
    void SetIntUnsafe(Index2 index, int val);
    void SetFloatUnsafe(int x, int y, float val);
    void SetFloatUnsafe(Index2 index, float val);
    void SetDoubleUnsafe(int x, int y, double val);
    void SetDoubleUnsafe(Index2 index, double val);

    void SetRangeDoubleUnsafe(in IndexExtent indexExtent, double val);

    bool TryGetByte(int x, int y, out byte value);
    bool TryGetByte(Index2 index, out byte value);
    bool TryGetInt(int x, int y, out int value);
    bool TryGetInt(Index2 index, out int value);
    bool TryGetFloat(int x, int y, out float value);
    bool TryGetFloat(Index2 index, out float value);
    bool TryGetDouble(int x, int y, out double value);
    bool TryGetDouble(Index2 index, out double value);

    /// <summary>
    /// Concerns the stored pixel value, whereas IsValidIndex from ISpan2D concerns the position
    /// only.
    /// </summary>
    bool IsValidValue(int x, int y);
    bool IsValidValue(Index2 index);
    bool IsValidValueUnsafe(int x, int y);
    bool IsValidValueUnsafe(Index2 index);

    void SetToNoData(int x, int y);
    void SetToNoData(Index2 index);

    void SetToNoDataUnsafe(int x, int y);
    void SetToNoDataUnsafe(Index2 index);

    bool TryGetValidByte(int x, int y, out byte val);
    bool TryGetValidByte(Index2 index, out byte val);
    bool TryGetValidInt(int x, int y, out int val);
    bool TryGetValidInt(Index2 index, out int val);
    bool TryGetValidFloat(int x, int y, out float val);
    bool TryGetValidFloat(Index2 index, out float val);
    bool TryGetValidDouble(int x, int y, out double val);
    bool TryGetValidDouble(Index2 index, out double val);

    bool TryGetValidByteUnsafe(int x, int y, out byte val);
    bool TryGetValidByteUnsafe(Index2 index, out byte val);
    bool TryGetValidIntUnsafe(int x, int y, out int val);
    bool TryGetValidIntUnsafe(Index2 index, out int val);
    bool TryGetValidFloatUnsafe(int x, int y, out float val);
    bool TryGetValidFloatUnsafe(Index2 index, out float val);
    bool TryGetValidDoubleUnsafe(int x, int y, out double val);
    bool TryGetValidDoubleUnsafe(Index2 index, out double val);

    /// <summary>
    /// Returns 0 for an index outside the raster instead of throwing, so a 0 result cannot tell an
    /// outside position from a stored 0. For example, GetFloatSafe(-1, 5) gives 0 without reading
    /// anything.
    /// </summary>
    float GetFloatSafe(int x, int y)
    {
        if (!IsValidIndex(x, y))
            return 0;
        return GetFloatUnsafe(x, y);
    }

    /// <summary>
    /// Same guard as GetFloatSafe, but the value is read as a double.
    /// </summary>
    double GetDoubleSafe(int x, int y)
    {
        if (!IsValidIndex(x, y))
            return 0;
        return GetDoubleUnsafe(x, y);
    }

    /// <summary>
    /// Clamps to the range of Info.PixelType before calling SetDouble. For PT_UCHAR, 300 becomes
    /// 255 and -5 becomes 0. For PT_LONG, values beyond the int range stop at int.MinValue or
    /// int.MaxValue. For PT_FLOAT, 1e39 becomes float.MaxValue. Any other pixel type passes
    /// unchanged. Fractions are not rounded here, so 12.7 reaches SetDouble as 12.7, and NaN fails
    /// every comparison and is passed on unclamped.
    /// </summary>
    void SetDoubleClamped(int x, int y, double val)
    {
        switch (Info.PixelType)
        {
            case RasterPixelType.PT_UCHAR:
                if (val < byte.MinValue)
                    val = byte.MinValue;
                else if (val > byte.MaxValue)
                    val = byte.MaxValue;
                break;

            case RasterPixelType.PT_LONG:
                if (val < int.MinValue)
                    val = int.MinValue;
                else if (val > int.MaxValue)
                    val = int.MaxValue;
                break;

            case RasterPixelType.PT_FLOAT:
                if (val < float.MinValue)
                    val = float.MinValue;
                else if (val > float.MaxValue)
                    val = float.MaxValue;
                break;
        }
        SetDouble(x, y, val);
    }

    /// <summary>
    /// Unpacks the Index2 into X and Y so that both overloads share one clamping path.
    /// </summary>
    void SetDoubleClamped(Index2 index, double val)
    {
        SetDoubleClamped(index.X, index.Y, val);
    }
}

/// <summary>
/// Generic form bound to one unmanaged binary-number pixel type. It adds typed no-data information
/// and typed valid-value reads on top of IPixels.
/// </summary>
public interface IPixels<TPixelType> : ISpan2D<TPixelType>, IPixels where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    NoDataInfo<TPixelType> NoDataInfo { get; }

    bool TryGetValidValue(int x, int y, out TPixelType val);
    bool TryGetValidValue(Index2 index, out TPixelType val);

    bool TryGetValidValueUnsafe(int x, int y, out TPixelType val);
    bool TryGetValidValueUnsafe(Index2 index, out TPixelType val);
}
