namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// A factory for owned disposable usages.
/// </summary>
public static class OwnedUsage
{
	/// <summary>
	/// Gets the error message that explains that the disposable is already wrapped as a usage.
	/// </summary>
	public const string ErrorWrappedAsUsage = "This resource was wrapped as a usage and should not be disposed directly.";

	/// <summary>
	/// Creates a usage so that the resource cannot be disposed accidentally anymore.
	/// </summary>
	/// <param name="resource"></param>
	/// <returns></returns>
	/// <exception cref="ArgumentNullException">resource</exception>
	/// <exception cref="Exception"></exception>
	public static OwnedUsage<T> Create<T>(T resource)
	  where T : class, IDisposable
	{
		// Validate the resource
		if (resource == null)
			throw new ArgumentNullException(nameof(resource));

		// Handle abstract IDisposable interface
		var disposable = resource as IDisposableEx;

		// Check whether this is already owned by a owned usage
		if (disposable != null && disposable.UsageWrapped)
			throw new UsageWrappedException("This resource was wrapped as a usage before and cannot be wrapped again.");

		// Mark this as wrapped in a usage
		if (disposable != null)
			disposable.UsageWrapped = true;

		// Wrap into owned usage
		return new OwnedUsage<T>(resource);
	}
}

/// <summary>
/// A usage that owns the resource and will dispose it once the usage is used.
/// </summary>
public sealed class OwnedUsage<T>
	: Usage<T>, IOwnedUsage<T>
	where T : class, IDisposable
{
	internal OwnedUsage(T resource)
	{
		this.Resource = resource;
	}

	/// <summary>
	/// Releases the owned resource from the usage (which will not be disposed anymore).
	/// </summary>
	/// <returns></returns>
	public T? Release()
	{
		// Remove the mark that the resource is wrapped
		if (this.Resource is IDisposableEx disposable)
		{
			disposable.UsageWrapped = false;
		}

		// Remove usage
		return this.ReleaseInternal();
	}

	internal T? ReleaseInternal()
	{
		T? resource = this.Resource;

		if (this.Resource != null)
		{
			this.Resource = null;
			Dispose(true);
		}

		return resource;
	}

	/// <summary>
	/// Offers the owner ship of the resource to someone else.
	/// </summary>
	/// <returns></returns>
	/// <exception cref="Exception"></exception>
	public OwnedUsageOffer<T> OfferTransfer()
	{
		if (this.IsUsageDisposed)
		{
			throw new Exception("This usage was already disposed.");
		}

		return new OwnedUsageOffer<T>(this);
	}

	IOwnedUsageOffer<T> IOwnedUsage<T>.OfferTransfer()
	{
		return OfferTransfer();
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
				// Mark the resource as disposed
				if (this.Resource is IDisposableEx disposable)
				{
					disposable.UsageWrapped = false;
				}

				// Dispose the usage
				this.Resource.Dispose();

				this.Resource = null;
			}
		}
	}

}
