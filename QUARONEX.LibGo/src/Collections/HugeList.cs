using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// A list with a 64-bit count, kept in blocks of 2^shift items so that no single array has to
/// hold all items.
/// </summary>
public sealed class HugeList<T> : IEnumerable<T>
{
	private const int defaultShift = 16;

	private readonly int shift;
	private readonly long blockMask;
	private T[][] blocks;
	private int blockCount;

	public HugeList() : this(0, -1)
	{
	}

	/// <summary>
	/// A list of count default items, with room for capacity items (capacity below count means just
	/// count).
	/// </summary>
	public HugeList(long count, long capacity)
	{
		shift = defaultShift;
		blockMask = (1L << shift) - 1;
		blocks = [];
		ensureCapacity(Math.Max(count, capacity));
		Count = count;
	}

	/// <summary>
	/// Adopts filled blocks of 2^shift items each (the last may be shorter); the first blockCount
	/// blocks hold the count items.
	/// </summary>
	public HugeList(T[][] blocks, int blockCount, long count, int shift)
	{
		this.shift = shift;
		blockMask = (1L << shift) - 1;
		this.blocks = blocks;
		this.blockCount = blockCount;
		Count = count;
	}

	public long Count { get; private set; }

	private long capacity => blockCount == 0 ? 0 : ((long)(blockCount - 1) << shift) + blocks[blockCount - 1].Length;

	private void ensureCapacity(long needed)
	{
		while (capacity < needed)
		{
			if (blockCount > 0 && blocks[blockCount - 1].Length < (1 << shift))
			{
				// A short last block (adopted) is widened to full size before a new block is added.
				var last = blocks[blockCount - 1];
				Array.Resize(ref last, 1 << shift);
				blocks[blockCount - 1] = last;
				continue;
			}

			if (blockCount == blocks.Length)
				Array.Resize(ref blocks, Math.Max(4, 2 * blocks.Length));
			blocks[blockCount++] = new T[1 << shift];
		}
	}

	public T this[long index]
	{
		get
		{
			if ((ulong)index >= (ulong)Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			return blocks[index >> shift][index & blockMask];
		}
		set
		{
			if ((ulong)index >= (ulong)Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			blocks[index >> shift][index & blockMask] = value;
		}
	}

	public void Add(T item) => Add(ref item);

	public void Add(ref T item)
	{
		ensureCapacity(Count + 1);
		blocks[Count >> shift][Count & blockMask] = item;
		Count++;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (long i = 0; i < Count; i++)
			yield return blocks[i >> shift][i & blockMask];
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
