namespace QUARONEX.LibGo.Helpers;
using System;
/// <summary>
/// An offer to transfer the ownership to a new owner.
/// </summary>
public sealed class OwnedUsageOffer<T>
	: UsageOffer<T>, IOwnedUsageOffer<T>
	where T : class, IDisposable
{
	private OwnedUsage<T>? ownedUsage;
	private bool wasTransferred;

	internal OwnedUsageOffer(OwnedUsage<T> ownedUsage)
		: base(ownedUsage.Resource)
	{
		this.ownedUsage = ownedUsage;
	}

	/// <summary>
	/// Takes the resource by creating a new owned usage which can be disposed.
	/// </summary>
	/// <returns></returns>
	/// <exception cref="Exception"></exception>
	public OwnedUsage<T> Take()
	{
		// The flag is set before the disposed check, so a failed Take still uses up the offer.
		if (this.wasTransferred)
		{
			throw new Exception("This owned usage offer was already taken.");
		}

		this.wasTransferred = true;

		if (this.ownedUsage == null || this.ownedUsage.IsUsageDisposed)
		{
			throw new Exception("This usage was already disposed.");
		}

		// Request a special takeover of the resource from the usage
		this.ownedUsage = new OwnedUsage<T>(this.ownedUsage.ReleaseInternal()!);

		return this.ownedUsage;
	}

	IOwnedUsage<T> IOwnedUsageOffer<T>.Take()
	{
		return Take();
	}

	protected override Usage<T> TakeBase()
	{
		return Take();
	}
}
