using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public static class PixelConverter
{
    /// <summary>
    /// Generic entry point: the unmanaged constraints keep reference types out at compile time, but
    /// they do not limit the choice to the eleven types handled below. Other unmanaged types such
    /// as char, bool or enums still compile and then fail at run time with NotSupportedException.
    /// </summary>
    public static object CreatePixelConverter<TFrom, TTo>()
        where TFrom : unmanaged
        where TTo : unmanaged
    {
        // Inside a closed generic method, typeof on the type parameters gives the exact runtime
        // types. For example, CreatePixelConverter<byte, float>() passes typeof(byte) and
        // typeof(float) on, which selects ByteToFloatConverter.
        Type fromType = typeof(TFrom);
        Type toType = typeof(TTo);

        // Everything is delegated to the Type-based overload, so both entry points map each pair
        // to the same converter and throw the same exceptions.
        return CreatePixelConverter(fromType, toType);
    }

    /// <summary>
    /// Runtime-typed factory for callers that only know the pixel types as Type values. The return
    /// value is a boxed struct, and its runtime type implements IPixelConverter for exactly the
    /// (fromType, toType) pair that selected it. A caller that casts it to a different interface
    /// pair gets an InvalidCastException.
    /// </summary>
    public static object CreatePixelConverter(Type fromType, Type toType)
    {
        // Matching uses exact Type equality, so subclasses, enums whose underlying type is float,
        // and nullable wrappers do not match any branch. The source type is examined before the
        // destination type. An unsupported source therefore reports the FromType message even when
        // the destination type would also be rejected.
        if (fromType == typeof(float))
        {
            // Each match builds a fresh default instance of a converter struct. The converters
            // shown declare no fields, so every instance of a given converter behaves the same and
            // the allocation comes only from boxing.
            if (toType == typeof(float)) return new FloatToFloatConverter();
            if (toType == typeof(double)) return new FloatToDoubleConverter();
            if (toType == typeof(Half)) return new FloatToHalfConverter();
            if (toType == typeof(sbyte)) return new FloatToSByteConverter();
            if (toType == typeof(byte)) return new FloatToByteConverter();
            if (toType == typeof(short)) return new FloatToShortConverter();
            if (toType == typeof(ushort)) return new FloatToUShortConverter();
            if (toType == typeof(int)) return new FloatToIntConverter();
            if (toType == typeof(uint)) return new FloatToUIntConverter();
            if (toType == typeof(long)) return new FloatToLongConverter();
            if (toType == typeof(ulong)) return new FloatToULongConverter();

            // Reached when the source is float but the destination is none of the eleven listed
            // types. The same fallthrough closes every source branch below.
            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(double))
        {
            if (toType == typeof(float)) return new DoubleToFloatConverter();
            if (toType == typeof(double)) return new DoubleToDoubleConverter();
            if (toType == typeof(Half)) return new DoubleToHalfConverter();
            if (toType == typeof(sbyte)) return new DoubleToSByteConverter();
            if (toType == typeof(byte)) return new DoubleToByteConverter();
            if (toType == typeof(short)) return new DoubleToShortConverter();
            if (toType == typeof(ushort)) return new DoubleToUShortConverter();
            if (toType == typeof(int)) return new DoubleToIntConverter();
            if (toType == typeof(uint)) return new DoubleToUIntConverter();
            if (toType == typeof(long)) return new DoubleToLongConverter();
            if (toType == typeof(ulong)) return new DoubleToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(Half))
        {
            if (toType == typeof(float)) return new HalfToFloatConverter();
            if (toType == typeof(double)) return new HalfToDoubleConverter();
            if (toType == typeof(Half)) return new HalfToHalfConverter();
            if (toType == typeof(sbyte)) return new HalfToSByteConverter();
            if (toType == typeof(byte)) return new HalfToByteConverter();
            if (toType == typeof(short)) return new HalfToShortConverter();
            if (toType == typeof(ushort)) return new HalfToUShortConverter();
            if (toType == typeof(int)) return new HalfToIntConverter();
            if (toType == typeof(uint)) return new HalfToUIntConverter();
            if (toType == typeof(long)) return new HalfToLongConverter();
            if (toType == typeof(ulong)) return new HalfToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(sbyte))
        {
            if (toType == typeof(float)) return new SByteToFloatConverter();
            if (toType == typeof(double)) return new SByteToDoubleConverter();
            if (toType == typeof(Half)) return new SByteToHalfConverter();
            if (toType == typeof(sbyte)) return new SByteToSByteConverter();
            if (toType == typeof(byte)) return new SByteToByteConverter();
            if (toType == typeof(short)) return new SByteToShortConverter();
            if (toType == typeof(ushort)) return new SByteToUShortConverter();
            if (toType == typeof(int)) return new SByteToIntConverter();
            if (toType == typeof(uint)) return new SByteToUIntConverter();
            if (toType == typeof(long)) return new SByteToLongConverter();
            if (toType == typeof(ulong)) return new SByteToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(byte))
        {
            if (toType == typeof(float)) return new ByteToFloatConverter();
            if (toType == typeof(double)) return new ByteToDoubleConverter();
            if (toType == typeof(Half)) return new ByteToHalfConverter();
            if (toType == typeof(sbyte)) return new ByteToSByteConverter();
            if (toType == typeof(byte)) return new ByteToByteConverter();
            if (toType == typeof(short)) return new ByteToShortConverter();
            if (toType == typeof(ushort)) return new ByteToUShortConverter();
            if (toType == typeof(int)) return new ByteToIntConverter();
            if (toType == typeof(uint)) return new ByteToUIntConverter();
            if (toType == typeof(long)) return new ByteToLongConverter();
            if (toType == typeof(ulong)) return new ByteToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(short))
        {
            if (toType == typeof(float)) return new ShortToFloatConverter();
            if (toType == typeof(double)) return new ShortToDoubleConverter();
            if (toType == typeof(Half)) return new ShortToHalfConverter();
            if (toType == typeof(sbyte)) return new ShortToSByteConverter();
            if (toType == typeof(byte)) return new ShortToByteConverter();
            if (toType == typeof(short)) return new ShortToShortConverter();
            if (toType == typeof(ushort)) return new ShortToUShortConverter();
            if (toType == typeof(int)) return new ShortToIntConverter();
            if (toType == typeof(uint)) return new ShortToUIntConverter();
            if (toType == typeof(long)) return new ShortToLongConverter();
            if (toType == typeof(ulong)) return new ShortToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(ushort))
        {
            if (toType == typeof(float)) return new UShortToFloatConverter();
            if (toType == typeof(double)) return new UShortToDoubleConverter();
            if (toType == typeof(Half)) return new UShortToHalfConverter();
            if (toType == typeof(sbyte)) return new UShortToSByteConverter();
            if (toType == typeof(byte)) return new UShortToByteConverter();
            if (toType == typeof(short)) return new UShortToShortConverter();
            if (toType == typeof(ushort)) return new UShortToUShortConverter();
            if (toType == typeof(int)) return new UShortToIntConverter();
            if (toType == typeof(uint)) return new UShortToUIntConverter();
            if (toType == typeof(long)) return new UShortToLongConverter();
            if (toType == typeof(ulong)) return new UShortToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(int))
        {
            if (toType == typeof(float)) return new IntToFloatConverter();
            if (toType == typeof(double)) return new IntToDoubleConverter();
            if (toType == typeof(Half)) return new IntToHalfConverter();
            if (toType == typeof(sbyte)) return new IntToSByteConverter();
            if (toType == typeof(byte)) return new IntToByteConverter();
            if (toType == typeof(short)) return new IntToShortConverter();
            if (toType == typeof(ushort)) return new IntToUShortConverter();
            if (toType == typeof(int)) return new IntToIntConverter();
            if (toType == typeof(uint)) return new IntToUIntConverter();
            if (toType == typeof(long)) return new IntToLongConverter();
            if (toType == typeof(ulong)) return new IntToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(uint))
        {
            if (toType == typeof(float)) return new UIntToFloatConverter();
            if (toType == typeof(double)) return new UIntToDoubleConverter();
            if (toType == typeof(Half)) return new UIntToHalfConverter();
            if (toType == typeof(sbyte)) return new UIntToSByteConverter();
            if (toType == typeof(byte)) return new UIntToByteConverter();
            if (toType == typeof(short)) return new UIntToShortConverter();
            if (toType == typeof(ushort)) return new UIntToUShortConverter();
            if (toType == typeof(int)) return new UIntToIntConverter();
            if (toType == typeof(uint)) return new UIntToUIntConverter();
            if (toType == typeof(long)) return new UIntToLongConverter();
            if (toType == typeof(ulong)) return new UIntToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(long))
        {
            if (toType == typeof(float)) return new LongToFloatConverter();
            if (toType == typeof(double)) return new LongToDoubleConverter();
            if (toType == typeof(Half)) return new LongToHalfConverter();
            if (toType == typeof(sbyte)) return new LongToSByteConverter();
            if (toType == typeof(byte)) return new LongToByteConverter();
            if (toType == typeof(short)) return new LongToShortConverter();
            if (toType == typeof(ushort)) return new LongToUShortConverter();
            if (toType == typeof(int)) return new LongToIntConverter();
            if (toType == typeof(uint)) return new LongToUIntConverter();
            if (toType == typeof(long)) return new LongToLongConverter();
            if (toType == typeof(ulong)) return new LongToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }
        else if (fromType == typeof(ulong))
        {
            if (toType == typeof(float)) return new ULongToFloatConverter();
            if (toType == typeof(double)) return new ULongToDoubleConverter();
            if (toType == typeof(Half)) return new ULongToHalfConverter();
            if (toType == typeof(sbyte)) return new ULongToSByteConverter();
            if (toType == typeof(byte)) return new ULongToByteConverter();
            if (toType == typeof(short)) return new ULongToShortConverter();
            if (toType == typeof(ushort)) return new ULongToUShortConverter();
            if (toType == typeof(int)) return new ULongToIntConverter();
            if (toType == typeof(uint)) return new ULongToUIntConverter();
            if (toType == typeof(long)) return new ULongToLongConverter();
            if (toType == typeof(ulong)) return new ULongToULongConverter();

            throw new NotSupportedException($"ToType {toType} is not supported");
        }

        // Reached when the source matches none of the eleven supported types. A null fromType also
        // ends here, because every equality test against a concrete Type is false for null.
        throw new NotSupportedException($"FromType {fromType} is not supported");
    }
}

