using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Raster round trip through the project's own GDAL bindings, against Debian's libgdal32.
/// </summary>
public class GeoTiffTests
{
    static GeoTiffTests()
    {
        // Debian ships only the versioned file (libgdal.so.32) without the -dev package, which the
        // runtime's probing for "gdal" does not find.
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (Assembly assembly, string name) =>
            name == "gdal" && NativeLibrary.TryLoad("libgdal.so.32", out var handle) ? handle : IntPtr.Zero;
        Gdal.AllRegister();
    }

    [Fact]
    public unsafe void GeoTiffKeepsPixelsAndSpatialReference()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "small.tif");
            byte[] pixels = [1, 2, 3, 40, 50, 60];
            using var utm32 = new SpatialReference("");
            utm32.ImportFromUserInput("EPSG:32632");

            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
            using (var created = driver.Create(path, 3, 2, 1, GDALDataType.GDT_Byte, null))
            {
                created.SetSpatialRef(utm32);
                created.SetGeoTransform([500000, 10, 0, 5000000, 0, -10]);
                fixed (byte* p = pixels)
                    created.GetRasterBand(1).WriteRaster(0, 0, 3, 2, (IntPtr)p, 3, 2, GDALDataType.GDT_Byte, 0, 0);
            }

            using var opened = Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly, null);
            var read = new byte[6];
            fixed (byte* p = read)
                opened.GetRasterBand(1).ReadRaster(0, 0, 3, 2, (IntPtr)p, 3, 2, GDALDataType.GDT_Byte, 0, 0);
            using var readSrs = opened.GetSpatialRef();

            Assert.Equal(pixels, read);
            Assert.Equal(GDALDataType.GDT_Byte, opened.GetRasterBand(1).DataType);
            Assert.Equal(1, readSrs.IsSame(utm32));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void MissingFileThrowsWithGdalMessage()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif");

        var ex = Assert.ThrowsAny<Exception>(() => Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly, null));

        Assert.Contains("No such file or directory", ex.Message);
    }
}
