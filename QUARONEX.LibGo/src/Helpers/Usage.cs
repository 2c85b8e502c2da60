namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// The base of owned, shared and dummy usages: holds the resource until the usage is disposed.
/// What disposing means for the resource (dispose it, release a pool share, nothing) is decided
/// by the subclass in Dispose(bool).
/// </summary>
public abstract class Usage<T>
	: IUsage<T>
	where T : class, IDisposable
{
	/// <summary>
	/// Null once the usage was disposed or the resource was released from it.
	/// </summary>
	public T Resource { get; protected set; }

	public bool IsUsageDisposed { get; private set; }

	protected abstract IUsageOffer<T> OfferTransferInternal();

	IUsageOffer<T> IUsage<T>.OfferTransfer()
	{
		return OfferTransferInternal();
	}

	public void Dispose()
	{
		Dispose(true);
	}

	protected virtual void Dispose(bool disposing)
	{
		IsUsageDisposed = true;
	}
}
