/*
 * Drives AppParser.ParseCommandLine with the library's apps registered and checks what it prints
 * and returns. It covers listing the apps, a missing required option, a multi-value option, and an
 * unknown app name.
 */
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

public class AppParserTests
{
    /// <summary>
    /// Runs before each test, so the apps are registered before any command line is parsed.
    /// </summary>
    public AppParserTests()
    {
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
    }

    /// <summary>
    /// Parses the arguments and returns whether an app was produced together with everything
    /// printed, disposing that app straight away.
    /// </summary>
    private static (bool Parsed, string Output) parse(params string[] args)
    {
        var writer = new StringWriter();
        using var disposables = new Disposables();
        var parsed = AppParser.ParseCommandLine(args, true, writer, disposables, out var app);
        app?.Dispose();
        return (parsed, writer.ToString());
    }

    [Fact]
    public void ListNamesTheApps()
    {
        var (parsed, output) = parse("--list");

        // Listing prints the apps and produces no app, so the result is false.
        Assert.False(parsed);
        Assert.Contains("The following apps are available:", output);
        Assert.Contains("SetToValue", output);
    }

    [Fact]
    public void MissingRequiredOptionPrintsTheAppHelp()
    {
        // Every option but the required --input is given.
        var (parsed, output) = parse("--run", "SetToValue", "--output", "out.tif", "--polygons", "p.shp", "--value", "1");

        Assert.False(parsed);
        Assert.Contains("Required option 'input' is missing.", output);
        Assert.Contains("The path to the raster file to be processed.", output);
    }

    [Fact]
    public void ListOptionReachesTheApp()
    {
        var writer = new StringWriter();
        using var disposables = new Disposables();
        // Both values after --pyramidFactors are collected into the app's array.
        var parsed = AppParser.ParseCommandLine(["--run", "CreatePyramidsAndStats", "--input", "in.tif", "--pyramidFactors", "2", "4"], false, writer, disposables, out var app);
        using (app)
        {
            Assert.True(parsed, writer.ToString());
            Assert.Equal([2, 4], ((CreatePyramidsAndStatsApp)app).PyramidFactors!);
        }
    }

    [Fact]
    public void UnknownAppIsReported()
    {
        var (parsed, output) = parse("--run", "NoSuchApp");

        Assert.False(parsed);
        Assert.Contains("The requested app 'NoSuchApp' was not found.", output);
    }
}
