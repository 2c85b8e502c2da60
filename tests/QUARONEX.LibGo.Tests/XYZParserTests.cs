using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// Comma separated points on a 1 m grid (one value marked as no data) read and rasterized at a
// constant cell size of 1: a cell per point, centred on it, holding its value.
public class XYZParserTests
{
    [Fact]
    public void XyzPoints_RasterizedAtConstantCellSize()
    {
        var folder = Directory.CreateTempSubdirectory("xyz");
        try
        {
            var input = Path.Combine(folder.FullName, "points.xyz");
            File.WriteAllLines(input, ["x,y,z", "10,20,1.5", "11,20,2.5", "10,21,3.5", "11,21,-32768", "12,22,4"]);
            var parser = new XYZParser { Zcols = [2], Xcol = 0, Ycol = 1, StartLineNum = 1, useConstantCellSize = true };

            var info = parser.ReadFile(input, out var positions, out var values);
            Assert.Equal(5, positions.Count);
            Assert.Equal((3, 3, new DVector2(9.5, 19.5)), (info.Width, info.Height, info.Origin));

            var output = Path.Combine(folder.FullName, "points.rale");
            parser.process(ProcessInfo.NoDialog, positions, values, info, output, RasterCreationOptions.Optimal);

            using var raster = RasterCreator.OpenRasterFromFile(parser.OutputFile, false);
            using var pixels = raster[0].GetPixels();
            double at(double x, double y) { raster.MapToPixel(new DVector2(x, y), out int px, out int py); return pixels.GetDouble(px, py); }
            Assert.Equal([1.5, 2.5, 3.5, 4], new[] { at(10, 20), at(11, 20), at(10, 21), at(12, 22) });
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void XyzPoints_CellSizeFromRatio_RasterSpansEveryPoint()
    {
        var folder = Directory.CreateTempSubdirectory("xyz");
        try
        {
            // 10 points over 3 x 2 m: 3 x 3 cells, the widened X range asks for 1.5 m cells and Y for 1 m.
            var input = Path.Combine(folder.FullName, "points.xyz");
            File.WriteAllLines(input, ["0,0,1", "1,0,2", "2,0,3", "3,0,4", "0,1,5", "1,1,6", "2,1,7", "3,1,8", "0,2,9", "3,2,10"]);
            var parser = new XYZParser { Zcols = [2], Xcol = 0, Ycol = 1 };

            var info = parser.ReadFile(input, out var positions, out _);
            Assert.Equal((3, 3), (info.Width, info.Height));
            Assert.True(info.Extent.Contains(new Extent(positions.ToArray())), "the raster does not span the points");
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
