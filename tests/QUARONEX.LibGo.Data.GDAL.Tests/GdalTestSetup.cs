using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Loads Debian's libgdal32 and registers the GDAL spatial references, geometry converters and the GEOS operator as
/// GDALInitializer.InitializeDefault registers them, until GDALInitializer itself builds (it waits on the raster providers).
/// </summary>
public static class GdalTestSetup
{
    static GdalTestSetup()
    {
        // Debian ships only the versioned files (libgdal.so.32, libgeos_c.so.1) without the -dev
        // packages, which the runtime's probing for "gdal" and "geos_c" does not find. Mapped as
        // GDALInitializer maps them.
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (Assembly assembly, string name) =>
            NativeLibrary.TryLoad(name == "gdal" ? "libgdal.so.32" : name == "geos_c" ? "libgeos_c.so.1" : name, out var handle) ? handle : IntPtr.Zero;
        SpatRefHelpers.Initialize(new GDALSpatRefFactory(1000), new GDALReprojectionFactory(1000));
        GeometryOperator.SetDefaultGeometryOperator(new GeosGeometryOperator(300));
        GeometryConverter.Initialize(
            new GDALWkbGeometryConverter(1000),
            new GDALEWkbGeometryConverter(1000),
            new GDALGpkgGeometryConverter(1000),
            new GDALWktGeometryConverter(1000),
            new GDALGmlGeometryConverter(1000),
            new GDALShapeGeometryConverter(1000));
    }

    public static void EnsureInitialized()
    {
    }
}