/// <summary>
/// Identity converter for float data. It is one of the three shown converters that report
/// IsSamePixelTypeWithoutAdjustment as true, and the others are DoubleToDoubleConverter and
/// HalfToHalfConverter. A caller can use that flag to skip converting values one by one.
/// </summary>
public readonly struct FloatToFloatConverter : IPixelConverter<float, float>
{
    /// <summary>
    /// Every converter shown returns false here, so none of them reports that values will be
    /// adjusted. Any difference between input and output comes only from casts and from the Round
    /// helpers.
    /// </summary>
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <summary>
    /// The cast is a no-op, because source and destination are both float.
    /// </summary>
    public float ToPixelType(float a) => (float)a;

    public double ToDouble(float a) => a;

    /// <summary>
    /// Narrowing rounds to the nearest float, and magnitudes beyond float range become infinity.
    /// For example, 1e40 comes back as +∞, and 0.1 becomes 0.100000001490116.
    /// </summary>
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// The destination is wider than the source, so ToPixelType never loses information, yet the flag
/// stays false because the two types differ.
/// </summary>
public readonly struct FloatToDoubleConverter : IPixelConverter<float, double>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Implicit widening conversion: every float value, including NaN and infinities, is
    /// represented exactly as a double.
    /// </summary>
    public double ToPixelType(float a) => a;

    public double ToDouble(float a) => a;

    /// <summary>
    /// For a double destination, FromDouble is the identity, because the intermediate value is
    /// already the destination type.
    /// </summary>
    public double FromDouble(double a) => (double)a;
}

