/*
 * The three modes of a band's data: simple, cached or cached dictionary.
 */
#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

public enum BandDataMode {
	Simple,
	Cached,
	CachedDict
}
