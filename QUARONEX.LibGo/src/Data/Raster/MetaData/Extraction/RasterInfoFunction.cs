/*
 * Lists serializable raster properties by kind, such as EPSG, projection, pixel type, several
 * extent variants, height, width, band count and cell size.
 */
namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    [Serializable]
    public enum RasterInfoFunction
    {
        EPSG,
        Projection,
        ProjectionName,
        PixelType,
        ExtentWKT,
        SimpleExtent,
        DataExtent,
        ExactDataExtent,
        RpcExtent,
        RpcDataExtent,
        ExactRpcDataExtent,
        CornerExtent,
        Height,
        Width,
        BandCount,
        CellSize
    }
}
