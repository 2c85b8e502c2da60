/*
 * Fills a 10 x 10 float DEM with x + y and builds a square ring through the centres of pixels
 * (1,1) and (4,4). It then runs SetToMeanStep over the DEM's processed pixels and checks values
 * inside and outside the ring.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// DEM editing in polygons runs steps over the processed pixels of the DEM: set-to-mean writes the mean the
// polygon's pixels had, pixels outside stay.
public class ProcessRasterStepTests
{
    [Fact]
    public void SetToMeanStep_WritesThePolygonMean()
    {
        using DataRaster dem = RasterCreator.CreateTmpRaster(new RasterInformation(10, 10, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(1000, 2000), new DVector2(2, 2), null));
        using (var p = dem[0].GetPixels())
            for (int y = 0; y < 10; y++)
                for (int x = 0; x < 10; x++)
                    p.SetDouble(x, y, x + y);

        // Pixels 2..4 in both directions.
        DVector2 corner(int x, int y) => new((dem.PixelToMapX(x) + dem.PixelToMapX(x + 1)) / 2, (dem.PixelToMapY(y) + dem.PixelToMapY(y + 1)) / 2);
        var ring = new DRing(ImmutableArray.Create(corner(1, 1), corner(1, 4), corner(4, 4), corner(4, 1), corner(1, 1)), null);
        var step = new SetToMeanStep();
        step.AddEntry(new DMultiPolygon(new DSinglePolygon(ring)));

        using (ProcessedPixels pixels = new ProcessedRaster(dem, null, null, 0, 0).GetProcessedPixels())
            Assert.Equal(9, step.Process(ProcessInfo.NoDialog, pixels));

        using var check = dem[0].GetPixels();
        // Inside the ring x + y runs 4..8 with mean 6, so (2,4) and (4,2) both become 6. Pixel
        // (1,1), whose centre lies on the ring, keeps 2, and (5,5) outside keeps 10.
        Assert.Equal(6, check.GetDouble(2, 4));
        Assert.Equal(6, check.GetDouble(4, 2));
        Assert.Equal(2, check.GetDouble(1, 1));
        Assert.Equal(10, check.GetDouble(5, 5));
    }
}
