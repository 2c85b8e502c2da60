/*
 * Declares a usage offer whose Take returns a dummy usage of T.
 */
using System;

namespace QUARONEX.LibGo.Helpers;

public interface IDummyUsageOffer<out T> : IUsageOffer<T>
where T : class, IDisposable
{
    IDummyUsage<T> Take();
}
