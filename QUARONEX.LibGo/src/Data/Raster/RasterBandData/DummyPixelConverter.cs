/*
 * Implements the pixel converter interface with members that all throw NotSupportedException, so
 * no conversion can run through it.
 */
namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

public readonly struct DummyPixelConverter<TFrom, TTo> : IPixelConverter<TFrom, TTo>
	where TFrom : unmanaged, IConvertible, IComparable<TFrom>
	where TTo : unmanaged, IConvertible, IComparable<TTo>
{
	public bool ValuesWillBeAdjusted => throw new NotSupportedException();

	public TTo ToPixelType(TFrom from)
	{
		throw new NotSupportedException();
	}
}
