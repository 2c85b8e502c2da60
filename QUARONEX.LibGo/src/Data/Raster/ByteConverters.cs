using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert a Byte to a Float with no adjustment.
/// </summary>
public readonly struct ByteToFloatConverter : IPixelConverter<byte, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert a Byte to a Double with no adjustment.
/// </summary>
public readonly struct ByteToDoubleConverter : IPixelConverter<byte, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert a Byte to a Half with no adjustment.
/// </summary>
public readonly struct ByteToHalfConverter : IPixelConverter<byte, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(byte a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}

/// <summary>
/// This structure will directly convert a Byte to an SByte with no adjustment.
/// </summary>
public readonly struct ByteToSByteConverter : IPixelConverter<byte, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public sbyte ToPixelType(byte a) => (sbyte)a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert a Byte to a Byte with no adjustment.
/// </summary>
public readonly struct ByteToByteConverter : IPixelConverter<byte, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public byte ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert a Byte to a Short with no adjustment.
/// </summary>
public readonly struct ByteToShortConverter : IPixelConverter<byte, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public short ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert a Byte to a UShort with no adjustment.
/// </summary>
public readonly struct ByteToUShortConverter : IPixelConverter<byte, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ushort ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public ushort FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert a Byte to an Int with no adjustment.
/// </summary>
public readonly struct ByteToIntConverter : IPixelConverter<byte, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public int ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public int FromDouble(double a) => Round.Int(a);
}

/// <summary>
/// This structure will directly convert a Byte to a UInt with no adjustment.
/// </summary>
public readonly struct ByteToUIntConverter : IPixelConverter<byte, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public uint ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert a Byte to a Long with no adjustment.
/// </summary>
public readonly struct ByteToLongConverter : IPixelConverter<byte, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public long FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert a Byte to a ULong with no adjustment.
/// </summary>
public readonly struct ByteToULongConverter : IPixelConverter<byte, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(byte a) => a;

    /// <inheritdoc />
    public double ToDouble(byte a) => a;

    /// <inheritdoc />
    public ulong FromDouble(double a) => Round.ULong(a);
}
