using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// Builds an ImmutableArray of a size known in advance: the elements are set by index and the
/// filled array is handed over without a copy.
/// </summary>
public sealed class ImmutableArrayFixedSizeBuilder<T>
{
	private T[] items;

	public ImmutableArrayFixedSizeBuilder(int length)
	{
		items = new T[length];
	}

	public int Length => items.Length;

	public ref T this[int index] => ref items[index];

	/// <summary>
	/// Copies all of <paramref name="source"/> to this builder, starting at <paramref name="destinationIndex"/>.
	/// </summary>
	public void SetRange(ImmutableArray<T> source, int destinationIndex)
	{
		source.CopyTo(items, destinationIndex);
	}

	/// <summary>
	/// Copies <paramref name="length"/> elements of <paramref name="source"/> from <paramref name="sourceIndex"/>
	/// to this builder at <paramref name="destinationIndex"/>.
	/// </summary>
	public void SetRange(ImmutableArray<T> source, int sourceIndex, int destinationIndex, int length)
	{
		source.CopyTo(sourceIndex, items, destinationIndex, length);
	}

	/// <summary>
	/// Hands the filled array over; the builder is empty afterwards.
	/// </summary>
	public ImmutableArray<T> MoveToImmutable()
	{
		var result = ImmutableCollectionsMarshal.AsImmutableArray(items);
		items = Array.Empty<T>();
		return result;
	}
}