/// <summary>
/// Float to Half loses both range and precision. Half has a largest finite value of 65504 and only
/// 11 significant bits.
/// </summary>
public readonly struct FloatToHalfConverter : IPixelConverter<float, Half>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The explicit cast rounds to the nearest Half. For example, 0.1f becomes 0.0999755859375, and
    /// 70000f overflows to +∞.
    /// </summary>
    public Half ToPixelType(float a) => (Half)a;

    public double ToDouble(float a) => a;

    /// <summary>
    /// Converting the double straight to Half takes one rounding step, which keeps float in the
    /// middle from rounding the value twice.
    /// </summary>
    public Half FromDouble(double a) => (Half)a;
}

public readonly struct FloatToSByteConverter : IPixelConverter<float, sbyte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Integer destinations hand the float to Round.SByte, so rounding and out-of-range behaviour
    /// are set entirely by that helper rather than by this struct.
    /// </summary>
    public sbyte ToPixelType(float a) => Round.SByte(a);

    public double ToDouble(float a) => a;

    /// <summary>
    /// FromDouble calls the same Round.SByte name with a double. Keeping both methods on one helper
    /// family keeps direct conversion and conversion through double in agreement.
    /// </summary>
    public sbyte FromDouble(double a) => Round.SByte(a);
}

