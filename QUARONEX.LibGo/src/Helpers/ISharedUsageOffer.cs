/*
 * Declares a usage offer whose Take returns a shared usage of T.
 */
namespace QUARONEX.LibGo.Helpers;

public interface ISharedUsageOffer<out T> : IUsageOffer<T> where T : class, IDisposable
{
    ISharedUsage<T> Take();
}
