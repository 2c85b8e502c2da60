/*
 * Selects whether stretch statistics cover the whole dataset or the visible area.
 */
namespace QUARONEX.LibGo.Drawing.Raster.Helpers
{
    public enum StretchStatsType
    {
        Dataset,
        AreaOfView
    }
}
