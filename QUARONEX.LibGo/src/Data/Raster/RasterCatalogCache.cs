using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
  public class RasterCatalogCache : CachedItemManager
  {
    SharedRasterLevelsPool openRastersPool = SharedRasterLevelsPool.Shared;

    public IAskToCreatePyramid AskToCreatePyramid { get; set; } 
      = new AlwaysCreatePyramid(new PyramidOptions(PyramidResampleType.NEAREST, "", null, false, false), true, 0);

    double? catalogNoDataValue = null;
    public double? CatalogNoDataValue
    {
      get
      {
        return catalogNoDataValue;
      }
      set
      {
        // A changed value drops every cached raster first, so no raster opened under the old
        // no-data rule stays in use.
        if (catalogNoDataValue != value)
        {
          UnloadAll();
          catalogNoDataValue = value;
          // With a catalogue no-data value the cache uses its own pool, because it writes no-data
          // onto the opened rasters; the shared pool only ever holds rasters opened without it.
          openRastersPool = catalogNoDataValue.HasValue ? new SharedRasterLevelsPool(true) : SharedRasterLevelsPool.Shared;
        }
      }
    }
    ResamplingTypes onTheFlyResampleType = ResamplingTypes.NearestNeighbor;
    public ResamplingTypes OnTheFlyResampleType
    {
      get
      {
        return onTheFlyResampleType;
      }
      set
      {
        // The cached rasters were opened with the old resample type, so they are unloaded before
        // the value changes.
        if (onTheFlyResampleType != value)
        {
          UnloadAll();
          onTheFlyResampleType = value;
        }
      }
    }

    public OverviewRasterSettings OverviewRasterSettings { get; set; }

    bool useDynamicLevelOffset;
    public bool UseDynamicLevelOffset
    {
      get
      {
        return useDynamicLevelOffset;
      }
      set
      {
        // Changing the level offset mode also invalidates every cached raster.
        if (useDynamicLevelOffset != value)
        {
          UnloadAll();
          useDynamicLevelOffset = value;
        }
      }
    }

    public RasterCatalogCache(int maxCount) : base(maxCount)
    {

    }
    public RasterCatalogCache()
      : base(512)
    {

    }

    internal SharedUsage<ManagedRasterLevels> OpenRaster(string filePath)
    {
      var rv = RasterCreator.OpenRasterLevelsShared(openRastersPool, filePath, OnTheFlyResampleType, AskToCreatePyramid);
      // The catalogue value only fills in for rasters that have no no-data value of their own, and
      // only when the pixel type can hold it. For example, -9999 is skipped for a byte raster.
      if (catalogNoDataValue != null && !rv.Resource.FullRasterInfo.HasNoDataVal)
      {
        double minAllowed;
        double maxAllowed;
        RasterHelpers.GetPossibleMinMax(rv.Resource.FullRasterInfo.PixelType, null, out minAllowed, out maxAllowed);
        if (catalogNoDataValue.Value >= minAllowed && catalogNoDataValue.Value <= maxAllowed)
        {
          rv.Resource.SetNoDataVal(catalogNoDataValue);
        }
      }
      return rv;
    }
  }
}
