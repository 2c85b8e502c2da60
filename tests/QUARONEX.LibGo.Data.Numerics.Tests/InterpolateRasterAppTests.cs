/*
 * Runs InterpolateRasterApp directly on points loaded from a semicolon-separated CSV. It uses IDW
 * with heights from column H and checks the raster size and that a cell near each half takes
 * roughly that half's height.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class InterpolateRasterAppTests
{
    [Fact]
    public void IdwRasterTakesHeightsFromColumn()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string csv = Path.Combine(dir, "points.csv");
        // heights 10 on the left half, 30 on the right half of a 0..100 square
        File.WriteAllText(csv, "X;Y;H\n0;0;10\n0;100;10\n40;50;10\n60;50;30\n100;0;30\n100;100;30\n");
        // Column types are given so the loader reads X, Y and H as double.
        var columns = new Dictionary<string, Type> { ["X"] = typeof(double), ["Y"] = typeof(double), ["H"] = typeof(double) };
        using var points = new EventualFeatures(new CsvFeatureTableLoader(csv, ColumnSeparatorString.Semicolon, ".", "X", "Y", "", columns, null));
        // A cell size of 10 over the 0 to 100 point extent gives the 10 × 10 raster checked below.
        using var app = new InterpolateRasterApp
        {
            OutputRasterPath = Path.Combine(dir, "out.rale"), Points = points, HeightColumn = "H", CellSize = 10,
            InterpolationMethod = InterpolationMethod.IDW, GroupPointCount = 2,
        };

        using var raster = app.Run(ProcessInfo.NoDialog).Raster.Get();

        Assert.Equal((10, 10), (raster.Width, raster.Height));
        using var pixels = raster[0].GetPixels();
        var left = raster.MapToPixel(new DVector2(5, 50));
        var right = raster.MapToPixel(new DVector2(95, 50));
        // (5, 50) is 35 from the height-10 point (40, 50) but 55 from the height-30 point (60,
        // 50), so distance weighting keeps it near 10. The ranges leave room for some weight from
        // the other half.
        Assert.InRange(pixels.GetDouble(left.X, left.Y), 10, 16);
        Assert.InRange(pixels.GetDouble(right.X, right.Y), 24, 30);
    }
}
