namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// An offer lets one holder pass a counted resource to another without disposing it in between.
    /// </summary>
    public interface IUsageOffer<out T> where T : class, IDisposable
    {
        /// <summary>
        /// Gets the resource without adding to its use-count.
        /// Do not use this method to get the resource to take the resource as we might not know,
        /// if somebody else has taken it in the meantime, so that we have to dispose it now.
        /// In that case the resource might be useless afterwards (e.g. ProcessInfo)
        /// </summary>
        T? Resource { get; }
        
        /// <summary>
        /// Takes the usage of the underlying resource.
        /// </summary>
        IUsage<T>? Take();
    }

    /// <summary>
    ///   Because we have to decrement the use-count of the resource, we cannot use the dispose functionality. We also
    ///   need to keep an authorized version
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IUsage<out T> : IDisposable
            where T : class, IDisposable
    {
        /// <summary>
        /// True once this usage has been released, after which Resource is no longer to be relied
        /// on.
        /// </summary>
        bool IsUsageDisposed { get; }

        T Resource { get; }

        /// <summary>
        /// Hands this usage's share to another holder, who claims it through Take on the returned
        /// offer.
        /// </summary>
        IUsageOffer<T> OfferTransfer();
    }
}
