using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// A virtual raster (.vrf) of two rasters side by side is read as one mosaic raster.
public class MosaicRasterTests
{
    [Fact]
    public void VirtualRaster_TwoRastersSideBySide_ReadAsOne()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            for (int i = 0; i < 2; i++)
            {
                using var r = RasterCreator.CreateRaster(Path.Combine(dir, $"t{i}.rale"),
                    new RasterInformation(4, 3, RasterPixelType.PT_FLOAT, -1, 1, new DVector2(1000 + 8 * i, 2000), new DVector2(2, 2), null));
                using var p = r[0].GetPixels();
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 4; x++)
                        p.SetDouble(x, y, (i + 1) * 100 + y * 10 + x);
            }
            var vrf = Path.Combine(dir, "m.vrf");
            new VRFDataset(new RasterInformation(10, 3, RasterPixelType.PT_FLOAT, -1, 1, new DVector2(1000, 2000), new DVector2(2, 2), null),
                [new VRFItem { FilePath = "t0.rale" }, new VRFItem { FilePath = "t1.rale" }], ResamplingTypes.NearestNeighbor).Save(vrf);

            using var mosaic = VRFHelpers.OpenVrf(vrf, null).GetRaster(true);
            Assert.Equal(10, mosaic.Width);
            using var m = mosaic[0].GetPixels();
            Assert.Equal(112, m.GetDouble(2, 1));
            Assert.Equal(223, m.GetDouble(7, 2));
            Assert.Equal(-1, m.GetDouble(9, 0)); // no item covers the last two columns
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
