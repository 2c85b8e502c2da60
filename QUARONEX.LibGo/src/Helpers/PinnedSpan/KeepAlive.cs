using System;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// A simple wrapper helper class that helps prevent the GC from collecting an object for before no longer needed.
/// One way is to cast the struct object to an interface object, but that will cause <see cref="GCHandle.AddrOfPinnedObject"/>
/// to fail. So this helper class wraps the object.
/// Only works for Reference Types.
/// </summary>
public sealed class KeepAlive : IDisposable
{
    private object? obj;

    public static KeepAlive? Create(object? obj)
    {
        if (obj==null)
            return null;
        // An existing KeepAlive is unwrapped, so the new one holds the inner object and wrappers
        // do not nest.
        if (obj is KeepAlive k)
            obj = k.obj;
        return new KeepAlive(obj);
    }

    private KeepAlive(object? obj)
    {
        this.obj = obj;
    }

    /// <summary>
    /// Dropping the reference lets the GC collect the object once no other references remain.
    /// </summary>
    public void Dispose()
    {
        obj = null;
    }
}
