namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Several holders can use the same resource through shared usages.
/// </summary>
public interface ISharedUsage<out T> : IUsage<T>, IDisposable where T : class, IDisposable
{
    /// <summary>
    /// same as calling SharedUsage.Share on the usage which returns this offer
    /// </summary>
    ISharedUsageOffer<T> OfferShare();
}
