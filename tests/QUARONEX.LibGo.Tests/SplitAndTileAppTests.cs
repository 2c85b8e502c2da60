/*
 * Writes a 10 x 10 float RaLe raster holding 10y + x and runs SplitAndTileApp with one output
 * config asking for 100-byte RaLe tiles named after "tile". It then checks the tile count, the
 * lower-right tile's map extent, its file name and its corner pixels. The temporary folder is
 * deleted in finally.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

public class SplitAndTileAppTests
{
    // A 10 x 10 float raster split into tiles of 100 bytes (5 x 5 pixels): four tiles, each at its part of the
    // input's grid with the input's pixels.
    [Fact]
    public void SplitAndTile_SplitsIntoTilesOfTheGivenSize()
    {
        var folder = Directory.CreateTempSubdirectory("splitandtile");
        try
        {
            var input = Path.Combine(folder.FullName, "in.rale");
            // With origin (100, 200) and 2-unit pixels, the raster covers x 100..120 and y
            // 200..220.
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(10, 10, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(100, 200), new DVector2(2, 2), null), RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (int y = 0; y < 10; y++)
                    for (int x = 0; x < 10; x++)
                        p.SetDouble(x, y, 10 * y + x);

            using var app = new SplitAndTileApp
            {
                InputRaster = new EventualRaster(input),
                OutputDirectory = folder.FullName,
                OutputName = "tile",
                OutputConfigs = [new EventualXml<SplitAndTileOutputConfig>(null, new SplitAndTileOutputConfig { TileSizeInBytes = 100, FileExtension = "rale" })],
            };
            using var result = app.Run(ProcessInfo.NoDialog);

            // 100 bytes of 4-byte floats is 25 pixels, so the 10 x 10 raster splits into 2 x 2
            // tiles.
            Assert.Equal(4, result.Rasters[0].Count);
            var lowerRight = result.Rasters[0][3].Get();
            // Tile 3 takes columns 5..9 and rows 5..9. The bottom rows lie at low y, so its extent
            // is x 110..120, y 200..210.
            Assert.Equal(new Extent(110, 200, 120, 210), lowerRight.Extent);
            Assert.True(File.Exists(Path.Combine(folder.FullName, "tile_1_1.rale")));
            using var pixels = lowerRight[0].GetPixels();
            // The tile's pixel (0,0) is input (5,5), holding 55, and its pixel (4,4) is input
            // (9,9), holding 99.
            Assert.Equal(55, pixels.GetDouble(0, 0));
            Assert.Equal(99, pixels.GetDouble(4, 4));
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
