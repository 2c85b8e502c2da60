/*
 * Caches one program per key. It builds each program with the supplied factory on first request
 * and reuses it afterwards. Dispose disposes every cached program and empties the cache.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.ComputeDevice;

public class DeviceSpecializedProgram<TKey, TProgram>(DeviceContext context, Func<DeviceContext, TKey, TProgram> keyToProgramFunc) : IDisposable
    where TKey : IEquatable<TKey>
    where TProgram: DeviceProgram
{
    private readonly Dictionary<TKey, TProgram> programs = [];

    public readonly DeviceContext Context = context;
    public readonly Func<DeviceContext, TKey, TProgram> keyToProgramFunc = keyToProgramFunc;

    public TProgram GetProgram(TKey key)
    {
        // The factory runs inside the lock, so requests for any key wait while a program builds.
        // If the factory throws, nothing is cached and a later call tries again.
        lock (programs)
        {
            if(!programs.TryGetValue(key, out var program))
            {
                program = keyToProgramFunc.Invoke(Context, key);
                programs.Add(key, program);
            }
            return program;
        }
    }

    public virtual void Dispose()
    {
        lock (programs)
        {
            foreach (var program in programs.Values)
                program.Dispose();
            programs.Clear();
        }
    }
}
