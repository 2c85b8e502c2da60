using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert a Short to a Float with no adjustment.
/// </summary>
public readonly struct ShortToFloatConverter : IPixelConverter<short, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(short a) => a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert a Short to a Double with no adjustment.
/// </summary>
public readonly struct ShortToDoubleConverter : IPixelConverter<short, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(short a) => a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert a Short to a Half with no adjustment.
/// </summary>
public readonly struct ShortToHalfConverter : IPixelConverter<short, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(short a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}

/// <summary>
/// This structure will directly convert a Short to an SByte with no adjustment.
/// </summary>
public readonly struct ShortToSByteConverter : IPixelConverter<short, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public sbyte ToPixelType(short a) => (sbyte)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert a Short to a Byte with no adjustment.
/// </summary>
public readonly struct ShortToByteConverter : IPixelConverter<short, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public byte ToPixelType(short a) => (byte)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert a Short to a Short with no adjustment.
/// </summary>
public readonly struct ShortToShortConverter : IPixelConverter<short, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public short ToPixelType(short a) => a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert a Short to a UShort with no adjustment.
/// </summary>
public readonly struct ShortToUShortConverter : IPixelConverter<short, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;
    /// <inheritdoc />
    public ushort ToPixelType(short a) => (ushort)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public ushort FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert a Short to an Int with no adjustment.
/// </summary>
public readonly struct ShortToIntConverter : IPixelConverter<short, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public int ToPixelType(short a) => a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public int FromDouble(double a) => Round.Int(a);
}

/// <summary>
/// This structure will directly convert a Short to a UInt with no adjustment.
/// </summary>
public readonly struct ShortToUIntConverter : IPixelConverter<short, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public uint ToPixelType(short a) => (uint)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert a Short to a Long with no adjustment.
/// </summary>
public readonly struct ShortToLongConverter : IPixelConverter<short, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(short a) => a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public long FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert a Short to a ULong with no adjustment.
/// </summary>
public readonly struct ShortToULongConverter : IPixelConverter<short, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(short a) => (ulong)a;

    /// <inheritdoc />
    public double ToDouble(short a) => a;

    /// <inheritdoc />
    public ulong FromDouble(double a) => Round.ULong(a);
}
