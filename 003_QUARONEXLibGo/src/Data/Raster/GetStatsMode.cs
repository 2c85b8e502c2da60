#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Backed by byte; Approximate allows estimated statistics where Full computes them exactly.
/// </summary>
public enum GetStatsMode : byte {
	Approximate,
	Full
}
