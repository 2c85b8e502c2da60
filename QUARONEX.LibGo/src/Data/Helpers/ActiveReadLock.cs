/*
 * Holds a read lock on the given ReaderWriterLockSlim from construction until Dispose; the
 * interlocked swap to null means a second Dispose releases nothing.
 */
using System;
using System.Threading;

namespace QUARONEX.LibGo.Data.Helpers;

public class ActiveReadLock : IDisposable
{
    private ReaderWriterLockSlim lockSlim;

    public ActiveReadLock(ReaderWriterLockSlim lockSlim)
    {
        this.lockSlim = lockSlim;
        this.lockSlim.EnterReadLock();
    }

    public void Dispose()
    {
        Interlocked.Exchange(ref this.lockSlim, null)?.ExitReadLock();
    }
}
