using System.Reflection;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

// The console is global: this class runs alone, so that no other test's app logs into the output it reads.
[CollectionDefinition(nameof(AppRunnerConsoleTests), DisableParallelization = true)]
[Collection(nameof(AppRunnerConsoleTests))]
public class AppRunnerConsoleTests
{
    // The AppRunner's own start (its Main) runs Toa as a user runs it: each line of the app's log reaches the console once.
    [Fact]
    public void AppRunner_Toa_WritesEachLogLineOnce()
    {
        GdalTestSetup.EnsureInitialized();
        var folder = Directory.CreateTempSubdirectory("apprunner");
        var console = Console.Out;
        try
        {
            var input = Path.Combine(folder.FullName, "in.tif");
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(4, 4, RasterPixelType.PT_USHORT, null, 1,
                       new DVector2(0, 0), new DVector2(1, 1), null), RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (var i = 0; i < 16; i++)
                    p.SetDouble(i % 4, i / 4, 1000);
            var output = new StringWriter();
            Console.SetOut(output);
            string[] args = ["--run", "Toa", "--input", input, "--output", Path.Combine(folder.FullName, "out.tif"),
                "{config", "--sunElevation", "45", "--gain", "0.01", "--bias", "0", "--solarIR", "1500", "--scaleFactor", "10000", "}"];
            var exitCode = Assembly.Load("QUARONEX.Tools.AppRunner").EntryPoint!.Invoke(null, [args]);

            Assert.True(0.Equals(exitCode), output.ToString());
            Assert.Single(output.ToString().Split('\n'), l => l.Contains("Band '1': SolarIR=1500"));
        }
        finally
        {
            Console.SetOut(console);
            folder.Delete(true);
        }
    }
}
