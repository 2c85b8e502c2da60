/*
 * Declares a usage offer whose Take hands back an owned usage of T.
 */
namespace QUARONEX.LibGo.Helpers;

public interface IOwnedUsageOffer<out T> : IUsageOffer<T> where T : class, IDisposable
{
    IOwnedUsage<T> Take();
}
