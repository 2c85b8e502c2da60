using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// Region growing from a pixel of a 3 x 2 block of value 5 gives the outline of that block only, not
// of another pixel of 5 apart from it. The raster's no-data value (-9999, the rest of the raster) is
// not the growing mask's: the mask starts unlabelled (0).
public class SegmentationTests
{
    [Fact]
    public void GrowRegion_OutlinesTheConnectedPixelsOfTheValue()
    {
        var info = new RasterInformation(6, 6, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(0, 0), new DVector2(2, 2), null);
        using var raster = RasterCreator.CreateTmpRaster(info);
        using var pixels = raster[0].GetPixels();
        for (int y = 1; y <= 2; y++)
            for (int x = 1; x <= 3; x++)
                pixels.SetDouble(x, y, 5);
        pixels.SetDouble(5, 5, 5);

        var polygon = SegmentationAlgorithms.GrowRegion(ProcessInfo.NoDialog, info, new BinaryRasterSegmentizer(pixels, 5), 2, 1,
            0, 0, false, 0, 0, 0, 0);

        Assert.NotNull(polygon);
        Assert.Equal(6 * 4, Math.Abs(polygon!.Area), 6);
        Assert.Equal(new Extent(2, 6, 8, 10), polygon.Extent);
    }
}
