using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert an UShort to a Float with no adjustment.
/// </summary>
public readonly struct UShortToFloatConverter : IPixelConverter<ushort, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert an UShort to a Double with no adjustment.
/// </summary>
public readonly struct UShortToDoubleConverter : IPixelConverter<ushort, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert an UShort to a Half with no adjustment.
/// </summary>
public readonly struct UShortToHalfConverter : IPixelConverter<ushort, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(ushort a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}

/// <summary>
/// This structure will directly convert an UShort to an SByte with no adjustment.
/// </summary>
public readonly struct UShortToSByteConverter : IPixelConverter<ushort, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public sbyte ToPixelType(ushort a) => (sbyte)a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert an UShort to a Byte with no adjustment.
/// </summary>
public readonly struct UShortToByteConverter : IPixelConverter<ushort, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public byte ToPixelType(ushort a) => (byte)a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert an UShort to a Short with no adjustment.
/// </summary>
public readonly struct UShortToShortConverter : IPixelConverter<ushort, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public short ToPixelType(ushort a) => (short)a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert an UShort to an UShort with no adjustment.
/// </summary>
public readonly struct UShortToUShortConverter : IPixelConverter<ushort, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public ushort ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public ushort FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert an UShort to an Int with no adjustment.
/// </summary>
public readonly struct UShortToIntConverter : IPixelConverter<ushort, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public int ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public int FromDouble(double a) => Round.Int(a);
}

/// <summary>
/// This structure will directly convert an UShort to an UInt with no adjustment.
/// </summary>
public readonly struct UShortToUIntConverter : IPixelConverter<ushort, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public uint ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert an UShort to a Long with no adjustment.
/// </summary>
public readonly struct UShortToLongConverter : IPixelConverter<ushort, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public long FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert an UShort to a ULong with no adjustment.
/// </summary>
public readonly struct UShortToULongConverter : IPixelConverter<ushort, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(ushort a) => a;

    /// <inheritdoc />
    public double ToDouble(ushort a) => a;

    /// <inheritdoc />
    public ulong FromDouble(double a) => Round.ULong(a);
}
