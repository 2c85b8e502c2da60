using System;

namespace QUARONEX.LibGo
{
    /// <summary>
    /// Stateless method that is safe to be called multiple times (static methods are always considered safe, 
    /// non-static methods are always considered unsafe).
    /// That means, when using e.g. Parallel.For(...), multiple threads could access one object, because the
    /// method is safe.
    /// Only methods that are really safe to be accessed by multiple threads should have this attribute, because
    /// methods will always be checked when multiple Usages are desired.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SafeMultiRefAttribute : Attribute { }
}
