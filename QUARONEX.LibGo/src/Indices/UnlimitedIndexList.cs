using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A list of Index2 that may grow beyond int.MaxValue entries; it is stored in chunks, so growing never copies
	/// </summary>
	public sealed class UnlimitedIndexList : IDisposable
	{
		private const int ChunkShift = 16;
		private const int ChunkSize = 1 << ChunkShift;
		private const int ChunkMask = ChunkSize - 1;

		private List<Index2[]> chunks = new List<Index2[]>();

		public long Count { get; private set; }

		public Index2 this[long index]
		{
			get
			{
				if ((ulong)index >= (ulong)Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				return chunks[(int)(index >> ChunkShift)][index & ChunkMask];
			}
		}

		public void Add(Index2 index)
		{
			int inChunk = (int)(Count & ChunkMask);
			if (inChunk == 0)
				chunks.Add(new Index2[ChunkSize]);
			chunks[chunks.Count - 1][inChunk] = index;
			Count++;
		}

		/// <summary>
		/// Releases the chunks; the list is empty afterwards
		/// </summary>
		public void Dispose()
		{
			chunks.Clear();
			Count = 0;
		}
	}
}
