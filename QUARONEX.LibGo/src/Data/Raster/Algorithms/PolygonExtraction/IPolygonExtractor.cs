/*
 * Declares a configurable polygon extractor. It builds multipolygons from a data raster around a
 * position within a view extent, with a smoothing factor and an optional band subset, cache
 * manager and band data mode. Its settings are exposed as a PropBag, and they round-trip through
 * the object that SaveSettings returns and LoadSettings accepts.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction;

/// <summary>
/// standard implemented interface
/// </summary>
public interface IPolygonExtractor : IProperties, IDisposable
{
    PropBag GetPropBag();
    List<DMultiPolygon> ExtractPolygons(ProcessInfo processInfo, DataRaster raster, 
        Extent viewExtent, DVector2 pos, double smoothFactor, int[]? usedBands = null, ThreadSafeCacheManager? cacheManager = null, BandDataMode? mode = null);

    /// <summary>
    /// <see cref="IProcessRasterStep"></see>.<see cref="ThresholdProcessStep"></see>
    /// </summary>
    object SaveSettings();

    void LoadSettings(object settings);
}
