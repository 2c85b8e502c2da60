namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// A usage offer which requests to take over the ownership of this usage by a new shared usage.
/// </summary>
public abstract class UsageOffer<T> : IUsageOffer<T> where T : class, IDisposable
{
	/// <summary>
	/// Internal, so offers are only created by the usage classes.
	/// </summary>
	internal UsageOffer(T resource)
	{
		this.Resource = resource;
	}

	/// <summary>
	/// Gets the offered resource.
	/// </summary>
	public T Resource { get; protected set; }

	public Usage<T> Take()
	{
		// Goes through the protected TakeBase hook, so each subclass decides what a taken usage
		// means.
		return this.TakeBase();
	}

	protected abstract Usage<T> TakeBase();

	IUsage<T> IUsageOffer<T>.Take()
	{
		return this.Take();
	}
}
