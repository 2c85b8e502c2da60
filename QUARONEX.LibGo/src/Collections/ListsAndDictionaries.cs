using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections;

#region SortedBlockedList
/// <summary>
/// A list of T items that is sorted using the provided IComparer.
/// It is periodically sorted using the insertion sort algorithm, using the ideas introduced in BlockedList.
/// For our purposes, unlike BlockedList, this sort of list always also internally tracks a capacity value separate
/// from the item count, automatically growing as needed. Block capacity is capped to maxBlockCapacity (4096 by default).
/// </summary>
public sealed class SortedBlockedList<T> : IEnumerable<T>
{
	readonly IComparer<T> comparer;
	readonly List<ListBlock> blocks = [];
	readonly int maxBlockCapacity;
	private class ListBlock
	{
		internal int count;
		internal T[] array;
		internal T last;

		internal ListBlock(int capacity)
		{
			array = new T[capacity];
		}

		internal int BinarySearch(T item, IComparer<T> comparer)
		{
			var first = 0;
			var last = count - 1;
			// Lower-bound search: ends at the first slot whose item is not less than the new one,
			// or at count when every item is smaller, so equal items are found before any existing
			// matches.
			var mid = ((first + last) / 2);

			while (first < last)
			{
				if (comparer.Compare(item, array[mid]) > 0) first = mid + 1;
				else last = mid;
				mid = (first + last) / 2;
			}
			// The loop stops one short when the item is greater than the last stored element; this
			// bumps the result to count, meaning "append at end". On an empty block count is 0 and
			// mid is 0, so no compare is made.
			if (mid < count && comparer.Compare(item, array[mid]) > 0) mid++;
			return mid;
		}
	}

	int blockCapacity;
	public SortedBlockedList(IComparer<T> comparer, int maxBlockCapacity = 4096)
	{
		this.comparer = comparer;
		blockCapacity = 32; // new blocks should start small and grow slowly to avoid large allocations
		this.maxBlockCapacity = Math.Max(blockCapacity, maxBlockCapacity); // maxBlockCapacity must be at least blockCapacity

		var block = new ListBlock(blockCapacity) { count = 0 };
		blocks.Add(block);
	}

	/// <summary>
	/// Perform a binary search for an item's index into the list of blocks.
	/// Any matches will insert the new item before or after previously inserted match,
	/// so it is also possible to insert an item into a specific index and then call EnumerateDownFrom to visit subsequent items backwards.
	/// Returned index is always valid, except if Count==0.
	/// You can use the Block and Element properties of the index to splice or sort.
	/// </summary>
	public BlockedListIndex BinarySearch(T item)
	{
		var first = 0;
		var last = blocks.Count - 1;
		// Picks the first block whose last item is not less than the new item; if none qualifies
		// the search settles on the final block, whose element search then returns its count.
		var mid = ((first + last) / 2);

		while (first < last)
		{
			if (comparer.Compare(item, blocks[mid].last) > 0) first = mid + 1;
			else last = mid;
			mid = (first + last) / 2;
		}
		return new BlockedListIndex(mid, blocks[mid].BinarySearch(item, comparer));
	}

	/// <summary>
	/// Insert an item in the correct place based on the IComparer passed when constructing this class.
	/// </summary>
	public void InsertItem(T item) => InsertItem(item, BinarySearch(item));

	/// <summary>
	/// Insert an item in the provided index based on the index object returned by BinarySearch.
	/// </summary>
	public void InsertItem(T item, BlockedListIndex index)
	{
		var block = blocks[index.Block];
		var idx = index.Element;
		var count = block.count;
		var array = block.array;
		// Shift right by one; the array always has a spare slot because a block is grown or split
		// as soon as it becomes full.
		for (var i = count; i > idx; i--) array[i] = array[i - 1];

		array[idx] = item;
		// Only an append to the end of the block changes its last item, which the block-level
		// binary search relies on.
		if (idx == count) block.last = item;
		block.count++;
		if (block.count == block.array.Length)
		{
			// Block capacity doubles only once the number of blocks reaches it, e.g. 32 blocks of
			// 32 move new allocations to 64, so growth slows as the list gets larger.
			if (blocks.Count >= blockCapacity && blockCapacity < maxBlockCapacity) blockCapacity *= 2; // don't want to do this too often
																									   // no need to split until we are using the whole array
			if (block.array.Length < blockCapacity)
			{
				var newArray = new T[blockCapacity];
				array.CopyTo(newArray, 0);
				block.array = newArray;
			}
			else
			{
				// Split a full block: the upper half moves to a new block and the lower half
				// stays, e.g. a full block of 64 keeps 32 items and sends 32 to the new one.
				var lenSmall = block.array.Length / 2;
				var lenLarge = block.count - lenSmall;
				var block2 = new ListBlock(blockCapacity);
				var array2 = block2.array;

				for (var i = 0; i < lenSmall; i++) array2[i] = array[i + lenLarge];

				block2.count = lenSmall;
				block2.last = array2[block2.count - 1];
				block.count = lenLarge;
				block.last = array[lenLarge - 1];
				blocks.Insert(index.Block + 1, block2);
			}
		}
	}

