/*
 * Stands in for a cache manager with a shared instance that never locks: UseThreadLocking is false
 * and both lock calls do nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster;

[Obsolete]
public sealed class DummyCacheManager
{
	public static readonly DummyCacheManager Instance = new DummyCacheManager();
	public bool UseThreadLocking => false;
	public void EnterLockIfUsed()
	{
	}

	public void ExitLockIfUsed()
	{
	}
}
