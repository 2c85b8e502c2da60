using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// A raster kept in a binary storage: the pixels written (over several stored blocks, with no data)
// read back after the storage is closed and opened again, with its info, and the pyramid levels
// the storage gets for it halve down to one block.
public class BinStorageRasterTests
{
    [Fact]
    public void BinStorageRaster_WrittenAndReopened_ReadsBack()
    {
        var path = Path.Combine(Path.GetTempPath(), "rast7a_" + Guid.NewGuid().ToString("N") + ".cmp");
        try
        {
            var info = new RasterInformation(300, 200, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(1000, 2000), new DVector2(2, 2), null);
            using (var rw = BinStorageBandReaderWriter.CreateReader(path, "dem", info, RasterCreationOptions.Optimal))
            using (var raster = rw.GetRaster(false)!)
            using (var p = raster[0].GetPixels())
            {
                for (int y = 0; y < 200; y++)
                    for (int x = 0; x < 300; x++)
                        p.SetDouble(x, y, x == 7 && y == 9 ? -9999 : x * 1000 + y);
            }

            using (var rw = BinStorageBandReaderWriter.OpenReaderFromFile(path, null, false))
            using (var raster = rw.GetRaster(true)!)
            using (var p = raster[0].GetPixels())
            {
                Assert.Equal(300, raster.Width);
                Assert.Equal(-9999, raster.DoubleNoDataValue);
                Assert.Equal(10 * 1000 + 20, p.GetDouble(10, 20));
                Assert.Equal(299 * 1000 + 199, p.GetDouble(299, 199));
                Assert.Equal(-9999, p.GetDouble(7, 9));
            }

            using var storage = BinStoragePool.Default.OpenStorage(path, true);
            var so = storage.Resource.GetObjects<RasterStoredObject>().Single();
            so.CreatePyramid();
            Assert.Equal(new[] { 300, 150 }, so.Levels.Select(l => l.Info.Width));
            so.DeletePyramid();
            Assert.Single(so.Levels);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
