/*
 * Groups per-band block statistics for a whole raster and serializes them as a header of width,
 * height, band count and block size, followed by each band's BandBlockStats. Reading checks that
 * header against the caller's raster info and block size first, so stats that no longer match are
 * rejected with an exception instead of being read.
 */
using System.IO;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class RasterBlockStats
{
	public readonly int Width;
	public readonly int Height;
	public readonly int BandCount;
	public readonly int BlockSizeX;
	public readonly int BlockSizeY;

	private readonly BandBlockStats[] bands;

	public BandBlockStats this[int band] => bands[band];

	public RasterBlockStats(RasterInformation info, int blockSizeX, int blockSizeY, BandBlockStats[] bandStats)
	{
		Width = info.Width;
		Height = info.Height;
		// Band count comes from the array, not from info, yet the reader compares it with
		// info.BandCount, so both must agree for a written file to read back.
		BandCount = bandStats.Length;
		BlockSizeX = blockSizeX;
		BlockSizeY = blockSizeY;
		this.bands = bandStats;
	}
	
	public RasterBlockStats(BinaryReader br, RasterInformation info, int blockSizeX, int blockSizeY)
	{
		Width = br.ReadInt32();
		Height = br.ReadInt32();
		BandCount = br.ReadInt32();
		BlockSizeX = br.ReadInt32();
		BlockSizeY = br.ReadInt32();
		if (Width != info.Width || Height != info.Height || BandCount != info.BandCount ||
			BlockSizeX != blockSizeX || BlockSizeY != blockSizeY)
		{
			throw new System.Exception("The raster info/blockSize stored in RasterBlockStats does not match requested info.");
		}
		this.bands = new BandBlockStats[this.BandCount];
		// Only PT_DOUBLE and PT_FLOAT pass isFloat true; every other type, PT_HALF included,
		// passes false.
		bool isFloat = info.PixelType == RasterPixelType.PT_DOUBLE || info.PixelType == RasterPixelType.PT_FLOAT;
		for (int band = 0; band < this.BandCount; band++)
		{
			this.bands[band] = new BandBlockStats(br, isFloat);
		}
	}

	public void Write(BinaryWriter bw)
	{
		bw.Write(this.Width);
		bw.Write(this.Height);
		bw.Write(this.BandCount);
		bw.Write(this.BlockSizeX);
		bw.Write(this.BlockSizeY);
		foreach (var band in bands)
		{
			band.Write(bw);
		}
	}
}
