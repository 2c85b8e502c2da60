using OSGeo.GDAL;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Scripting.Roslyn;

namespace QUARONEX.Tools.AppRunner;

/// <summary>
/// Runs one LibGo app by name from the command line, e.g. <c>--run RasterCalculator ...</c>, <c>--list</c> or
/// <c>--help</c>, and returns its exit code.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        // the assemblies that hold apps; the GDI quicklook app is left out for the Skia one of the same name
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
        AppParser.TryAddDefaultTypesFromAssembly("QUARONEX.LibGo.Data.Numerics");
        AppParser.TryAddDefaultTypesFromAssembly("QUARONEX.LibGo.Data.Skia");
        AppParser.TryAddDefaultTypesFromAssembly("QUARONEX.LibGo.Processing.Correlator");

        // as the desktop start does: native libraries, scripts (apps given as source with --from), GDAL, numerics
        EnvironmentHelper.AddDefaultNativeLibFolder();
        ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler());
        GDALInitializer.InitializeDefault(null);
        // GDALInitializer looks for no GDAL folder on Linux: as the desktop start takes its GDAL\proj-data, the PROJ data
        // folder (for the geoid grids) is the first of PROJ's own search paths that holds proj.db (Debian: /usr/share/proj)
        if (EnvironmentHelper.IsLinux)
            SpatRefHelpers.SetProjDataFolderPath(Cpl.GetPROJSearchPaths().FirstOrDefault(p => File.Exists(Path.Combine(p, "proj.db"))));
        NumericsInitializer.InitializeDefault();

        using var disposables = new Disposables();
        if (!AppParser.ParseCommandLine(args, true, Console.Out, disposables, out var app))
        {
            // help, list and version were asked for; anything else failed to parse and its help was printed
            return args.Any(a => a is "--help" or "--list" or "--version") ? 0 : -99;
        }

        using var _ = app;
        // the console is GlobalLog's background logger, which the app's log reaches through ProcessInfo: it takes the app's --loglevel
        GlobalLog.SetLogger(new ConsoleLogWriter(app.LogLevel));
        using var processDialog = ProcessInfo.Create(out var processInfo, app.AppName);
        try
        {
            using var result = app.RunBase(processInfo);
            var endMessage = app.FormatEndMessage(result, true);
            if (endMessage != null)
                Console.WriteLine(endMessage);
            return result?.ExitCode ?? 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            return ex is ExceptionWithExitCode withExitCode ? withExitCode.ExitCode : -1;
        }
    }
}
