using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

public static class DebugHelpers
{
    /// <summary>
    /// Use this Conditional if assertions are only executed in debug builds. Use <see cref="UseConditionalDebugChecks"/> to not use the conditional compilation. Otherwise the debugger cannot drahw the code even if it is exeucted.
    /// </summary>
    public const string ConditionalDebugChecks = "ENABLE_DEBUG_CHECKS";

    /// <summary>
    /// Checks for "&lt; 0" instead of "&lt; limit" for unreachable indices for unsafe access methods
    /// </summary>
    public const string ConditionalUnsafeBoundsCheck = "ENABLE_DEBUG_CHECKS";


    /// <summary>
    /// True to add all the checks in <see cref="ConditionalDebugChecks"/> and <see cref="ConditionalUnsafeBoundsCheck"/>, even in release mode. Use this as condition instead of the <see cref="ConditionalAttribute"/>
    /// </summary>
    public static bool UseConditionalDebugChecks {
        get {
#if ENABLE_DEBUG_CHECKS
            return true;
#else
            return false;
#endif
        }
    }


    /// <summary>
    /// Checks whether the thread static caches are still in use or undisposed
    /// </summary>
    [System.Diagnostics.Conditional(ConditionalDebugChecks)]
    public static void DoLockCachedAndUnDisposedCheck(ProcessInfo processInfo)
    {
        try {
            GeoidHelpers.DisposeUndulation();
            GlobalDemHelpers.DisposeGlobalDEM();

            string infoAboutUndisposed = UndisposedObjectTracker.GetInfoAboutUndisposed();
            if (infoAboutUndisposed != null) {
                processInfo.LogError(infoAboutUndisposed);
            }

            var info = CacheDebugInfo.GenerateInfo();
            if (info.HasData) {
                var infoReport = info.GenerateReport();
                processInfo.LogError(infoReport);
            }
        } catch (Exception ex) {
            try {
                processInfo.LogError(ex);
            } catch {
            }
        }
    }

    [Conditional(ConditionalUnsafeBoundsCheck)]
    internal static void uu(ref bool val)
    {
        val = true;
    }
}
