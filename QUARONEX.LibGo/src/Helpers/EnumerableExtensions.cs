namespace QUARONEX.LibGo.Helpers;

public static class EnumerableExtensions
{
	/// <summary>
	/// Runs the action for each item, in order.
	/// </summary>
	public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
	{
		foreach (T item in items)
			action(item);
	}

	/// <summary>
	/// The item as a sequence of one.
	/// </summary>
	public static IEnumerable<T> FromSingleItem<T>(this T item)
	{
		yield return item;
	}

	/// <summary>
	/// The only item, or default when there is none or more than one.
	/// </summary>
	public static T OnlyOneOrDefault<T>(this IEnumerable<T> items)
	{
		using IEnumerator<T> e = items.GetEnumerator();
		if (!e.MoveNext())
			return default;
		T item = e.Current;
		return e.MoveNext() ? default : item;
	}
}
