using OSGeo.GDAL;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Starts GDAL as the programs do at start: GDALInitializer.InitializeDefault maps the library names to Debian's
/// libgdal32 and libgeos_c and registers the spatial references, geometry converters, GEOS operator and the raster and
/// feature providers. As the apps' start does on Linux, the PROJ data folder (for the geoid grids) is the first of PROJ's own
/// search paths that holds proj.db.
/// The apps' file checks give the thread pool 500 ms to look for a file (FS.FileExistsEx); on CI's two cores the
/// tests running side by side keep the pool's threads busy, and a new thread came later than that, so the pool keeps
/// more threads ready.
/// </summary>
public static class GdalTestSetup
{
    static GdalTestSetup()
    {
        ThreadPool.SetMinThreads(16, 16);
        Assert.True(GDALInitializer.InitializeDefault());
        SpatRefHelpers.SetProjDataFolderPath(Cpl.GetPROJSearchPaths().FirstOrDefault(p => File.Exists(Path.Combine(p, "proj.db"))));
    }

    public static void EnsureInitialized()
    {
    }
}