public readonly struct FloatToByteConverter : IPixelConverter<float, byte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Float to byte depends on Round.Byte for rounding and for any limits at 0 and 255. A C# cast
    /// would drop the fractional part instead, so changing this to (byte)a would change results.
    /// </summary>
    public byte ToPixelType(float a) => Round.Byte(a);

    public double ToDouble(float a) => a;

    public byte FromDouble(double a) => Round.Byte(a);
}

public readonly struct FloatToShortConverter : IPixelConverter<float, short>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public short ToPixelType(float a) => Round.Short(a);

    public double ToDouble(float a) => a;

    public short FromDouble(double a) => Round.Short(a);
}

public readonly struct FloatToUShortConverter : IPixelConverter<float, ushort>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Unsigned 16-bit destinations go through Round.UShort. Negative float inputs get whatever
    /// treatment that helper gives them.
    /// </summary>
    public ushort ToPixelType(float a) => Round.UShort(a);

    public double ToDouble(float a) => a;

    public ushort FromDouble(double a) => Round.UShort(a);
}

public readonly struct FloatToIntConverter : IPixelConverter<float, int>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public int ToPixelType(float a) => Round.Int(a);

    public double ToDouble(float a) => a;

    public int FromDouble(double a) => Round.Int(a);
}

public readonly struct FloatToUIntConverter : IPixelConverter<float, uint>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Round.UInt decides how values outside the uint range map, which matters because float can
    /// hold magnitudes far larger than 2^32.
    /// </summary>
    public uint ToPixelType(float a) => Round.UInt(a);

    public double ToDouble(float a) => a;

    public uint FromDouble(double a) => Round.UInt(a);
}

public readonly struct FloatToLongConverter : IPixelConverter<float, long>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public long ToPixelType(float a) => Round.Long(a);

    public double ToDouble(float a) => a;

    public long FromDouble(double a) => Round.Long(a);
}

public readonly struct FloatToULongConverter : IPixelConverter<float, ulong>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Float can hold magnitudes above ulong.MaxValue, so the outcome for huge inputs rests on
    /// Round.ULong.
    /// </summary>
    public ulong ToPixelType(float a) => Round.ULong(a);

    public double ToDouble(float a) => a;

    public ulong FromDouble(double a) => Round.ULong(a);
}


/// <summary>
/// This converter is the only shown path that narrows double to float. ToPixelType and FromDouble
/// perform the same cast.
/// </summary>
public readonly struct DoubleToFloatConverter : IPixelConverter<double, float>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The narrowing cast rounds to the nearest float. For example, 0.1 becomes 0.100000001490116,
    /// and 1e300 becomes +∞ with no exception.
    /// </summary>
    public float ToPixelType(double a) => (float)a;

    public double ToDouble(double a) => a;

    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// Identity converter for double data. With IsSamePixelTypeWithoutAdjustment true, every method
/// here returns its input unchanged.
/// </summary>
public readonly struct DoubleToDoubleConverter : IPixelConverter<double, double>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => true;

    public double ToPixelType(double a) => (double)a;

    public double ToDouble(double a) => a;

    public double FromDouble(double a) => (double)a;
}

public readonly struct DoubleToHalfConverter : IPixelConverter<double, Half>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The direct cast from double to Half rounds once. For example, 100000.0 becomes +∞, because
    /// it exceeds Half's largest finite value of 65504.
    /// </summary>
    public Half ToPixelType(double a) => (Half)a;

    public double ToDouble(double a) => a;

    public Half FromDouble(double a) => (Half)a;
}

