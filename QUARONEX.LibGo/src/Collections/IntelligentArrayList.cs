using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// A growable array list that hands its array over to an ImmutableArray without copying when it
/// is exactly full (MoveOrCopyToImmutable), so a list created with the final capacity builds an
/// immutable array with a single allocation.
/// </summary>
public sealed class IntelligentArrayList<T> : IEnumerable<T>
{
	private T[] items;

	/// <summary>The array is also an ImmutableArray's (MoveOrCopyToImmutable): it is copied before the next change.</summary>
	private bool shared;

	private T[] writable()
	{
		if (shared)
		{
			items = (T[])items.Clone();
			shared = false;
		}
		return items;
	}

	public IntelligentArrayList() : this(4)
	{
	}

	public IntelligentArrayList(int capacity)
	{
		items = capacity > 0 ? new T[capacity] : [];
	}

	public IntelligentArrayList(ImmutableArray<T> items)
	{
		this.items = items.IsDefaultOrEmpty ? [] : items.ToArray();
		Count = this.items.Length;
	}

	public IntelligentArrayList(IntelligentArrayList<T> other)
	{
		items = new T[other.Count];
		Array.Copy(other.items, items, other.Count);
		Count = other.Count;
	}

	/// <summary>
	/// All elements of the array count as present; with copy false the array is adopted as it is,
	/// so the caller must not change it any more.
	/// </summary>
	public IntelligentArrayList(T[] items, bool copy)
	{
		this.items = copy ? (T[])items.Clone() : items;
		Count = items.Length;
	}

	public int Count { get; private set; }

	/// <summary>
	/// Setting a capacity below Count is ignored.
	/// </summary>
	public int Capacity
	{
		get => items.Length;
		set
		{
			if (value != items.Length && value >= Count)
				resize(value);
		}
	}

	public T this[int index]
	{
		get
		{
			if ((uint)index >= (uint)Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			return items[index];
		}
		set
		{
			if ((uint)index >= (uint)Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			writable()[index] = value;
		}
	}

	private void resize(int newSize)
	{
		var arr = new T[newSize];
		Array.Copy(items, arr, Count);
		items = arr;
		shared = false;
	}

	private void ensureSpace(int additional)
	{
		if (Count + additional > items.Length)
			resize(Math.Max(Count + additional, 2 * items.Length));
	}

	public void Add(T item)
	{
		ensureSpace(1);
		items[Count++] = item;
	}

	public void AddRange(ImmutableArray<T> range)
	{
		if (range.IsDefaultOrEmpty)
			return;
		ensureSpace(range.Length);
		range.CopyTo(items, Count);
		Count += range.Length;
	}

	public void AddRangeReversed(ImmutableArray<T> range)
	{
		if (range.IsDefaultOrEmpty)
			return;
		ensureSpace(range.Length);
		for (var i = range.Length - 1; i >= 0; i--)
			items[Count++] = range[i];
	}

	public void AddMultiple(T item, int count)
	{
		if (count <= 0)
			return;
		ensureSpace(count);
		for (var i = 0; i < count; i++)
			items[Count++] = item;
	}

	public void InsertAt(int index, T item)
	{
		if ((uint)index > (uint)Count)
			throw new ArgumentOutOfRangeException(nameof(index));
		ensureSpace(1);
		Array.Copy(items, index, items, index + 1, Count - index);
		items[index] = item;
		Count++;
	}

	public void RemoveAt(int index)
	{
		if ((uint)index >= (uint)Count)
			throw new ArgumentOutOfRangeException(nameof(index));
		writable();
		Count--;
		Array.Copy(items, index + 1, items, index, Count - index);
		items[Count] = default!;
	}

	public void Clear()
	{
		Array.Clear(writable(), 0, Count);
		Count = 0;
	}

	/// <summary>
	/// When the array is exactly full it becomes the immutable array without a copy (the list keeps its elements and
	/// copies the array before its next change); otherwise the elements are copied.
	/// </summary>
	public ImmutableArray<T> MoveOrCopyToImmutable()
	{
		if (Count == items.Length)
		{
			shared = true;
			return ImmutableCollectionsMarshal.AsImmutableArray(items);
		}

		return ImmutableArray.Create(items, 0, Count);
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (var i = 0; i < Count; i++)
			yield return items[i];
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
