/*
 * Holds the AppRunner's command-line switches as parsed by the CommandLineParser library, plus a
 * set of examples that the library's help output renders as usage text.
 */
using CommandLine;
using CommandLine.Text;

namespace QUARONEX.LibGo.Data.AppRunner
{
    public class AppOptions
    {
        /// <summary>
        /// Hidden from the generated option list; the examples pair it with AppName to show help
        /// for one application instead of for the runner itself.
        /// </summary>
        [Option("help", Hidden = true, Default = false)]
        public bool ShowHelp { get; set; }

        [Option("list", Default = false, HelpText = "Lists the available applications.")]
        public bool ListApps { get; set; }
        /// <summary>
        /// Chooses where applications come from, for both listing and running; the examples pass
        /// either a compiled assembly or a C# source file, and those without it list or run the
        /// standard applications.
        /// </summary>
        [Option('f', "from", HelpText = "Path to assembly or source file containing the application.")]
        public string? AppPath { get; set; }
        [Option('r', "run", HelpText = "Name of the application to run.")]
        public string? AppName { get; set; }

        /// <summary>
        /// Read through the Usage attribute when help text is built; each Example is rendered from
        /// its AppOptions instance, and WithUseEqualTokenOnly writes long options in the
        /// --name=value form.
        /// </summary>
        [Usage]
        public static IEnumerable<Example> UsageExamples
        {
            get
            {
                yield return new Example("Showing the AppRunner help", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { ShowHelp = true });
                yield return new Example("Listing the available standard LibGo applications", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { ListApps = true });
                yield return new Example("Listing the applications available from a custom assembly", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { ListApps = true, AppPath = "assembly.dll" });
                yield return new Example("Listing the applications available from a custom source file", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { ListApps = true, AppPath = "source.cs" });
                yield return new Example("Showing the help for the specified application", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { ShowHelp = true, AppName = "AppName" });
                yield return new Example("Running a standard application", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { AppName = "AppName" });
                yield return new Example("Running an application from a custom assembly", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { AppName = "AppName", AppPath = "assembly.dll" });
                yield return new Example("Running an application from a custom source file", UnParserSettings.WithUseEqualTokenOnly(), new AppOptions { AppName = "AppName", AppPath = "source.cs" });
            }
        }
    }
}