	/// <summary>
	/// Visit items starting at index 'index'.
	/// If the index is from the binary search and any matches are present,
	/// you will walk through all the matching items and then continue going up the list by increasing comparisons.
	/// </summary>
	public IEnumerable<T> EnumerateUpFrom(BlockedListIndex index)
	{
		var i = index.Element;
		for (var j = index.Block; j < blocks.Count; j++)
		{
			var block = blocks[j];
			var count = block.count;
			var arr = block.array;
			for (var k = i; k < count; k++)
			{
				yield return arr[k];
			}
			i = 0;
		}
	}

	/// <summary>
	/// Visit items starting at index 'index'.
	/// If the index is from the binary search and any matches are present,
	/// you will walk through all the matching items and then continue going down the list by decreasing comparisons.
	/// </summary>
	public IEnumerable<T> EnumerateDownFrom(BlockedListIndex index)
	{
		var startIdx = index.Element;
		for (var j = index.Block; j >= 0; j--)
		{
			var block = blocks[j];
			var arr = block.array;

			// The first block visited starts at the given element, clamped to its last item; every
			// earlier block starts from its own last item.
			for (var i = Math.Min(block.count - 1, startIdx); i >= 0; i--)
			{
				yield return arr[i];
			}
			if (j > 0) startIdx = blocks[j - 1].count - 1;
		}
	}

	/// <summary>
	/// Visit all items in forwards order.
	/// </summary>
	public IEnumerator<T> GetEnumerator()
	{
		foreach(var block in blocks)
		{
			var count = block.count;
			var arr = block.array;
			for (var i = 0; i < count; i++)
			{
				yield return arr[i];
			}
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
#endregion

#region UniqueList
/// <summary>
/// A unique list that holds a collection of items. The items will be in the order in which they are added
/// and any duplicate items will be discarded.
/// </summary>
public class UniqueList<T> : ICollection<T>, System.Collections.ICollection
{
	/// <summary>
	/// Only the keys are used; the byte value is a placeholder. Enumeration order follows the
	/// Dictionary key order, which matches insertion order only while nothing has been removed.
	/// </summary>
	private readonly Dictionary<T, byte> dict;

	public UniqueList(int capacity)
	{
		dict = new Dictionary<T, byte>(capacity); 
	}

	public UniqueList()
	{
		dict = new Dictionary<T, byte>();
	}

	public UniqueList(IEqualityComparer<T> comparer)
	{
		dict = new Dictionary<T, byte>(comparer);
	}

	public UniqueList(IEnumerable<T> items)
	{
		dict = new Dictionary<T, byte>();
		AddRange(items);
	}

	public void Add(T item)
	{
		// A duplicate is silently ignored rather than throwing.
		if (!dict.ContainsKey(item)) dict.Add(item, 0);
	}

	public void AddUnsafe(T item)
	{
		// Skips the duplicate check, so a duplicate item throws from Dictionary.Add.
		dict.Add(item, 0);
	}

	public void AddUnsafe(IEnumerable<T> items)
	{
		foreach (var item in items)
			dict.Add(item, 0);
	}

	public bool Remove(T item) => dict.Remove(item);

	public bool Contains(T item) => dict.ContainsKey(item);

	public void Clear() => dict.Clear();

	public void CopyTo(T[] array, int arrayIndex) => dict.Keys.CopyTo(array, arrayIndex);

	public int Count => dict.Count;

	public bool IsReadOnly
	{
		get { return false; }
	}

	/// <summary>
	/// Returns default(T) when the list is empty, which cannot be told apart from a stored default
	/// value.
	/// </summary>
	public T GetFirst()
	{
		using var enumerator = GetEnumerator();
		while (enumerator.MoveNext())
		{
			return enumerator.Current;
		}
		return default(T);
	}

	public IEnumerator<T> GetEnumerator() => dict.Keys.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => dict.Keys.GetEnumerator();

	#region System.Collections.ICollection

	public virtual bool IsSynchronized => false;

	// not at all apropriate, but what can you do? old code...
	public virtual object SyncRoot => this;

	public void CopyTo(System.Array array, int index)
	{
		var i = index;
		foreach (var item in this)
			array.SetValue(item, i++);
	}
	#endregion

	public T[] ToArray()
	{
		var a = new T[Count];
		var i = 0;
		foreach (var item in this)
			a[i++] = item;
		return a;
	}

	public void AddRange(IEnumerable<T> items)
	{
		foreach (var item in items)
			Add(item);
	}
}

public static class UnqiueListExtensions
{
	public static UniqueList<T> ToUniqueList<T>(this IEnumerable<T> enumerable)
	{
		var ulist = new UniqueList<T>();
		foreach(var item in enumerable)
		{
			ulist.Add(item);
		}
		return ulist;
	}

	public static UniqueList<T> ToUniqueList<T>(this IEnumerable<T> enumerable, IEqualityComparer<T> equalityComparer)
	{
		var ulist = new UniqueList<T>(equalityComparer);
		foreach (var item in enumerable)
		{
			ulist.Add(item);
		}
		return ulist;
	}
}
#endregion
