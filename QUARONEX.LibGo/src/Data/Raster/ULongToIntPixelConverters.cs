using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct ULongToFloatConverter : IPixelConverter<ulong, float>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The implicit ulong-to-float conversion rounds to a 24-bit significand, so 16777217 becomes
    /// 16777216.
    /// </summary>
    public float ToPixelType(ulong a)
    {
        return a;
    }

    /// <summary>
    /// The result is exact only up to 2^53, so ulong.MaxValue becomes 18446744073709551616 as a
    /// double.
    /// </summary>
    public double ToDouble(ulong a)
    {
        return a;
    }

    public float FromDouble(double a)
    {
        return (float)a;
    }
}

public readonly struct ULongToDoubleConverter : IPixelConverter<ulong, double>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public double ToPixelType(ulong a)
    {
        return a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    /// <summary>
    /// This is the identity, since source and target are already double and the cast has no effect.
    /// </summary>
    public double FromDouble(double a)
    {
        return (double)a;
    }
}

public readonly struct ULongToHalfConverter : IPixelConverter<ulong, Half>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Half tops out at 65504, so larger inputs such as 70000 become positive infinity instead of
    /// wrapping.
    /// </summary>
    public Half ToPixelType(ulong a)
    {
        return (Half)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public Half FromDouble(double a)
    {
        return (Half)a;
    }
}

public readonly struct ULongToSByteConverter : IPixelConverter<ulong, sbyte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The unchecked cast keeps the low 8 bits, so 200 becomes -56.
    /// </summary>
    public sbyte ToPixelType(ulong a)
    {
        return (sbyte)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public sbyte FromDouble(double a)
    {
        return Round.SByte(a);
    }
}

public readonly struct ULongToByteConverter : IPixelConverter<ulong, byte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public byte ToPixelType(ulong a)
    {
        return (byte)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public byte FromDouble(double a)
    {
        return Round.Byte(a);
    }
}

public readonly struct ULongToShortConverter : IPixelConverter<ulong, short>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public short ToPixelType(ulong a)
    {
        return (short)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public short FromDouble(double a)
    {
        return Round.Short(a);
    }
}

public readonly struct ULongToUShortConverter : IPixelConverter<ulong, ushort>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public ushort ToPixelType(ulong a)
    {
        return (ushort)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public ushort FromDouble(double a)
    {
        return Round.UShort(a);
    }
}

public readonly struct ULongToIntConverter : IPixelConverter<ulong, int>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The cast keeps the low 32 bits as a signed int, so 4294967295 becomes -1.
    /// </summary>
    public int ToPixelType(ulong a)
    {
        return (int)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public int FromDouble(double a)
    {
        return Round.Int(a);
    }
}

public readonly struct ULongToUIntConverter : IPixelConverter<ulong, uint>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The cast keeps the low 32 bits, so 4294967296 becomes 0.
    /// </summary>
    public uint ToPixelType(ulong a)
    {
        return (uint)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public uint FromDouble(double a)
    {
        return Round.UInt(a);
    }
}

public readonly struct ULongToLongConverter : IPixelConverter<ulong, long>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// Values above long.MaxValue wrap to negative, so 9223372036854775808 becomes
    /// -9223372036854775808.
    /// </summary>
    public long ToPixelType(ulong a)
    {
        return (long)a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public long FromDouble(double a)
    {
        return Round.Long(a);
    }
}

public readonly struct ULongToULongConverter : IPixelConverter<ulong, ulong>
{
    public bool ValuesWillBeAdjusted => false;

    /// <summary>
    /// This is true only because source and target are both ulong, which makes ToPixelType the
    /// identity.
    /// </summary>
    public bool IsSamePixelTypeWithoutAdjustment => true;

    public ulong ToPixelType(ulong a)
    {
        return a;
    }

    public double ToDouble(ulong a)
    {
        return a;
    }

    public ulong FromDouble(double a)
    {
        return Round.ULong(a);
    }
}
