/*
 * Checks the Skia provider and the CreateQuicklook app. The first test decodes a PNG into
 * band-mapped pixel memory. The quicklook tests run the app from parsed arguments, resampling a
 * raster to a given width and writing it as a GeoTIFF or, for a .png output, as an image. The PNG
 * cases cover a stretched float raster and a chosen band. Each quicklook test sets up GDAL,
 * registers the app types, writes a 20 × 20 input of 10 m cells in EPSG:32633 into a temporary
 * folder, and deletes the folder afterwards.
 */
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Skia;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class SkiaTests
{
    [Fact]
    public unsafe void SkiaSharpImageDecoder_DecodesPngIntoMappedBands()
    {
        byte[] png;
        // A 2 × 2 bitmap, all opaque black except pixel (1, 0), which is 200/100/50.
        using (var bitmap = new SKBitmap(new SKImageInfo(2, 2, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
        {
            bitmap.Erase(new SKColor(0, 0, 0, 255));
            bitmap.SetPixel(1, 0, new SKColor(200, 100, 50, 255));
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            png = data.ToArray();
        }
        // The decoder the Skia provider hands out for four byte bands.
        var decoder = new SkiaSharpImageDecoder(4, 4, 1, SKImageInfo.PlatformColorType);

        var image = decoder.LoadImageDataFromBytes(png, 2, 2);
        // Disposing the pinned data releases the pin once the pointer reads are done.
        using var pinned = image.PinnedData!;

        Assert.Equal(2, image.Size.X);
        Assert.Equal(2, image.Size.Y);
        var p = (byte*)pinned.Pointer;
        // A pixel starts at x times the pixel stride. Each band sits GetBandMapping(band) band
        // strides from that start, so reading through the mapping gives R, G, B, A whatever
        // channel order the platform color type uses.
        long pixel = 1 * image.PixelStride.X; // x = 1, y = 0
        byte Band(int band) => p[pixel + decoder.GetBandMapping(band) * image.BandStride];
        Assert.Equal(new byte[] { 200, 100, 50, 255 }, new[] { Band(0), Band(1), Band(2), Band(3) });
        // Pixel (1, 1) is black, so its red byte is 0.
        long nextRow = image.PixelStride.Y + 1 * image.PixelStride.X;
        Assert.Equal(0, p[nextRow + decoder.GetBandMapping(0)]);
    }

    // The app is run by name as the console start runs it; it opens the global DEM that ships in the program folder
    // (Coordinate Systems/Global DEM/GlobalDEM.tif) and writes the quicklook 10 cells wide.
    [Fact]
    public void CreateQuicklook_ByName_WritesTheResampledRaster()
    {
        // Initialization has to succeed before the app can open rasters through GDAL.
        Assert.True(GDALInitializer.InitializeDefault());
        AppParser.AddDefaultTypesFromAssembly(typeof(CreateQuicklookApp).Assembly);
        var folder = Directory.CreateTempSubdirectory("quicklook");
        try
        {
            var input = Path.Combine(folder.FullName, "in.tif");
            var output = Path.Combine(folder.FullName, "out.tif");
            // 20 cells of 10 m span 200 m.
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(20, 20, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(10, 10), SpatRefHelpers.CreateFromEpsg(32633)), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, 100.0, true);

            using var disposables = new Disposables();
            var writer = new StringWriter();
            Assert.True(AppParser.ParseCommandLine(["--run", "CreateQuicklook", "--input", input, "--output", output, "--width", "10"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (app.RunBase(ProcessInfo.NoDialog)) { }
            using var quicklook = RasterCreator.OpenRasterFromFile(output, false);
            Assert.Equal(10, quicklook.Width);
            // A width of 10 over the same 200 m gives 20 m cells.
            Assert.Equal(20, quicklook.CellSize.X);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // A PNG output goes through RasterImageHelpers.ToImage, which stretches a non-byte raster by the statistics of the
    // resampled in-memory raster (none stored there, so they are computed).
    [Fact]
    public void CreateQuicklook_ByName_StretchesAFloatRasterIntoThePng()
    {
        Assert.True(GDALInitializer.InitializeDefault());
        AppParser.AddDefaultTypesFromAssembly(typeof(CreateQuicklookApp).Assembly);
        var folder = Directory.CreateTempSubdirectory("quicklook");
        try
        {
            var input = Path.Combine(folder.FullName, "dem.tif");
            var output = Path.Combine(folder.FullName, "ql.png");
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(20, 20, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(10, 10), SpatRefHelpers.CreateFromEpsg(32633)), RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (int y = 0; y < 20; y++)
                    for (int x = 0; x < 20; x++)
                        p.SetDouble(x, y, 100 + x + 20 * y);

            using var disposables = new Disposables();
            var writer = new StringWriter();
            Assert.True(AppParser.ParseCommandLine(["--run", "CreateQuicklook", "--input", input, "--output", output, "--width", "10", "--mode", "Width"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (app.RunBase(ProcessInfo.NoDialog)) { }
            using var png = SKBitmap.Decode(output);
            Assert.Equal(10, png.Width);
            // The stretch keeps value order, so the top-left pixel must be darker than the
            // bottom-right one. The message shows both colors.
            Assert.True(png.GetPixel(0, 0).Red < png.GetPixel(9, 9).Red, $"{png.GetPixel(0, 0)} {png.GetPixel(9, 9)}");
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // The chosen band, not the first, goes into the PNG.
    [Fact]
    public void CreateQuicklook_ByName_WritesTheChosenBandIntoThePng()
    {
        Assert.True(GDALInitializer.InitializeDefault());
        AppParser.AddDefaultTypesFromAssembly(typeof(CreateQuicklookApp).Assembly);
        var folder = Directory.CreateTempSubdirectory("quicklook");
        try
        {
            var input = Path.Combine(folder.FullName, "two.tif");
            var output = Path.Combine(folder.FullName, "ql.png");
            // Two byte bands, filled with 10 and 200.
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(20, 20, RasterPixelType.PT_UCHAR, null, 2, new DVector2(500000, 5000000), new DVector2(10, 10), SpatRefHelpers.CreateFromEpsg(32633)), RasterCreationOptions.Optimal))
            {
                raster[0].SetAllTo(ProcessInfo.NoDialog, 10.0, true);
                raster[1].SetAllTo(ProcessInfo.NoDialog, 200.0, true);
            }

            using var disposables = new Disposables();
            var writer = new StringWriter();
            // "--usedbands 1" picks the second band, the one holding 200.
            Assert.True(AppParser.ParseCommandLine(["--run", "CreateQuicklook", "--input", input, "--output", output, "--width", "10", "--usedbands", "1"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (app.RunBase(ProcessInfo.NoDialog)) { }
            using var png = SKBitmap.Decode(output);
            // Red is 200, the second band's value; the first band would give 10.
            Assert.Equal(200, png.GetPixel(5, 5).Red);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
