using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert an UInt to a Float with no adjustment.
/// </summary>
public readonly struct UIntToFloatConverter : IPixelConverter<uint, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(uint a) => a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert an UInt to a Double with no adjustment.
/// </summary>
public readonly struct UIntToDoubleConverter : IPixelConverter<uint, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(uint a) => a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert an UInt to a Half with no adjustment.
/// </summary>
public readonly struct UIntToHalfConverter : IPixelConverter<uint, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(uint a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}

/// <summary>
/// This structure will directly convert an UInt to an SByte with no adjustment.
/// </summary>
public readonly struct UIntToSByteConverter : IPixelConverter<uint, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public sbyte ToPixelType(uint a) => (sbyte)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert an UInt to an Byte with no adjustment.
/// </summary>
public readonly struct UIntToByteConverter : IPixelConverter<uint, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public byte ToPixelType(uint a) => (byte)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert an UInt to a Short with no adjustment.
/// </summary>
public readonly struct UIntToShortConverter : IPixelConverter<uint, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public short ToPixelType(uint a) => (short)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert an UInt to an UShort with no adjustment.
/// </summary>
public readonly struct UIntToUShortConverter : IPixelConverter<uint, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ushort ToPixelType(uint a) => (ushort)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public ushort FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert an UInt to an Int with no adjustment.
/// </summary>
public readonly struct UIntToIntConverter : IPixelConverter<uint, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public int ToPixelType(uint a) => (int)a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public int FromDouble(double a) => Round.Int(a);
}

/// <summary>
/// This structure will directly convert an UInt to an UInt with no adjustment.
/// </summary>
public readonly struct UIntToUIntConverter : IPixelConverter<uint, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public uint ToPixelType(uint a) => a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert an UInt to a Long with no adjustment.
/// </summary>
public readonly struct UIntToLongConverter : IPixelConverter<uint, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(uint a) => a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public long FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert an UInt to a ULong with no adjustment.
/// </summary>
public readonly struct UIntToULongConverter : IPixelConverter<uint, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(uint a) => a;

    /// <inheritdoc />
    public double ToDouble(uint a) => a;

    /// <inheritdoc />
    public ulong FromDouble(double a) => Round.ULong(a);
}
