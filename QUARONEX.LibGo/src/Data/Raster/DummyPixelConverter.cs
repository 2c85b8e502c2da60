/*
 * Meets IPixelConverter's generic constraints with a struct whose every member throws
 * DummyGenericImplementationException, so it can serve as a type argument but not be called.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct DummyPixelConverter<TFrom,TTo> : IPixelConverter<TFrom, TTo> where TFrom : unmanaged, IBinaryNumber<TFrom> where TTo : unmanaged, IBinaryNumber<TTo>
{
    /// <summary>
    /// Even these property reads throw, so code must not ask this converter whether values will be
    /// adjusted.
    /// </summary>
    public bool ValuesWillBeAdjusted => throw new DummyGenericImplementationException();
    public bool IsSamePixelTypeWithoutAdjustment => throw new DummyGenericImplementationException();
    public TTo ToPixelType(TFrom a) => throw new DummyGenericImplementationException();
    public double ToDouble(TFrom a) => throw new DummyGenericImplementationException();
    public TTo FromDouble(double a) => throw new DummyGenericImplementationException();
}
