namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Keeps objects alive until the disposer itself is disposed, then disposes them in reverse order
/// of registration.
/// </summary>
public sealed class Disposer : IDisposable
{
	private readonly List<IDisposable> disposables = new();

	public static Disposer Create() => new();

	/// <summary>
	/// A disposer holding the given objects.
	/// </summary>
	public static Disposer Create(params IDisposable[] disposables)
	{
		var disposer = new Disposer();
		foreach (var disposable in disposables)
			disposer.Register(disposable);
		return disposer;
	}

	/// <summary>
	/// Returns the object given, so a call can wrap its creation.
	/// </summary>
	public T Register<T>(T disposable) where T : IDisposable
	{
		disposables.Add(disposable);
		return disposable;
	}

	public void Dispose()
	{
		for (int i = disposables.Count - 1; i >= 0; i--)
			disposables[i]?.Dispose();
		disposables.Clear();
	}
}
