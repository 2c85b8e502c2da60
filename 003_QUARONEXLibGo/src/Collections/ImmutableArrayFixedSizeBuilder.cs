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
	/// Hands the filled array over; the builder is empty afterwards.
	/// </summary>
	public ImmutableArray<T> MoveToImmutable()
	{
		var result = ImmutableCollectionsMarshal.AsImmutableArray(items);
		items = Array.Empty<T>();
		return result;
	}
}
