/*
 * Offers the resource of an existing SharedUsage. Taking the offer asks that usage's pool for one
 * more usage of the same resource, and both interface Take methods route there.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// <seealso cref="SharedUsage{T}"/>
    /// <seealso cref="ResourcePool{T}.AcquireShared"/>
    /// </summary>
    public sealed class SharedUsageOffer<T> : UsageOffer<T>, ISharedUsageOffer<T> where T : class, IDisposable
    {
        private readonly SharedUsage<T> sharedUsage;

        internal SharedUsageOffer(SharedUsage<T> sharedUsage) : base(sharedUsage.Resource)
        {
            this.sharedUsage = sharedUsage;
        }

        public SharedUsage<T> Take()
        {
            // Each call registers a new usage with the pool.
            return sharedUsage.pool.CreateAdditionalUsage(sharedUsage.Resource);
        }

        ISharedUsage<T> ISharedUsageOffer<T>.Take()
        {
            return Take();
        }

        protected override Usage<T> TakeBase()
        {
            return Take();
        }
    }
}
