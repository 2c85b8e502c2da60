using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class ToaAppTests
{
    static ToaAppTests()
    {
        GdalTestSetup.EnsureInitialized();
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
    }

    // Toa, run by name as the console start runs it, on a GeoTIFF whose west half (a whole output block) is 0, as a
    // scene's collar: the blocks it never touches are written as no data, and the rest gets the TOA value.
    [Fact]
    public void Toa_ZeroCollar_WritesTheUntouchedBlocks()
    {
        var folder = Directory.CreateTempSubdirectory("toa");
        try
        {
            var input = Path.Combine(folder.FullName, "in.tif");
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(600, 256, RasterPixelType.PT_USHORT, null, 1,
                       new DVector2(0, 0), new DVector2(10, 10), null), RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (var x = 0; x < 600; x++)
                    for (var y = 0; y < 256; y++)
                        p.SetDouble(x, y, x < 300 ? 0 : 1000);

            using var disposables = new Disposables();
            var writer = new StringWriter();
            Assert.True(AppParser.ParseCommandLine(["--run", "Toa", "--input", input, "--output", Path.Combine(folder.FullName, "out.tif"),
                "{config", "--sunElevation", "45", "--gain", "0.01", "--bias", "0", "--solarIR", "1500", "--scaleFactor", "10000", "}"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = app.RunBase(ProcessInfo.NoDialog))
            using (var p = ((RasterAppResult)result).Raster.Get()[0].GetPixels())
            {
                // 0.01 · 1000 · π / (1500 · cos 45°) · 10000
                Assert.Equal(296, p.GetDouble(400, 0));
                Assert.Equal(0, p.GetDouble(10, 0));
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
