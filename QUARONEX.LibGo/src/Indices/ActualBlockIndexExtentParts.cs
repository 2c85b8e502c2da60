/*
 * Maps a cell extent onto a grid of equal blocks: dividing the extent's corners by the block size
 * gives the block range, and enumeration walks that range row by row, clipping each block's cells
 * to the extent.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// Every block of a grid of blockSize-sized blocks that the extent touches, one part per block,
	/// each clipped to the extent.
	/// </summary>
	public sealed class ActualBlockIndexExtentParts : BlockIndexExtentParts
	{
		readonly Index2 blockSize;
		readonly IndexExtent indexExtent;

		public ActualBlockIndexExtentParts(Index2 blockSize, IndexExtent indexExtent)
		{
			this.blockSize = blockSize;
			this.indexExtent = indexExtent;
		}

		IndexExtent getBlockRange() => new IndexExtent(indexExtent.Start.X / blockSize.X, indexExtent.Start.Y / blockSize.Y,
			indexExtent.End.X / blockSize.X, indexExtent.End.Y / blockSize.Y);

		public override long GetPartCount() => getBlockRange().TotalNumber;

		public override IndexExtent Extent => getBlockRange();

		public override IEnumerable<(Index2 Index, IndexExtent IndexExtent)> EnumerateParts()
		{
			var range = getBlockRange();
			for (int by = range.Start.Y; by <= range.End.Y; by++)
				for (int bx = range.Start.X; bx <= range.End.X; bx++)
				{
					// With 256 by 256 blocks and X from 300 to 700, blocks 1 and 2 are touched;
					// block 1 covers 256 to 511 and clips to 300 to 511, and block 2 clips to 512
					// to 700.
					var block = new IndexExtent(bx * blockSize.X, by * blockSize.Y, (bx + 1) * blockSize.X - 1, (by + 1) * blockSize.Y - 1);
					yield return (new Index2(bx, by), IndexExtent.Intersect(in block, in indexExtent));
				}
		}
	}
}
