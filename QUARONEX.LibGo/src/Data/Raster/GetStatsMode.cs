#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Backed by byte; Approximate allows estimated statistics where Full computes them exactly.
/// ApproxIfEmpty takes approximate statistics only where none are at hand; ComputeHistogram asks
/// for a histogram along with the statistics.
/// </summary>
[Flags]
public enum GetStatsMode : byte {
	Approximate,
	Full,
	ApproxIfEmpty,
	ComputeHistogram = 4,
	/// <summary>
	/// Only statistics already at hand are returned; nothing is computed.
	/// </summary>
	None = 8,
	Approx = Approximate,
	Full_Without_Hist = Full,
	Exact = Full,
	FromUnusedRasterLevel = Approximate,
	// The names callers of another version use: stored statistics of any kind (what TryGetStats reads anyway),
	// stored ones or else approximate ones computed, and exact ones.
	CacheOnly = Approximate,
	StretchComparison = Approximate,
	UseOrCreateCache = ApproxIfEmpty,
	OnlyIfCanComputeDirectly = Full,
	Any = Approximate,
	Bulk = Approximate,
	FullScan = Full,
	BlockStats = Full,
}
