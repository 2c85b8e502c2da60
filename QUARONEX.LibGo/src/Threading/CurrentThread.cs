namespace QUARONEX.LibGo.Threading;

using System;
using System.Threading;

/// <summary>
/// Locking on the lock object of the current thread. A thread uses the process-wide lock object
/// until it is given another one with SetLockObject, so worker threads started for one job can
/// share their own lock object while the starting thread holds the process-wide one.
/// </summary>
public static class CurrentThread
{
	private static readonly LockObject processLockObject = new();

	[ThreadStatic]
	private static LockObject? threadLockObject;

	private static LockObject current => threadLockObject ?? processLockObject;

	/// <summary>
	/// Gives the current thread a lock object and returns the one it had, to be set back when done.
	/// </summary>
	public static LockObject SetLockObject(LockObject lockObject)
	{
		var old = current;
		threadLockObject = lockObject;
		return old;
	}

	/// <summary>
	/// Enters the lock of the current thread's lock object; each call needs one ExitLock on the same
	/// thread.
	/// </summary>
	public static void EnterLock()
	{
		var lockObject = current;
		Monitor.Enter(lockObject);
		lockObject.LockCount++;
	}

	public static void ExitLock()
	{
		var lockObject = current;
		lockObject.LockCount--;
		Monitor.Exit(lockObject);
	}

	/// <summary>
	/// Holds the lock of the current thread's lock object until the returned lock is disposed.
	/// </summary>
	public static ThreadLock CreateLock() => new(current);

	/// <summary>
	/// The number of EnterLock calls not yet matched by ExitLock on the current thread's lock
	/// object; 0 when locking is balanced.
	/// </summary>
	public static int GetCurrentLockCount() => current.LockCount;
}
