using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct LongToSByteConverter : IPixelConverter<long, sbyte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// This is a plain explicit cast with no range check, so in an unchecked context only the low 8
    /// bits remain: 200 becomes -56 and 256 becomes 0.
    /// </summary>
    public sbyte ToPixelType(long a)
    {
        return (sbyte)a;
    }

    /// <summary>
    /// The implicit long-to-double conversion is exact only up to 2^53, so 9007199254740993 comes
    /// back as 9007199254740992.
    /// </summary>
    public double ToDouble(long a)
    {
        return a;
    }

    public sbyte FromDouble(double a)
    {
        return Round.SByte(a);
    }
}

public readonly struct LongToByteConverter : IPixelConverter<long, byte>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The cast keeps the low byte, so 300 (0x12C) becomes 44.
    /// </summary>
    public byte ToPixelType(long a)
    {
        return (byte)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public byte FromDouble(double a)
    {
        return Round.Byte(a);
    }
}

public readonly struct LongToShortConverter : IPixelConverter<long, short>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public short ToPixelType(long a)
    {
        return (short)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public short FromDouble(double a)
    {
        return Round.Short(a);
    }
}

public readonly struct LongToUShortConverter : IPixelConverter<long, ushort>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public ushort ToPixelType(long a)
    {
        return (ushort)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public ushort FromDouble(double a)
    {
        return Round.UShort(a);
    }
}

public readonly struct LongToIntConverter : IPixelConverter<long, int>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public int ToPixelType(long a)
    {
        return (int)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public int FromDouble(double a)
    {
        return Round.Int(a);
    }
}

public readonly struct LongToUIntConverter : IPixelConverter<long, uint>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    public uint ToPixelType(long a)
    {
        return (uint)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public uint FromDouble(double a)
    {
        return Round.UInt(a);
    }
}

public readonly struct LongToLongConverter : IPixelConverter<long, long>
{
    public bool ValuesWillBeAdjusted => false;

    /// <summary>
    /// This is true because source and target are both long, which makes ToPixelType the identity.
    /// </summary>
    public bool IsSamePixelTypeWithoutAdjustment => true;

    public long ToPixelType(long a)
    {
        return a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public long FromDouble(double a)
    {
        return Round.Long(a);
    }
}

public readonly struct LongToULongConverter : IPixelConverter<long, ulong>
{
    public bool ValuesWillBeAdjusted => false;

    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <summary>
    /// The cast reinterprets the two's-complement bits, so -1 becomes 18446744073709551615, not 0.
    /// </summary>
    public ulong ToPixelType(long a)
    {
        return (ulong)a;
    }

    public double ToDouble(long a)
    {
        return a;
    }

    public ulong FromDouble(double a)
    {
        return Round.ULong(a);
    }
}
