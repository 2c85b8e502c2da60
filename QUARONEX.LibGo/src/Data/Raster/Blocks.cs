/*
 * Picks a default block size per pixel type and builds a suggested block setup from it, keeping a
 * native setup's channel grouping when one is given.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public static class Blocks
{
	/// <summary>
	/// Width by height, shrinking as the grouped types widen so a block keeps about the same byte
	/// size: PT_DOUBLE 128*64*8 and PT_FLOAT 128*128*4 are both 65536 bytes.
	/// </summary>
	public static Indices.Index2 GetSize(RasterPixelType pixelType)
	{
		switch (pixelType)
		{
		case RasterPixelType.PT_DOUBLE: 	case RasterPixelType.PT_Int64: 	case RasterPixelType.PT_UInt64:
			return new Indices.Index2(128, 64);
		case RasterPixelType.PT_ULONG: 	case RasterPixelType.PT_LONG: 	case RasterPixelType.PT_FLOAT:
			return new Indices.Index2(128, 128);
		case RasterPixelType.PT_USHORT: 	case RasterPixelType.PT_SHORT: 	case RasterPixelType.PT_HALF:
			return new Indices.Index2(256, 128);
		default:
			return new Indices.Index2(256, 256);
		}
	}

	public static RasterBlockSetup GetSuggestedBlockSetup(RasterBlockSetup? nativeBlockSetup, RasterPixelType pixelType)
	{
		if (nativeBlockSetup != null)
		{
			return new RasterBlockSetup(
				GetSize(pixelType),
				false, false,
				nativeBlockSetup.DataChannelsPerBlock,
				nativeBlockSetup.CombinedChannelIndices);
		}
		// Without a native setup, each block carries one data channel and the combined-channel
		// array is left default rather than empty.
		return new RasterBlockSetup(
			GetSize(pixelType),
			false, false,
			1, default(ImmutableArray<BandIndexPair>));
	}
}
