namespace OSGeo.GDAL
{
    /// <summary>
    /// Direction of a RasterIO call, as in gdal.h.
    /// </summary>
    public enum GDALRWFlag
    {
        GF_Read = 0,
        GF_Write = 1
    }
}
