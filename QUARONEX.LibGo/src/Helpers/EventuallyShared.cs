namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// A resource named by a path that is opened as a shared usage only when first needed. It can
/// also start loaded, from a usage or offer of an already opened resource. Unload releases the
/// usage, and the next access opens it again through LoadUsage.
/// </summary>
public abstract class EventuallyShared<T> : IEventually<T>, IDisposable
	where T : class, IDisposable
{
	private readonly object lockObject = new();
	private SharedUsage<T>? usage;

	protected EventuallyShared(string path)
	{
		Path = path;
	}

	protected EventuallyShared(string path, SharedUsageOffer<T> offer)
		: this(path)
	{
		usage = offer.Take();
	}

	protected EventuallyShared(string path, SharedUsage<T> usage)
		: this(path)
	{
		this.usage = usage;
	}

	public string Path { get; }

	public virtual bool CheckPath => true;

	public bool IsLoaded => usage != null;

	/// <summary>
	/// The usage of the loaded resource; loads it when not loaded yet.
	/// </summary>
	protected SharedUsage<T> Usage
	{
		get
		{
			var u = usage;
			if (u != null)
				return u;

			lock (lockObject)
			{
				usage ??= LoadUsage();
				return usage;
			}
		}
	}

	/// <summary>
	/// Opens the resource from Path.
	/// </summary>
	protected abstract SharedUsage<T> LoadUsage();

	public T Get() => Usage.Resource;

	object IEventually.Get() => Get();

	/// <summary>
	/// Offers a further share of the (loaded) resource; the taker disposes its usage on its own.
	/// </summary>
	public SharedUsageOffer<T> Offer() => Usage.OfferShare();

	public void Unload()
	{
		SharedUsage<T>? u;
		lock (lockObject)
		{
			u = usage;
			usage = null;
		}
		u?.Dispose();
	}

	public void Dispose()
	{
		Unload();
	}
}
