using OSGeo.GDAL;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Starts GDAL as the programs do at start: GDALInitializer.InitializeDefault maps the library names to Debian's
/// libgdal32 and libgeos_c and registers the spatial references, geometry converters, GEOS operator and the raster and
/// feature providers. As the apps' start does on Linux, the PROJ data folder (for the geoid grids) is the first of PROJ's own
/// search paths that holds proj.db.
/// </summary>
public static class GdalTestSetup
{
    static GdalTestSetup()
    {
        Assert.True(GDALInitializer.InitializeDefault());
        SpatRefHelpers.SetProjDataFolderPath(Cpl.GetPROJSearchPaths().FirstOrDefault(p => File.Exists(Path.Combine(p, "proj.db"))));
    }

    public static void EnsureInitialized()
    {
    }
}
