namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A computed value kept by its holder until the holder drops it. Holders keep a nullable
/// Cached&lt;T&gt; field: null means "not computed yet" (or invalidated by setting it back to
/// null), so a cached 0, false or null is still a valid result and is not computed again.
/// </summary>
public sealed class Cached<T>
{
	public Cached(T value)
	{
		Value = value;
	}

	/// <summary>
	/// The value computed when this was created; it never changes, a new result needs a new
	/// Cached.
	/// </summary>
	public T Value { get; }

	public static implicit operator Cached<T>(T value) => new(value);
}
