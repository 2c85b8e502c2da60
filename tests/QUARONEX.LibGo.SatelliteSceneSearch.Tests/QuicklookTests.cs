using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Tests;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.SatelliteSceneSearch.Tests;

// A quicklook read from a local image file (no remote address) is georeferenced on the scene footprint and rectified onto it.
public class QuicklookTests
{
    static QuicklookTests() => GdalTestSetup.EnsureInitialized();

    [Fact]
    public void Quicklook_FromLocalFile_IsRectifiedOntoFootprint()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string file = Path.Combine(dir, "ql.bmp");
        // 40 x 20 pixels, the west half dark (50), the east half bright (200).
        using (var raster = RasterCreator.CreateRaster(file, new RasterInformation(40, 20, RasterPixelType.PT_UCHAR, null, 3, new DVector2(0, 0), new DVector2(1, 1), null)))
        using (var pixels = raster.GetPixels())
            for (int y = 0; y < 20; y++)
                for (int x = 0; x < 40; x++)
                    for (int b = 0; b < 3; b++)
                        pixels[b].SetDouble(x, y, x < 20 ? 50 : 200);
        // A slightly turned footprint: top left, top right, bottom right, bottom left.
        var footprint = new DMultiPolygon([new DVector2(10.0, 50.1), new(10.2, 50.12), new(10.22, 50.02), new(10.02, 50.0), new(10.0, 50.1)], SpatRefHelpers.GcsWgs84);

        var image = new Quicklook("ql", new QuicklookInfo { GeoRefType = QuickLookGeoRefType.CalculateAndWarp, FileExtension = ".bmp" }, footprint, file)
            .Download(ProcessInfo.NoDialog);

        Assert.Equal("ql.tif", image.FileName);
        using var reader = RasterCreator.OpenRasterReaderFromMemory(image.Image, null);
        using var result = reader.GetRaster(true);
        Assert.Equal(4, result.BandCount);
        Assert.Equal(4326, result.SpatRef.GetEPSG());
        Assert.True(result.Extent.Min.DistanceToVector(new DVector2(10.0, 50.0)) < 0.01 && result.Extent.Max.DistanceToVector(new DVector2(10.22, 50.12)) < 0.01);
        using var rectified = result.GetPixels();
        double value(double lon, double lat, int band) => rectified[band].GetDouble(result.MapToPixelX(lon), result.MapToPixelY(lat));
        // West inside: dark and opaque; east inside: bright; the extent's corner outside the footprint: transparent.
        Assert.Equal((50.0, 255.0), (value(10.04, 50.06, 0), value(10.04, 50.06, 3)));
        Assert.Equal((200.0, 255.0), (value(10.18, 50.06, 1), value(10.18, 50.06, 3)));
        Assert.Equal(0.0, value(10.001, 50.001, 3));
    }
}
