/*
 * Wraps one block index and its cell extent as a single part, handed out as given without
 * clipping; the block range is that one block.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// One part: one block and the extent inside it.
	/// </summary>
	public sealed class SingleBlockIndexExtentParts : BlockIndexExtentParts
	{
		readonly Index2 blockIndex;
		readonly IndexExtent indexExtent;

		public SingleBlockIndexExtentParts(Index2 blockIndex, IndexExtent indexExtent)
		{
			this.blockIndex = blockIndex;
			this.indexExtent = indexExtent;
		}

		public override long GetPartCount() => 1;

		/// <summary>
		/// Start and end are the same index, so the range holds exactly one block.
		/// </summary>
		public override IndexExtent Extent => new IndexExtent(blockIndex, blockIndex);

		public override IEnumerable<(Index2 Index, IndexExtent IndexExtent)> EnumerateParts()
		{
			yield return (blockIndex, indexExtent);
		}
	}
}
