namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Starts GDAL as the programs do at start: GDALInitializer.InitializeDefault maps the library names to Debian's
/// libgdal32 and libgeos_c and registers the spatial references, geometry converters, GEOS operator and the raster and
/// feature providers.
/// </summary>
public static class GdalTestSetup
{
    static GdalTestSetup()
    {
        Assert.True(GDALInitializer.InitializeDefault());
    }

    public static void EnsureInitialized()
    {
    }
}
