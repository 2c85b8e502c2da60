/*
 * Holds one statistics entry per block of a single raster band in a flat row-major array, indexed
 * by block column and row. It reads and writes them as two Int32 block counts followed by each
 * block's entry in that order.
 */
using System.IO;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class BandBlockStats
{
	public readonly int BlockCntX;
	public readonly int BlockCntY;

	private readonly BandStats[] blocks;

	public BandStats this[int bX, int bY]
	{
		// Row-major: with BlockCntX 10, block (3,2) sits at 2*10+3 = 23; the long cast keeps the
		// product from overflowing int.
		get => blocks[bY * (long)BlockCntX + bX];
		set => blocks[bY * (long)BlockCntX + bX] = value;
	}
	
	public BandBlockStats(int blockCntX, int blockCntY)
	{
		this.BlockCntX = blockCntX;
		this.BlockCntY = blockCntY;
		blocks = new BandStats[BlockCntX * (long)BlockCntY];
	}

	public BandBlockStats(int blockCntX, int blockCntY, BandStats[] blocks)
	{
		this.BlockCntX = blockCntX;
		this.BlockCntY = blockCntY;
		
		// The array is stored as given with no length check, so it should hold BlockCntX*BlockCntY
		// entries in row-major order.
		this.blocks = blocks;
	}

	public BandBlockStats(BinaryReader br, bool isFloat)
	{
		this.BlockCntX = br.ReadInt32();
		this.BlockCntY = br.ReadInt32();
		var totalBlocks = BlockCntX * (long)BlockCntY;

		this.blocks = new BandStats[totalBlocks];
		for (long i = 0; i < totalBlocks; i++)
		{
			// isFloat is not in the stream, so the caller must pass the same pixel kind the stats
			// were written with.
			blocks[i] = BandStats.ImportFrom(br, true, isFloat);
		}
	}

	public void Write(BinaryWriter bw)
	{
		bw.Write(this.BlockCntX);
		bw.Write(this.BlockCntY);
		foreach (var stat in this.blocks)
		{
			BandStats.ExportTo(bw, stat, true);	
		}
	}
}
