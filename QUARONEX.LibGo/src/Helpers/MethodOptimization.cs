using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
///   forced Optimization: Release: Set to this:
///   check the compilation, e.g. by for small methods, setting false to one of both will get the same IL-Code
///   Attention, setting AggressiveOptimization may ignore our explicit deactivation of inlining...
/// </summary>
/// <remarks>Clarification why the internal check is restricted to DEBUG and NET or NETCOREAPP1.1</remarks>
public static class MethodOptimization
{
	/// <summary>
	///   Very short methods (~a few lines, e.g. getter or trivial operators) should use Inline or Max
	///   Use AggressiveOptimization only if: Very performance-critical path (e.g., rasterization inner loops, conflict
	///   detection).
	///   Profiling confirms a bottleneck and inlining alone isn’t enough.
	///   You need to disable tiered compilation (rare case, e.g. enormous data, extremely long loops, release-mode
	///   production runs where you trust perf over JIT flexibility).
	/// </summary>
	public const MethodImplOptions Max = MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization;
}
