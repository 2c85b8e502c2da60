/*
 * Converts values between the built-in numeric types behind a generic parameter constrained to
 * unmanaged IBinaryNumber, and tests raster samples against a no-data marker. Every method tries a
 * fixed list of eleven types (double, float, Half, byte, sbyte, short, ushort, int, uint, long,
 * ulong) with typeof checks and throws NotSupportedException for any other type that meets the
 * constraint, such as Int128 or char. Types outside the list reach that throw, except in IsNaN,
 * which returns false. The no-data tests take their marker either as a NoDataInfo or as a flag and
 * value pair, and each of those overloads funnels into the two-value overload.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibGo.Helpers;

public static partial class Generic
{
    /// <summary>
    /// Shared throw helper, kept out of line so the throw does not bloat every inlined caller;
    /// callers still need a return after it because the compiler does not treat the call as ending
    /// the method.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [DoesNotReturn]
    private static void ThrowUnsupportedType()
        => throw new NotSupportedException("The given type is unsupported for generic maths.");

    /// <summary>
    /// For a value-type instantiation the JIT treats each typeof comparison as a constant, so only
    /// the matching branch survives and the (object) box-unbox pair is removed. The branch order
    /// therefore has no runtime cost.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static double ToDouble<TFrom>(this TFrom val) where TFrom : unmanaged, IBinaryNumber<TFrom>
    {
        if (typeof(TFrom) == typeof(double))
            return (double)(object)val;
        if (typeof(TFrom) == typeof(float))
            return (float)(object)val;
        if (typeof(TFrom) == typeof(byte))
            return (byte)(object)val;
        if (typeof(TFrom) == typeof(ushort))
            return (ushort)(object)val;
        if (typeof(TFrom) == typeof(short))
            return (short)(object)val;
        if (typeof(TFrom) == typeof(int))
            return (int)(object)val;
        if (typeof(TFrom) == typeof(uint))
            return (uint)(object)val;
        if (typeof(TFrom) == typeof(Half))
            return (double)(Half)(object)val;
        if (typeof(TFrom) == typeof(sbyte))
            return (sbyte)(object)val;
        // long and ulong magnitudes above 2^53 cannot all be held by a double and are rounded to
        // the nearest one.
        if (typeof(TFrom) == typeof(long))
            return (long)(object)val;
        if (typeof(TFrom) == typeof(ulong))
            return (ulong)(object)val;

        ThrowUnsupportedType();
        return 0;
    }

    /// <summary>
    /// Integer inputs above 2^24 in magnitude may not fit a float exactly, so 16777217 becomes
    /// 16777216; double inputs are narrowed to the nearest float.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static float ToFloat<TFrom>(TFrom val) where TFrom : unmanaged, IBinaryNumber<TFrom>
    {
        if (typeof(TFrom) == typeof(float))
            return (float)(object)val;
        if (typeof(TFrom) == typeof(byte))
            return (byte)(object)val;
        if (typeof(TFrom) == typeof(ushort))
            return (ushort)(object)val;
        if (typeof(TFrom) == typeof(short))
            return (short)(object)val;
        if (typeof(TFrom) == typeof(int))
            return (int)(object)val;
        if (typeof(TFrom) == typeof(uint))
            return (uint)(object)val;
        if (typeof(TFrom) == typeof(double))
            return (float)(double)(object)val;
        if (typeof(TFrom) == typeof(Half))
            return (float)(Half)(object)val;
        if (typeof(TFrom) == typeof(sbyte))
            return (sbyte)(object)val;
        if (typeof(TFrom) == typeof(long))
            return (long)(object)val;
        if (typeof(TFrom) == typeof(ulong))
            return (ulong)(object)val;

        ThrowUnsupportedType();
        return 0;
    }

    /// <summary>
    /// Floating inputs are handed to Round.Int, while the uint, long and ulong branches cast
    /// directly and keep only the low 32 bits unless the project turns on overflow checking, e.g.
    /// uint 3000000000 gives -1294967296 and long 4294967297 gives 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static int ToInt<TFrom>(TFrom val) where TFrom : unmanaged, IBinaryNumber<TFrom>
    {
        if (typeof(TFrom) == typeof(int))
            return (int)(object)val;
        if (typeof(TFrom) == typeof(byte))
            return (byte)(object)val;
        if (typeof(TFrom) == typeof(ushort))
            return (ushort)(object)val;
        if (typeof(TFrom) == typeof(float))
            return Round.Int((float)(object)val);
        if (typeof(TFrom) == typeof(short))
            return (short)(object)val;
        if (typeof(TFrom) == typeof(uint))
            return (int)(uint)(object)val;
        if (typeof(TFrom) == typeof(double))
            return Round.Int((double)(object)val);
        if (typeof(TFrom) == typeof(Half))
            return Round.Int((Half)(object)val);
        if (typeof(TFrom) == typeof(sbyte))
            return (sbyte)(object)val;
        if (typeof(TFrom) == typeof(long))
            return (int)(long)(object)val;
        if (typeof(TFrom) == typeof(ulong))
            return (int)(ulong)(object)val;

        ThrowUnsupportedType();
        return 0;
    }

    /// <summary>
    /// Integer inputs keep only their low eight bits, so int 300 yields 44 and sbyte or short -1
    /// yields 255; only the float, double and Half branches go through Round.Byte.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static byte ToByte<TFrom>(TFrom val) where TFrom : unmanaged, IBinaryNumber<TFrom>
    {
        if (typeof(TFrom) == typeof(byte))
            return (byte)(object)val;
        if (typeof(TFrom) == typeof(ushort))
            return (byte)(ushort)(object)val;
        if (typeof(TFrom) == typeof(float))
            return Round.Byte((float)(object)val);
        if (typeof(TFrom) == typeof(short))
            return (byte)(short)(object)val;
        if (typeof(TFrom) == typeof(int))
            return (byte)(int)(object)val;
        if (typeof(TFrom) == typeof(uint))
            return (byte)(uint)(object)val;
        if (typeof(TFrom) == typeof(double))
            return Round.Byte((double)(object)val);
        if (typeof(TFrom) == typeof(Half))
            return Round.Byte((Half)(object)val);
        if (typeof(TFrom) == typeof(sbyte))
            return (byte)(sbyte)(object)val;
        if (typeof(TFrom) == typeof(long))
            return (byte)(long)(object)val;
        if (typeof(TFrom) == typeof(ulong))
            return (byte)(ulong)(object)val;

        ThrowUnsupportedType();
        return 0;
    }

    /// <summary>
    /// The unsigned targets add 0.5 and let the cast truncate toward zero, which rounds halves up
    /// for non-negative input: 2.5 becomes 3.0 and then 3, while 2.4 becomes 2.9 and then 2. The
    /// signed integer targets go through the Round helpers instead, and float and Half take a plain
    /// narrowing cast. No range limit is applied here; FromDoubleClamped is the variant that passes
    /// the value through Clamp first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static TTo FromDouble<TTo>(this double val) where TTo : unmanaged, IBinaryNumber<TTo>
    {
        if (typeof(TTo) == typeof(double))
            return (TTo)(object)val;
        if (typeof(TTo) == typeof(byte))
            return (TTo)(object)(byte)(val + 0.5);
        if (typeof(TTo) == typeof(ushort))
            return (TTo)(object)(ushort)(val + 0.5);
        if (typeof(TTo) == typeof(float))
            return (TTo)(object)(float)val;
        if (typeof(TTo) == typeof(short))
            return (TTo)(object)Round.Short(val);
        if (typeof(TTo) == typeof(int))
            return (TTo)(object)Round.Int(val);
        if (typeof(TTo) == typeof(uint))
            return (TTo)(object)(uint)(val + 0.5);
        if (typeof(TTo) == typeof(Half))
            return (TTo)(object)(Half)val;
        if (typeof(TTo) == typeof(sbyte))
            return (TTo)(object)Round.SByte(val);
        if (typeof(TTo) == typeof(long))
            return (TTo)(object)Round.Long(val);
        if (typeof(TTo) == typeof(ulong))
            return (TTo)(object)(ulong)(val + 0.5);

        ThrowUnsupportedType();
        return default;
    }
    
    /// <summary>
    /// Same branch layout as FromDouble, but the 0.5f shift is done in float arithmetic, where
    /// floats of 2^24 or more are already whole and the shift leaves them unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static TTo FromFloat<TTo>(float val) where TTo : unmanaged, IBinaryNumber<TTo>
    {
        if (typeof(TTo) == typeof(float))
            return (TTo)(object)val;
        if (typeof(TTo) == typeof(byte))
            return (TTo)(object)(byte)(val + 0.5f);
        if (typeof(TTo) == typeof(ushort))
            return (TTo)(object)(ushort)(val + 0.5f);
        if (typeof(TTo) == typeof(short))
            return (TTo)(object)Round.Short(val);
        if (typeof(TTo) == typeof(int))
            return (TTo)(object)Round.Int(val);
        if (typeof(TTo) == typeof(uint))
            return (TTo)(object)(uint)(val + 0.5f);
        if (typeof(TTo) == typeof(double))
            return (TTo)(object)(double)val;
        if (typeof(TTo) == typeof(Half))
            return (TTo)(object)(Half)val;
        if (typeof(TTo) == typeof(sbyte))
            return (TTo)(object)Round.SByte(val);
        if (typeof(TTo) == typeof(long))
            return (TTo)(object)Round.Long(val);
        if (typeof(TTo) == typeof(ulong))
            return (TTo)(object)(ulong)(val + 0.5f);

        ThrowUnsupportedType();
        return default;
    }
    
    /// <summary>
    /// Plain casts only. Narrowing targets keep the low bits (300 to byte gives 44), negative input
    /// to uint or ulong is reinterpreted (-1 gives 4294967295 or 18446744073709551615), and Half
    /// holds magnitudes only up to 65504.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static TTo FromInt<TTo>(int val) where TTo : unmanaged, IBinaryNumber<TTo>
    {
        if (typeof(TTo) == typeof(int))
            return (TTo)(object)val;
        if (typeof(TTo) == typeof(byte))
            return (TTo)(object)(byte)val;
        if (typeof(TTo) == typeof(ushort))
            return (TTo)(object)(ushort)val;
        if (typeof(TTo) == typeof(float))
            return (TTo)(object)(float)val;
        if (typeof(TTo) == typeof(short))
            return (TTo)(object)(short)val;
        if (typeof(TTo) == typeof(uint))
            return (TTo)(object)(uint)val;
        if (typeof(TTo) == typeof(double))
            return (TTo)(object)(double)val;
        if (typeof(TTo) == typeof(Half))
            return (TTo)(object)(Half)val;
        if (typeof(TTo) == typeof(sbyte))
            return (TTo)(object)(sbyte)val;
        if (typeof(TTo) == typeof(long))
            return (TTo)(object)(long)val;
        if (typeof(TTo) == typeof(ulong))
            return (TTo)(object)(ulong)val;

        ThrowUnsupportedType();
        return default;
    }

    /// <summary>
    /// Every target can hold 0 to 255 exactly except sbyte, where values from 128 up turn negative,
    /// e.g. 200 becomes -56.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static TTo FromByte<TTo>(byte val) where TTo : unmanaged, IBinaryNumber<TTo>
    {
        if (typeof(TTo) == typeof(byte))
            return (TTo)(object)val;
        if (typeof(TTo) == typeof(ushort))
            return (TTo)(object)(ushort)val;
        if (typeof(TTo) == typeof(float))
            return (TTo)(object)(float)val;
        if (typeof(TTo) == typeof(short))
            return (TTo)(object)(short)val;
        if (typeof(TTo) == typeof(int))
            return (TTo)(object)(int)val;
        if (typeof(TTo) == typeof(uint))
            return (TTo)(object)(uint)val;
        if (typeof(TTo) == typeof(double))
            return (TTo)(object)(double)val;
        if (typeof(TTo) == typeof(Half))
            return (TTo)(object)(Half)val;
        if (typeof(TTo) == typeof(sbyte))
            return (TTo)(object)(sbyte)val;
        if (typeof(TTo) == typeof(long))
            return (TTo)(object)(long)val;
        if (typeof(TTo) == typeof(ulong))
            return (TTo)(object)(ulong)val;

        ThrowUnsupportedType();
        return default;
    }

    /// <summary>
    /// Converts a double into a sample of type TTo and then swaps in info.FallbackValue whenever
    /// IsEqual reports that the result equals info.NoDataValue. This way a computed value cannot be
    /// read back as no-data. Integer targets first pass through MiscHelpers.Clamp with
    /// info.PossibleMinValue and PossibleMaxValue. The float, double and Half branches skip Clamp
    /// and compare with NoDataValue even when HasNoDataValue is false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static TTo FromDoubleClamped<TTo>(this double val, NoDataInfo<TTo> info)
        where TTo : unmanaged, IBinaryNumber<TTo>
    {
        if (typeof(TTo) == typeof(byte))
        {
            // Unsigned targets add 0.5 before Clamp and truncate in the cast afterwards. With a
            // no-data value of 0, an input of 0.2 gives 0.7 and casts to 0, which then matches
            // no-data and is swapped for the fallback.
            TTo res = (TTo)(object)(byte)MiscHelpers.Clamp(val + 0.5, info.PossibleMinValue, info.PossibleMaxValue);
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(ushort))
        {
            TTo res = (TTo)(object)(ushort)MiscHelpers.Clamp(val + 0.5, info.PossibleMinValue, info.PossibleMaxValue);
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        // Floating targets keep fractions and are not clamped, so only an exact equality with
        // NoDataValue triggers the fallback.
        if (typeof(TTo) == typeof(float))
        {
            TTo res = (TTo)(object)(float)val;
            if (IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(short))
        {
            // Signed targets are clamped first and then rounded by the Round helper, without the
            // 0.5 shift used by the unsigned branches.
            TTo res = (TTo)(object)Round.Short(MiscHelpers.Clamp(val, info.PossibleMinValue, info.PossibleMaxValue));
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(int))
        {
            TTo res = (TTo)(object)Round.Int(MiscHelpers.Clamp(val, info.PossibleMinValue, info.PossibleMaxValue));
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(uint))
        {
            TTo res = (TTo)(object)(uint)MiscHelpers.Clamp(val + 0.5, info.PossibleMinValue, info.PossibleMaxValue);
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(double))
        {
            TTo res = (TTo)(object)val;
            if (IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(Half))
        {
            TTo res = (TTo)(object)(Half)val;
            if (IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(sbyte))
        {
            TTo res = (TTo)(object)Round.SByte(MiscHelpers.Clamp(val, info.PossibleMinValue, info.PossibleMaxValue));
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(long))
        {
            TTo res = (TTo)(object)Round.Long(MiscHelpers.Clamp(val, info.PossibleMinValue, info.PossibleMaxValue));
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }
        if (typeof(TTo) == typeof(ulong))
        {
            TTo res = (TTo)(object)(ulong)MiscHelpers.Clamp(val + 0.5, info.PossibleMinValue, info.PossibleMaxValue);
            if (info.HasNoDataValue && IsEqual(res, info.NoDataValue)) res = info.FallbackValue;
            return res;
        }

        ThrowUnsupportedType();
        return default;
    }

    /// <summary>
    /// Because Generic derives from object, a call written Generic.Equals(a, b) would otherwise
    /// bind to the inherited static object.Equals(object, object) and box both values. This
    /// overload catches such calls, forwards them to IsEqual and raises an obsolete warning at the
    /// call site.
    /// </summary>
    [Obsolete("Use IsEqual(). This is just to keep you from calling object.Equals().")]
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool Equals<T>(T left, T right) where T : unmanaged, IBinaryNumber<T>
        => IsEqual(left, right);

    /// <summary>
    /// Unpacks the two no-data fields of info and forwards them, so behaviour matches the
    /// flag-and-value overload exactly.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsNoData<T>(T value, NoDataInfo<T> info) where T : unmanaged, IBinaryNumber<T>
        => IsNoData(value, info.HasNoDataValue, info.NoDataValue);

    /// <summary>
    /// When no marker is set, only NaN counts as no-data, so integer samples are never no-data.
    /// When a marker is set, the decision passes to the two-value overload.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsNoData<T>(T value, bool hasNoDataValue, T noDataValue) where T : unmanaged, IBinaryNumber<T>
    {
        if (!hasNoDataValue)
            return IsNaN(value);

        return IsNoData(value, noDataValue);
    }
    /// <summary>
    /// Integer types use exact equality with the marker. float, double and Half also count NaN as
    /// no-data, because NaN never compares equal; with a NaN marker this still matches NaN samples.
    /// With a marker of -9999f, -9999f and NaN both return true and 0f returns false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsNoData<T>(T value, T noDataValue) where T : unmanaged, IBinaryNumber<T>
    {
        if (typeof(T) == typeof(byte))
            return (byte)(object)value == (byte)(object)noDataValue;

        if (typeof(T) == typeof(ushort))
            return (ushort)(object)value == (ushort)(object)noDataValue;

        if (typeof(T) == typeof(float))
        {
            float val = (float)(object)value;
            return val == (float)(object)noDataValue || float.IsNaN(val);
        }

        if (typeof(T) == typeof(short))
            return (short)(object)value == (short)(object)noDataValue;

        if (typeof(T) == typeof(int))
            return (int)(object)value == (int)(object)noDataValue;

        if (typeof(T) == typeof(uint))
            return (uint)(object)value == (uint)(object)noDataValue;

        if (typeof(T) == typeof(double))
        {
            double val = (double)(object)value;
            return val == (double)(object)noDataValue || double.IsNaN(val);
        }

        if (typeof(T) == typeof(Half))
        {
            Half val = (Half)(object)value;
            return val == (Half)(object)noDataValue || Half.IsNaN(val);
        }

        if (typeof(T) == typeof(sbyte))
            return (sbyte)(object)value == (sbyte)(object)noDataValue;

        if (typeof(T) == typeof(long))
            return (long)(object)value == (long)(object)noDataValue;

        if (typeof(T) == typeof(ulong))
            return (ulong)(object)value == (ulong)(object)noDataValue;

        ThrowUnsupportedType();
        return false;
    }

    /// <summary>
    /// IsValid is the exact negation of IsNoData for every supported type and both marker forms, by
    /// De Morgan on each branch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsValid<T>(T value, NoDataInfo<T> info) where T : unmanaged, IBinaryNumber<T>
        => IsValid(value, info.HasNoDataValue, info.NoDataValue);

    /// <summary>
    /// Without a marker only NaN is invalid. For an unsupported type this path returns true instead
    /// of throwing, since IsNaN falls through to false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsValid<T>(T value, bool hasNoDataValue, T noDataValue) where T : unmanaged, IBinaryNumber<T>
    {
        if (!hasNoDataValue)
            return !IsNaN(value);

        return IsValid(value, noDataValue);
    }

    /// <summary>
    /// The &amp;&amp; with !IsNaN mirrors the || IsNaN in IsNoData, so a NaN sample is invalid even
    /// when the marker is some other number.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsValid<T>(T value, T noDataValue) where T : unmanaged, IBinaryNumber<T>
    {
        if (typeof(T) == typeof(byte))
            return (byte)(object)value != (byte)(object)noDataValue;

        if (typeof(T) == typeof(ushort))
            return (ushort)(object)value != (ushort)(object)noDataValue;

        if (typeof(T) == typeof(float))
        {
            float val = (float)(object)value;
            return val != (float)(object)noDataValue && !float.IsNaN(val);
        }

        if (typeof(T) == typeof(short))
            return (short)(object)value != (short)(object)noDataValue;

        if (typeof(T) == typeof(int))
            return (int)(object)value != (int)(object)noDataValue;

        if (typeof(T) == typeof(uint))
            return (uint)(object)value != (uint)(object)noDataValue;

        if (typeof(T) == typeof(double))
        {
            double val = (double)(object)value;
            return val != (double)(object)noDataValue && !double.IsNaN(val);
        }

        if (typeof(T) == typeof(Half))
        {
            Half val = (Half)(object)value;
            return val != (Half)(object)noDataValue && !Half.IsNaN(val);
        }

        if (typeof(T) == typeof(sbyte))
            return (sbyte)(object)value != (sbyte)(object)noDataValue;

        if (typeof(T) == typeof(long))
            return (long)(object)value != (long)(object)noDataValue;

        if (typeof(T) == typeof(ulong))
            return (ulong)(object)value != (ulong)(object)noDataValue;

        ThrowUnsupportedType();
        return false;
    }

    /// <summary>
    /// Only float, double and Half can hold NaN, so the integer types simply fall through to false.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
    public static bool IsNaN<T>(T value) where T : unmanaged, IBinaryNumber<T>
    {
        if (typeof(T) == typeof(float))
            return float.IsNaN((float)(object)value);

        if (typeof(T) == typeof(double))
            return double.IsNaN((double)(object)value);

        if (typeof(T) == typeof(Half))
            return Half.IsNaN((Half)(object)value);

        // Unlike the other helpers, this fallback returns false rather than calling
        // ThrowUnsupportedType, so every type meeting the constraint is accepted here.
        return false;
    }
}
