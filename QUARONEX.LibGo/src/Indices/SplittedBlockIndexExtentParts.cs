/*
 * Tags every part of an inner IndexExtentParts with one fixed block index, so a single block can
 * be processed in pieces; both the count and the parts come from the inner object.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// One block whose extent is handed out in several parts.
	/// </summary>
	public sealed class SplittedBlockIndexExtentParts : BlockIndexExtentParts
	{
		readonly Index2 blockIndex;
		readonly IndexExtentParts parts;

		public SplittedBlockIndexExtentParts(Index2 blockIndex, IndexExtentParts parts)
		{
			this.blockIndex = blockIndex;
			this.parts = parts;
		}

		public override long GetPartCount() => parts.GetPartCount();

		public override IndexExtent Extent => new IndexExtent(blockIndex, blockIndex);

		public override IEnumerable<(Index2 Index, IndexExtent IndexExtent)> EnumerateParts()
		{
			// Enumerated lazily, each time the caller walks the sequence.
			foreach (var part in parts.EnumerateParts())
				yield return (blockIndex, part);
		}
	}
}
