using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class PanSharpeningTests
{
    [Fact]
    public void BroveyOutputFollowsPanStripes()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string pan = Path.Combine(dir, "pan.rale"), ms = Path.Combine(dir, "ms.rale"), output = Path.Combine(dir, "out.rale");
        // ms: 4 x 4 cells of 4, bands rising to the right and downwards, shifted half a pan pixel (the PXT pattern);
        // pan: 16 x 16 cells of 1, the mean of the bands plus stripes of -20 and +20 one pixel wide
        using (var r = RasterCreator.CreateRaster(pan, new RasterInformation(16, 16, RasterPixelType.PT_FLOAT, -1, 1, new DVector2(0, 0), new DVector2(1, 1), null)))
        using (var p = r[0].GetPixels())
            for (int y = 0; y < 16; y++)
                for (int x = 0; x < 16; x++)
                    p.SetDouble(x, y, 150 + 5 * (x / 4) + 5 * (y / 4) + 40 * (x % 2) - 20);
        using (var r = RasterCreator.CreateRaster(ms, new RasterInformation(4, 4, RasterPixelType.PT_FLOAT, -1, 2, new DVector2(0.5, -0.5), new DVector2(4, 4), null)))
            for (int b = 0; b < 2; b++)
            {
                using var p = r[b].GetPixels();
                for (int y = 0; y < 4; y++)
                    for (int x = 0; x < 4; x++)
                        p.SetDouble(x, y, b == 0 ? 100 + 10 * x : 200 + 10 * y);
            }

        AppParser.AddDefaultTypesFromAssembly(typeof(PanSharpening.PanSharpeningApp).Assembly);
        using var disposables = new Disposables();
        var writer = new StringWriter();
        Assert.True(AppParser.ParseCommandLine(["--run", "PanSharpening", "--inputpan", pan, "--inputms", ms, "--output", output,
            "{BT", "--upscalingmode", "Poly23", "}"], false, writer, disposables, out var app), writer.ToString());
        using (app)
        using (app.RunBase(ProcessInfo.NoDialog))
        {
        }

        using var result = RasterCreator.OpenRasterFromFile(output, false);
        Assert.Equal((16, 16, 2), (result.Width, result.Height, result.BandCount));
        for (int b = 0; b < 2; b++)
        {
            using var p = result[b].GetPixels();
            // a bright stripe comes out brighter than the dark one beside it, around the ms value there
            Assert.InRange(p.GetDouble(7, 8) / p.GetDouble(6, 8), 1.08, 1.3);
            double expected = b == 0 ? 110 : 214;
            Assert.InRange((p.GetDouble(6, 8) + p.GetDouble(7, 8)) / 2, 0.92 * expected, 1.08 * expected);
        }
    }
}
