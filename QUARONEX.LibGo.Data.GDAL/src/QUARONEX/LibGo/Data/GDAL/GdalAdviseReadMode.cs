namespace QUARONEX.LibGo.Data.GDAL;

/// <summary>
/// How reads announce their window to GDAL ahead of time (GDAL_ADVISE_READ_MODE in the GDAL
/// config file); Buffer is the default.
/// </summary>
public enum GdalAdviseReadMode
{
    Buffer
}
