using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// This structure will directly convert a Long to a Float with no adjustment.
/// </summary>
public readonly struct LongToFloatConverter : IPixelConverter<long, float>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public float ToPixelType(long a) => a;

    /// <inheritdoc />
    public double ToDouble(long a) => a;

    /// <inheritdoc />
    public float FromDouble(double a) => (float)a;
}

/// <summary>
/// This structure will directly convert a Long to a Double with no adjustment.
/// </summary>
public readonly struct LongToDoubleConverter : IPixelConverter<long, double>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public double ToPixelType(long a) => a;

    /// <inheritdoc />
    public double ToDouble(long a) => a;

    /// <inheritdoc />
    public double FromDouble(double a) => a;
}

/// <summary>
/// This structure will directly convert a Long to a Half with no adjustment.
/// </summary>
public readonly struct LongToHalfConverter : IPixelConverter<long, Half>
{
    /// <inheritdoc />
    public bool ValuesWillBeAdjusted => false;

    /// <inheritdoc />
    public bool IsSamePixelTypeWithoutAdjustment => false;

    /// <inheritdoc />
    public Half ToPixelType(long a) => (Half)a;

    /// <inheritdoc />
    public double ToDouble(long a) => a;

    /// <inheritdoc />
    public Half FromDouble(double a) => (Half)a;
}
