using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert an Int to a Float with no adjustment.
/// </summary>
public readonly struct IntToFloatConverter : IPixelConverter<int, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(int a) => a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert an Int to a Double with no adjustment.
/// </summary>
public readonly struct IntToDoubleConverter : IPixelConverter<int, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(int a) => a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert an Int to a Half with no adjustment.
/// </summary>
public readonly struct IntToHalfConverter : IPixelConverter<int, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(int a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}

/// <summary>
/// This structure will directly convert an Int to an SByte with no adjustment.
/// </summary>
public readonly struct IntToSByteConverter : IPixelConverter<int, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public sbyte ToPixelType(int a) => (sbyte)a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert an Int to a Byte with no adjustment.
/// </summary>
public readonly struct IntToByteConverter : IPixelConverter<int, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public byte ToPixelType(int a) => (byte)a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert an Int to a Short with no adjustment.
/// </summary>
public readonly struct IntToShortConverter : IPixelConverter<int, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public short ToPixelType(int a) => (short)a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert an Int to a UShort with no adjustment.
/// </summary>
public readonly struct IntToUShortConverter : IPixelConverter<int, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ushort ToPixelType(int a) => (ushort)a;

    /// <inheritdoc />
    public double  ToDouble(int a) => a;

    /// <inheritdoc />
    public ushort  FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert an Int to a Int with no adjustment.
/// </summary>
public readonly struct IntToIntConverter : IPixelConverter<int, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public int ToPixelType(int a) => a;

    /// <inheritdoc />
    public double  ToDouble(int a) => a;

    /// <inheritdoc />
    public int  FromDouble(double a) => Round.Int(a);
}
    
/// <summary>
/// This structure will directly convert an Int to an UInt with no adjustment.
/// </summary>
public readonly struct IntToUIntConverter : IPixelConverter<int, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public uint ToPixelType(int a) => (uint)a;

    /// <inheritdoc />
    public double ToDouble(int a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert an Int to a Long with no adjustment.
/// </summary>
public readonly struct IntToLongConverter : IPixelConverter<int, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(int a) => a;

    /// <inheritdoc />
    public double  ToDouble(int a) => a;

    /// <inheritdoc />
    public long  FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert an Int to a ULong with no adjustment.
/// </summary>
public readonly struct IntToULongConverter : IPixelConverter<int, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(int a) => (ulong)a;

    /// <inheritdoc />
    public double  ToDouble(int a) => a;

    /// <inheritdoc />
    public ulong  FromDouble(double a) => Round.ULong(a);
}
