namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Creates boxes without naming the value type.
/// </summary>
public static class Boxed
{
	public static Boxed<T> Create<T>(ref T value) => new(ref value);
}

/// <summary>
/// A value type kept on the heap, so it can be optional (null) and shared without copying; Value
/// is a field so it can be passed by ref.
/// </summary>
public sealed class Boxed<T>
{
	public T Value;

	public Boxed(T value)
	{
		Value = value;
	}

	public Boxed(ref T value)
	{
		Value = value;
	}
}
