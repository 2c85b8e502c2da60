using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Collections;

public static class ImmutableArrayEx
{
	public static bool IsNotDefault<T>(this ImmutableArray<T> array) => !array.IsDefault;

	/// <summary>
	/// The builder's items without a copy when it is exactly full (the builder is then empty),
	/// otherwise a copy.
	/// </summary>
	public static ImmutableArray<T> MoveOrCopyToImmutable<T>(this ImmutableArray<T>.Builder builder)
		=> builder.Count == builder.Capacity ? builder.MoveToImmutable() : builder.ToImmutable();

	public static ImmutableArray<T> CreateRepeated<T>(int count, T value)
	{
		var items = new T[count];
		Array.Fill(items, value);
		return ImmutableCollectionsMarshal.AsImmutableArray(items);
	}

	/// <summary>
	/// The elements in reverse order; a default array stays default.
	/// </summary>
	public static ImmutableArray<T> CreateReversed<T>(this ImmutableArray<T> array)
	{
		if (array.IsDefault)
			return array;
		var items = array.ToArray();
		Array.Reverse(items);
		return ImmutableCollectionsMarshal.AsImmutableArray(items);
	}
}
