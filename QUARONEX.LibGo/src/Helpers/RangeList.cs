/*
 * Represents a run of consecutive integers by its first value and its length, and computes
 * membership, copies and enumeration on demand; the mutating ICollection members throw
 * NotSupportedException.
 */
namespace QUARONEX.LibGo.Helpers;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The consecutive integers Start, Start + 1, ..., Start + Count - 1 as a read-only collection,
/// without storing them.
/// </summary>
public sealed class RangeList : ICollection<int>
{
	public RangeList(int start, int count)
	{
		if (count < 0)
			throw new ArgumentOutOfRangeException(nameof(count));
		Start = start;
		Count = count;
	}

	public int Start { get; }

	public int Count { get; }

	public bool IsReadOnly => true;

	/// <summary>
	/// For Start 5 and Count 3 the items are 5, 6 and 7; Contains(8) computes 8 - 5 = 3, which is
	/// not below 3, so it returns false.
	/// </summary>
	public bool Contains(int item) => item >= Start && item - Start < Count;

	public void CopyTo(int[] array, int arrayIndex)
	{
		for (var i = 0; i < Count; i++)
			array[arrayIndex + i] = Start + i;
	}

	public IEnumerator<int> GetEnumerator()
	{
		for (var i = 0; i < Count; i++)
			yield return Start + i;
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	void ICollection<int>.Add(int item) => throw new NotSupportedException();

	void ICollection<int>.Clear() => throw new NotSupportedException();

	bool ICollection<int>.Remove(int item) => throw new NotSupportedException();
}
