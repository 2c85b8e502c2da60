/*
 * Hands out a DeviceLock over one process-wide semaphore of count one, so only one thread at a
 * time holds it, except threads that set IsMainThread, which get an empty default lock.
 */
using System;
using System.Threading;

namespace QUARONEX.LibGo.Data.DirectXTex;

public static class DeviceLocker
{
    /// <summary>
    /// Each thread has its own copy, false until that thread sets it, so setting it on one thread
    /// does not exempt any other thread.
    /// </summary>
    [ThreadStatic]
    public static bool IsMainThread;
    private static readonly SemaphoreSlim semaphore = new(1, 1);

    public static DeviceLock GetDeviceLock()
    {
        return IsMainThread
            ? default
            : new DeviceLock(semaphore);
    }
}
