/*
 * Pairs a virtual raster item with a level number; after construction, only the level can change.
 */
namespace QUARONEX.LibGo.Data.Raster;

public class OverviewRasterSettings
{
  public readonly VirtualRasterItem RasterItem;
  public int UseOverviewForLevelsFrom;

  public OverviewRasterSettings(VirtualRasterItem rasterItem, int useOverviewForLevelsFrom)
  {
    RasterItem = rasterItem;
    UseOverviewForLevelsFrom = useOverviewForLevelsFrom;
  }
}
