using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert an SByte to an SByte with no adjustment.
/// </summary>
public readonly struct SByteToSByteConverter : IPixelConverter<sbyte, sbyte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => true;

    /// <inheritdoc />
    public sbyte ToPixelType(sbyte a) => a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public sbyte FromDouble(double a) => Round.SByte(a);
}

/// <summary>
/// This structure will directly convert an SByte to an Byte with no adjustment.
/// </summary>
public readonly struct SByteToByteConverter : IPixelConverter<sbyte, byte>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public byte ToPixelType(sbyte a) => (byte)a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public byte FromDouble(double a) => Round.Byte(a);
}

/// <summary>
/// This structure will directly convert an SByte to an Short with no adjustment.
/// </summary>
public readonly struct SByteToShortConverter : IPixelConverter<sbyte, short>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public short ToPixelType(sbyte a) => a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public short FromDouble(double a) => Round.Short(a);
}

/// <summary>
/// This structure will directly convert an SByte to an UShort with no adjustment.
/// </summary>
public readonly struct SByteToUShortConverter : IPixelConverter<sbyte, ushort>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ushort ToPixelType(sbyte a) => (ushort)a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public ushort FromDouble(double a) => Round.UShort(a);
}

/// <summary>
/// This structure will directly convert an SByte to an Int with no adjustment.
/// </summary>
public readonly struct SByteToIntConverter : IPixelConverter<sbyte, int>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;
    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public int ToPixelType(sbyte a) => a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public int FromDouble(double a) => Round.Int(a);
}

/// <summary>
/// This structure will directly convert an SByte to an UInt with no adjustment.
/// </summary>
public readonly struct SByteToUIntConverter : IPixelConverter<sbyte, uint>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public uint ToPixelType(sbyte a) => (uint)a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public uint FromDouble(double a) => Round.UInt(a);
}

/// <summary>
/// This structure will directly convert an SByte to an Long with no adjustment.
/// </summary>
public readonly struct SByteToLongConverter : IPixelConverter<sbyte, long>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public long ToPixelType(sbyte a) => a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public long FromDouble(double a) => Round.Long(a);
}

/// <summary>
/// This structure will directly convert an SByte to an ULong with no adjustment.
/// </summary>
public readonly struct SByteToULongConverter : IPixelConverter<sbyte, ulong>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public ulong ToPixelType(sbyte a) => (ulong)a;

    /// <inheritdoc />
    public double ToDouble(sbyte a) => a;

    /// <inheritdoc />
    public ulong FromDouble(double a) => Round.ULong(a);
}
