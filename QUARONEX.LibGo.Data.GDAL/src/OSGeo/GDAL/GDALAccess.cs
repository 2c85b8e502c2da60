namespace OSGeo.GDAL
{
    /// <summary>
    /// Access mode of a dataset, as in gdal.h.
    /// </summary>
    public enum GDALAccess
    {
        GA_ReadOnly = 0,
        GA_Update = 1
    }
}
