namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// A factory for dummy usages.
/// </summary>
public static class DummyUsage
{
	/// <summary>
	/// Creates a usage wrapping the specified resource as a disposable dummy usage.
	/// Usually the <see cref="OwnedUsage.Create{T}(T)"/> function should be used, though. Dummy usages can be handy
	/// if a class can use either owned or shared usages.
	/// </summary>
	/// <param name="resource"></param>
	/// <returns></returns>
	/// <exception cref="ArgumentNullException"></exception>
	public static DummyUsage<T> Create<T>(T resource)
		where T : class, IDisposable
	{
		// Validate the resource
		if (resource == null)
		{
			throw new ArgumentNullException(nameof(resource));
		}

		// Wrap into dummy usage
		return new DummyUsage<T>(resource);
	}
}

/// <summary>
/// A usage without ownership of the resource.
/// </summary>
public sealed class DummyUsage<T>
	: Usage<T>, IDummyUsage<T>
	where T : class, IDisposable
{
	internal DummyUsage(T resource)
	{
		this.Resource = resource;
	}

	/// <summary>
	/// Offers the resource of this usage as a new usage which can be disposed different from this usage at a different point in time.
	/// </summary>
	/// <returns></returns>
	public DummyUsageOffer<T> OfferTransfer()
	{
		return new DummyUsageOffer<T>(this.Resource);
	}

	protected override IUsageOffer<T> OfferTransferInternal()
	{
		return OfferTransfer();
	}

	protected override
#if NET6_0_OR_GREATER
	void
#else
	void
#endif
	Dispose(bool disposing)
	{
		base.Dispose(disposing);

		// Not using an explicit finalizer because freachable list penalties would be too slow
		if (disposing)
		{
			// Can be null if the resource was locally extracted from the usage
			if (this.Resource != null)
			{
				this.Resource = null;
			}
		}
	}
}
