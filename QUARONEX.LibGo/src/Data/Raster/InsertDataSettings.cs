/*
 * Holds thread-count settings whose mutable default starts at one thread, leaving multithreading
 * off.
 */
using System;

namespace QUARONEX.LibGo.Data.Raster;

[Obsolete]
public static class InsertDataSettings
{
    public const int DisabledMultiThreading = 1;
    public static int EnabledMultiThreading => ApplicationInfo.WorkerThreadCount;
    public static int DefaultThreadCount = DisabledMultiThreading;
}