public readonly struct DoubleToSByteConverter : IPixelConverter<double, sbyte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The double goes to Round.SByte with no prior narrowing, so the helper sees the full double
    /// precision.
    /// </summary>
    public sbyte ToPixelType(double a) => Round.SByte(a);

    public double ToDouble(double a) => a;

    public sbyte FromDouble(double a) => Round.SByte(a);
}


public readonly struct DoubleToByteConverter : IPixelConverter<double, byte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public byte ToPixelType(double a) => Round.Byte(a);

    public double ToDouble(double a) => a;

    public byte FromDouble(double a) => Round.Byte(a);
}

public readonly struct DoubleToShortConverter : IPixelConverter<double, short>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public short ToPixelType(double a) => Round.Short(a);

    public double ToDouble(double a) => a;

    public short FromDouble(double a) => Round.Short(a);
}
public readonly struct DoubleToUShortConverter : IPixelConverter<double, ushort>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public ushort ToPixelType(double a) => Round.UShort(a);

    public double ToDouble(double a) => a;

    public ushort FromDouble(double a) => Round.UShort(a);
}

public readonly struct DoubleToIntConverter : IPixelConverter<double, int>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Round.Int receives the double unchanged. Values beyond int range therefore depend only on
    /// that helper's handling.
    /// </summary>
    public int ToPixelType(double a) => Round.Int(a);

    public double ToDouble(double a) => a;

    public int FromDouble(double a) => Round.Int(a);
}

public readonly struct DoubleToUIntConverter : IPixelConverter<double, uint>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public uint ToPixelType(double a) => Round.UInt(a);

    public double ToDouble(double a) => a;

    public uint FromDouble(double a) => Round.UInt(a);
}

public readonly struct DoubleToLongConverter : IPixelConverter<double, long>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public long ToPixelType(double a) => Round.Long(a);

    public double ToDouble(double a) => a;

    public long FromDouble(double a) => Round.Long(a);
}

public readonly struct DoubleToULongConverter : IPixelConverter<double, ulong>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Double can hold magnitudes well above ulong.MaxValue, which is about 1.8e19, so large inputs
    /// rely on Round.ULong.
    /// </summary>
    public ulong ToPixelType(double a) => Round.ULong(a);

    public double ToDouble(double a) => a;

    public ulong FromDouble(double a) => Round.ULong(a);
}

/// <summary>
/// Half sources widen without loss to both float and double, but Half has no implicit conversions.
/// Every use of the source value below therefore needs an explicit cast.
/// </summary>
public readonly struct HalfToFloatConverter : IPixelConverter<Half, float>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Every Half value, including NaN and infinities, has an exact float representation, so this
    /// cast never rounds.
    /// </summary>
    public float ToPixelType(Half a) => (float)a;

    /// <summary>
    /// The explicit cast is required because Half has no implicit conversion to double. The
    /// conversion is still exact.
    /// </summary>
    public double ToDouble(Half a) => (double)a;

    public float FromDouble(double a) => (float)a;
}

public readonly struct HalfToDoubleConverter : IPixelConverter<Half, double>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public double ToPixelType(Half a) => (double)a;

    public double ToDouble(Half a) => (double)a;

    public double FromDouble(double a) => (double)a;
}

public readonly struct HalfToHalfConverter : IPixelConverter<Half, Half>
{
    public bool ValuesWillBeAdjusted => false;

    /// <summary>
    /// This flag is true even though FromDouble below still rounds. The flag refers to the direct
    /// source-to-destination path only.
    /// </summary>
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <summary>
    /// Returning the argument itself is exact for every Half bit pattern, including NaN payloads.
    /// </summary>
    public Half ToPixelType(Half a) => a;

    public double ToDouble(Half a) => (double)a;

    /// <summary>
    /// Values outside Half range become infinity here. For example, 100000.0 becomes +∞, and 1.0001
    /// rounds to 1.
    /// </summary>
    public Half FromDouble(double a) => (Half)a;
}

