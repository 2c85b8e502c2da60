using QUARONEX.LibGo.Indices;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class RasterBlockPixels<TPixelType>
	where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	/// <summary>
	/// Value of band bandIndex at pixel (x, y) of the raster as a byte, without range check.
	/// </summary>
	public byte GetByteUnsafe(int bandIndex, int x, int y) => pixels[bandIndex].GetByteUnsafe(x, y);

	/// <summary>
	/// True when pixel (x, y) of the raster lies in this block; blockPos is then its position
	/// relative to the block's first pixel.
	/// </summary>
	public bool ContainsPixel(int x, int y, out BlockRelPosInfo blockPos) {
		var block = pixels[0];
		blockPos = new BlockRelPosInfo(x - block.Start.X, y - block.Start.Y);
		return block.IsValidIndex(x, y);
	}
}

public static class RasterBlockPixelsExtensions {
	/// <summary>
	/// Reference to the byte of band bandIndex at pixel (x, y) of the raster, without range check
	/// (marks the block edited).
	/// </summary>
	public static ref byte GetByteRef(this RasterBlockPixels<byte> blockPixels, int bandIndex, int x, int y)
		=> ref blockPixels[bandIndex].GetRefValueUnsafe(x, y);
}
