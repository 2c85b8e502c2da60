namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// this interface is implemented by a usage that does not allow to share usages to multiple users. This
    /// happens when the Dispose method of the IOwnedUsageOffer is called per user (by offer) instead of the actual resource
    /// (this is implemented at a level deeper then IOwnedUsageOffer. See <see cref="UsageManager"/> for more details.
    /// The Public interface is returned by <see cref="UsageManager.GetSharedUsageOffer"/> method.
    /// </summary>
    public interface IOwnedUsage<out T> : IUsage<T>, IDisposable where T : class, IDisposable
    {
        /// <summary>
        /// Hands ownership to a new holder instead of sharing it.
        /// </summary>
        IOwnedUsageOffer<T> OfferTransfer();
    }
}
