namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Collects disposables and disposes them together, the last registered first.
/// </summary>
public sealed class Disposer : IDisposable
{
	private readonly List<IDisposable> items = new();

	/// <summary>Registers <paramref name="item"/> (null is ignored) and returns it.</summary>
	public T Register<T>(T item) where T : IDisposable
	{
		if (item != null)
			items.Add(item);
		return item;
	}

	public void Dispose()
	{
		for (int i = items.Count - 1; i >= 0; i--)
			items[i].Dispose();
		items.Clear();
	}
}
