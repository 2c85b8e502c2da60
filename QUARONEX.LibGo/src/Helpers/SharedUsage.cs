namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// A usage of a shared resource.
/// </summary>
public sealed class SharedUsage<T>
	: Usage<T>, ISharedUsage<T>
	where T : class, IDisposable
{
	internal readonly SharedResourcePool<T> pool;

	internal SharedUsage(SharedResourcePool<T> pool, T resource)
	{
		this.pool = pool;
		this.Resource = resource;
	}

	public SharedUsageOffer<T> OfferShare()
	{
		if (this.IsUsageDisposed)
		{
			throw new Exception("This usage was already disposed.");
		}

		return new SharedUsageOffer<T>(this);
	}

	ISharedUsageOffer<T> ISharedUsage<T>.OfferShare()
	{
		return OfferShare();
	}

	IUsageOffer<T> IUsage<T>.OfferTransfer()
	{
		return OfferShare();
	}

	protected override IUsageOffer<T> OfferTransferInternal()
	{
		return OfferShare();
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
				// This will remove this usage from the pool
				this.pool.DisposeUsage(this);

				this.Resource = null;
			}
		}
	}
}
