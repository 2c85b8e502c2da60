namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Position of a pixel relative to the first pixel of the block that holds it.
/// </summary>
public readonly struct BlockRelPosInfo(int x, int y) {
	public readonly int X = x;
	public readonly int Y = y;
}
