/*
 * Writes two small rasters to disk and runs the RasterCalculator app through AppParser over them
 * with an expression, then checks two output pixels.
 */
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Scripting.Roslyn;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Scripting.Tests;

public class RasterCalculatorAppTests
{
    // Two single-band rasters on one grid, given to the app through AppParser; the expression writes a + 2b per
    // pixel, and -1 where the first input has NoData (which the expression sees as NaN).
    [Fact]
    public void RasterCalculatorApp_ComputesTheExpressionOverTwoInputs()
    {
        // The expression is compiled at run time, so a C# compiler must be registered first.
        ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler());
        // Registers the library's apps so that "RasterCalculator" can be found by name.
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
        var folder = Directory.CreateTempSubdirectory("rastercalc");
        try
        {
            string a = Path.Combine(folder.FullName, "a.rale"), b = Path.Combine(folder.FullName, "b.rale"), output = Path.Combine(folder.FullName, "out.rale");
            // Input a holds 3y + x and input b holds ten times that.
            foreach (var (path, factor) in new[] { (a, 1), (b, 10) })
            {
                using var raster = RasterCreator.CreateRaster(path, new RasterInformation(3, 2, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(0, 0), new DVector2(1, 1), null), RasterCreationOptions.Optimal);
                using var p = raster[0].GetPixels();
                for (int y = 0; y < 2; y++)
                    for (int x = 0; x < 3; x++)
                        p.SetDouble(x, y, factor * (3 * y + x));
                if (factor == 1)
                    p.SetDouble(2, 1, -9999);
            }

            using var disposables = new Disposables();
            var writer = new StringWriter();
            // The expression and band count go between "{config" and "}". On failure the parser's
            // output becomes the assertion message.
            Assert.True(AppParser.ParseCommandLine(["--run", "RasterCalculator", "--inputs", a, b, "--output", output,
                "{config", "--expression", "output[0] = IsNoData(input[0]) ? -1 : input[0] + 2 * input[1];", "--bandCount", "1", "}"], true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = (RasterAppResult)app.RunBase(ProcessInfo.NoDialog))
            using (var pixels = result.Raster.Get()[0].GetPixels())
            {
                // At (1, 1), a = 4 and b = 40, so 4 + 2 * 40 = 84.
                Assert.Equal(21 * 4, pixels.GetDouble(1, 1));
                // At (2, 1), a is NoData, so the expression writes -1.
                Assert.Equal(-1, pixels.GetDouble(2, 1));
            }
        }
        finally
        {
            // Removes the folder and all its rasters even when an assertion fails.
            folder.Delete(true);
        }
    }
}
