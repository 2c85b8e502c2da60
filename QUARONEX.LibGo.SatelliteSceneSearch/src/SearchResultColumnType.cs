/*
 * Distinguishes optical from radar search result columns.
 */
namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public enum SearchResultColumnType
    {
        Optical,
        Radar,
    }
}
