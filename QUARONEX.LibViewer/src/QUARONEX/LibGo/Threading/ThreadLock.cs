namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Holds a monitor lock on an object until it is disposed.
/// </summary>
public sealed class ThreadLock : IDisposable
{
    private readonly object lockObject;
    private bool disposed;

    public ThreadLock(object lockObject)
    {
        this.lockObject = lockObject;
        // The monitor is entered on the constructing thread, so the instance must be disposed on
        // that same thread or Monitor.Exit throws.
        Monitor.Enter(this.lockObject);
    }

    public void Dispose()
    {
        // The flag makes a second Dispose a no-op, so the monitor is never exited more often than
        // it was entered.
        if (!disposed)
        {
            disposed = true;
            Monitor.Exit(lockObject);
        }
    }
}