public readonly struct HalfToSByteConverter : IPixelConverter<Half, sbyte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Half has no implicit conversion to float or double, so this call relies on Round.SByte
    /// accepting the Half argument as given.
    /// </summary>
    public sbyte ToPixelType(Half a) => Round.SByte(a);

    public double ToDouble(Half a) => (double)a;

    public sbyte FromDouble(double a) => Round.SByte(a);
}

public readonly struct HalfToByteConverter : IPixelConverter<Half, byte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Half holds up to 65504 in magnitude, well beyond byte's 0 to 255. Whatever happens to
    /// out-of-range inputs is decided by Round.Byte.
    /// </summary>
    public byte ToPixelType(Half a) => Round.Byte(a);

    public double ToDouble(Half a) => (double)a;

    public byte FromDouble(double a) => Round.Byte(a);
}

public readonly struct HalfToShortConverter : IPixelConverter<Half, short>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public short ToPixelType(Half a) => Round.Short(a);

    public double ToDouble(Half a) => (double)a;

    public short FromDouble(double a) => Round.Short(a);
}

public readonly struct HalfToUShortConverter : IPixelConverter<Half, ushort>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Round.UShort receives Half values in roughly −65504 to 65504, so negative inputs are the
    /// main out-of-range case for this destination.
    /// </summary>
    public ushort ToPixelType(Half a) => Round.UShort(a);

    public double ToDouble(Half a) => (double)a;

    public ushort FromDouble(double a) => Round.UShort(a);
}

public readonly struct HalfToIntConverter : IPixelConverter<Half, int>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public int ToPixelType(Half a) => Round.Int(a);

    public double ToDouble(Half a) => (double)a;

    public int FromDouble(double a) => Round.Int(a);
}

public readonly struct HalfToUIntConverter : IPixelConverter<Half, uint>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// All finite Half values lie within long range but not within uint range when negative, so
    /// Round.UInt decides the outcome for negative inputs.
    /// </summary>
    public uint ToPixelType(Half a) => Round.UInt(a);

    public double ToDouble(Half a) => (double)a;

    public uint FromDouble(double a) => Round.UInt(a);
}
public readonly struct HalfToLongConverter : IPixelConverter<Half, long>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Every finite Half magnitude fits in long, so only rounding, NaN and infinities depend on
    /// Round.Long's behaviour.
    /// </summary>
    public long ToPixelType(Half a) => Round.Long(a);

    public double ToDouble(Half a) => (double)a;

    public long FromDouble(double a) => Round.Long(a);
}

public readonly struct HalfToULongConverter : IPixelConverter<Half, ulong>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Half is passed to Round.ULong as given. Negative values, NaN and infinities are handled
    /// however that helper defines.
    /// </summary>
    public ulong ToPixelType(Half a) => Round.ULong(a);

    public double ToDouble(Half a) => (double)a;

    public ulong FromDouble(double a) => Round.ULong(a);
}

/// <summary>
/// Integer sources convert to float by implicit widening. For sbyte, each of the 256 values from
/// −128 to 127 is represented exactly.
/// </summary>
public readonly struct SByteToFloatConverter : IPixelConverter<sbyte, float>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Implicit conversion, and exact because every sbyte value fits in float's 24-bit significand.
    /// </summary>
    public float ToPixelType(sbyte a) => a;

    public double ToDouble(sbyte a) => a;

    /// <summary>
    /// FromDouble ignores the source type and simply narrows the double to float, rounding as in
    /// the float-only converters.
    /// </summary>
    public float FromDouble(double a) => (float)a;
}

public readonly struct SByteToDoubleConverter : IPixelConverter<sbyte, double>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public double ToPixelType(sbyte a) => a;

    public double ToDouble(sbyte a) => a;

    public double FromDouble(double a) => (double)a;
}

public readonly struct SByteToHalfConverter : IPixelConverter<sbyte, Half>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The explicit cast is needed because sbyte has no implicit conversion to Half. It is exact
    /// because Half represents every integer from −2048 to 2048.
    /// </summary>
    public Half ToPixelType(sbyte a) => (Half)a;

    public double ToDouble(sbyte a) => a;

    /// <summary>
    /// Doubles beyond Half range overflow to infinity, and non-integers round to the nearest Half.
    /// For example, 1000.3 becomes 1000.
    /// </summary>
    public Half FromDouble(double a) => (Half)a;
}
