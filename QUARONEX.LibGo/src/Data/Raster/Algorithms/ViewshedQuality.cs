/*
 * Ranks viewshed quality from Fast = 0 up to Extreme = 3.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public enum ViewshedQuality
{
    Fast = 0, Normal = 1, High = 2, Extreme = 3
}
