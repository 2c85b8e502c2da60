/*
 * A plain ReaderWriterBlock that adds nothing to its base; SimpleBandDataClass uses it as its
 * single whole-band block.
 */
using System;
using QUARONEX.LibGo.Helpers;

#pragma warning disable 1591

namespace QUARONEX.LibGo.Data.Raster;

public sealed class SimpleDataBlock<TPixelType> : ReaderWriterBlock<TPixelType>
						where TPixelType : unmanaged, IConvertible, IComparable<TPixelType> {

	public SimpleDataBlock(int startX, int startY, int bW, int bH, bool hasData)
																			: base(startX, startY, bW, bH, hasData) {
	}
}
