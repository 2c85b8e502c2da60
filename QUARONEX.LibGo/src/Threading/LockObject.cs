namespace QUARONEX.LibGo.Threading;

/// <summary>
/// The object a group of threads locks on through <see cref="CurrentThread"/>. Threads that are
/// given the same LockObject exclude each other; threads with different ones do not.
/// </summary>
public sealed class LockObject
{
	/// <summary>
	/// How often EnterLock was called on this object without the matching ExitLock.
	/// </summary>
	internal int LockCount;
}
