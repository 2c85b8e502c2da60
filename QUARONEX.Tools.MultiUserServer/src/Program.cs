using System;
using CommandLine;
using QUARONEX.LibGo.MultiUser;

namespace QUARONEX.Tools.MultiUserServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            using (var parser = new Parser(with =>
            {
                // Unknown arguments fail parsing, so a mistyped option prints help instead of
                // starting the server.
                with.IgnoreUnknownArguments = false;
                with.CaseSensitive = false;
                with.CaseInsensitiveEnumValues = true;
            }))
            {
                var options = parser.ParseArguments<View3DServerOptions>(args);

                if (options is Parsed<View3DServerOptions> parsedOptions)
                    try
                    {
                        // Create the view data server instance...
                        using (var server = new View3DServer(parsedOptions.Value))
                        {
                            Console.WriteLine();
                            Console.WriteLine("Press any key to close the server.");
                            Console.WriteLine();

                            // The loop only checks for a pressed key, so the server runs until
                            // input arrives and then leaves the using block, which disposes the
                            // server. Without a console to read (input redirected, as when started
                            // in the background) it runs until the process is stopped.
                            while (Console.IsInputRedirected || !Console.KeyAvailable)
                            {
                                server.PollEvents();
                                // Sleeping between polls keeps the loop from spinning a core;
                                // events are handled once per interval, so a client waits up to
                                // UpdateTime before its event is seen.
                                System.Threading.Thread.Sleep(server.UpdateTime);
                            }
                        }
                    }
                    finally
                    {
                        // dispose the view data stack - if in use...
                        parsedOptions.DisposableOptions.ForEach(d => d.Dispose());
                    }
                else
                {
                    Console.WriteLine(
                        CommandLine.Text.HelpText.AutoBuild((NotParsed<View3DServerOptions>) options));
                }
            }
        }
    }
}
