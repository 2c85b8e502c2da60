using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// Items in the order they were added, each at most once. Unlike <see cref="UniqueList{T}"/>,
/// the order stays the adding order after removals, and adding, removing and looking up an item
/// take constant time.
/// </summary>
public class OrderedUniqueLinkedList<T> : IEnumerable<T>
{
	private readonly LinkedList<T> list = new();
	private readonly Dictionary<T, LinkedListNode<T>> nodes = new();

	public int Count => list.Count;

	/// <summary>
	/// Appends the item unless it is already contained, where it keeps its position.
	/// </summary>
	/// <returns>True if the item was added.</returns>
	public bool Add(T item)
	{
		if (nodes.ContainsKey(item))
			return false;
		nodes.Add(item, list.AddLast(item));
		return true;
	}

	public void AddRange(IEnumerable<T> items)
	{
		foreach (var item in items)
			Add(item);
	}

	public bool Remove(T item)
	{
		if (!nodes.Remove(item, out var node))
			return false;
		list.Remove(node);
		return true;
	}

	public bool Contains(T item) => nodes.ContainsKey(item);

	public void Clear()
	{
		nodes.Clear();
		list.Clear();
	}

	/// <summary>
	/// The earliest added item still contained, or default when empty.
	/// </summary>
	public T GetFirst() => list.First != null ? list.First.Value : default!;

	public IEnumerator<T> GetEnumerator() => list.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
