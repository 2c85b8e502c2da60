namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// An offer to transfer the ownership to a new owner
/// </summary>
public sealed class DummyUsageOffer<T>
	: UsageOffer<T>, IDummyUsageOffer<T>
	where T : class, IDisposable
{
	internal DummyUsageOffer(T resource)
		: base(resource)
	{
	}

	/// <summary>
	/// Creates a dummy usage.
	/// </summary>
	/// <returns></returns>
	public DummyUsage<T> Take()
	{
		// Each call creates a new non-owning usage, so a dummy offer can be taken any number of
		// times.
		return DummyUsage.Create(this.Resource);
	}

	protected override Usage<T> TakeBase()
	{
		return Take();
	}

	IDummyUsage<T> IDummyUsageOffer<T>.Take()
	{
		return Take();
	}
}
