namespace OSGeo.GDAL
{
    /// <summary>
    /// Error classes of cpl_error.h, as returned by native calls and by CPLGetLastErrorType.
    /// CE_Log is the class GDAL names CE_Debug.
    /// </summary>
    public enum CPLErr
    {
        CE_None = 0,
        CE_Log = 1,
        CE_Warning = 2,
        CE_Failure = 3,
        CE_Fatal = 4
    }
}
