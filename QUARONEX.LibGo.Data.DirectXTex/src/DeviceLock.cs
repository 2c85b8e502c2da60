/*
 * Holds a semaphore for the span of a using scope: the constructor blocks in Wait and Dispose
 * releases it, while a default instance has a null semaphore, so its Dispose does nothing.
 */
using System.Threading;

namespace QUARONEX.LibGo.Data.DirectXTex;

public readonly ref struct DeviceLock
{
    private readonly SemaphoreSlim semaphore;

    public DeviceLock(SemaphoreSlim semaphore)
    {
        this.semaphore = semaphore;
        this.semaphore.Wait();
    }

    public void Dispose()
    {
        semaphore?.Release();
    }
}
