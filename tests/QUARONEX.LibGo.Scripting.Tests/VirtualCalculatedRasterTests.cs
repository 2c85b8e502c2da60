/*
 * Writes two small rasters, saves a calculator definition over them as a .vcrf file, reopens it as
 * a raster whose pixels are computed on read, and checks two of those pixels.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Scripting.Roslyn;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Scripting.Tests;

public class VirtualCalculatedRasterTests
{
    // A calculator definition over two raster files, saved as .vcrf and opened as a raster that computes its pixels
    // when read; the expression names the inputs by their parameter names.
    [Fact]
    public void SavedCalculatorDefinition_IsReadAsComputedRaster()
    {
        ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler());
        var folder = Directory.CreateTempSubdirectory("vcrf");
        try
        {
            var parameters = new List<RasterCalculatorParameter>();
            // Raster a holds 3y + x and raster b holds ten times that.
            foreach (var (name, factor) in new[] { ("a", 1), ("b", 10) })
            {
                string path = Path.Combine(folder.FullName, name + ".rale");
                using (var raster = RasterCreator.CreateRaster(path, new RasterInformation(3, 2, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(0, 0), new DVector2(1, 1), null)))
                using (var p = raster[0].GetPixels())
                    for (int y = 0; y < 2; y++)
                        for (int x = 0; x < 3; x++)
                            p.SetDouble(x, y, factor * (3 * y + x));
                // The ParameterName is the name the expression uses for this input.
                parameters.Add(new RasterCalculatorParameter { FilePath = path, BandIndex = 0, ResamplingType = ResamplingTypes.NearestNeighbor, ParameterName = name });
            }
            var creator = new RasterCalculatorCreator();
            creator.Expressions.Add(new RasterCalculatorExpression(null, "output = a + 2 * b;", parameters, false, 1, true));
            // Save returns the path of the written definition, which is then opened.
            string vcrf = creator.Save(Path.Combine(folder.FullName, "sum.vcrf"));

            // Reading the pixels evaluates the expression over the input files.
            using var computed = CalculatorRasterReader.OpenFromFilePath(vcrf, null).GetRaster(true);
            using var pixels = computed[0].GetPixels();
            // At (1, 1), a = 4 and b = 40, so 4 + 2 * 40 = 84.
            Assert.Equal(21 * 4, pixels.GetDouble(1, 1));
            // At (0, 0) both inputs are 0.
            Assert.Equal(0, pixels.GetDouble(0, 0));
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
