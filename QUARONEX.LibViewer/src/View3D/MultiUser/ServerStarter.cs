/*
 * Starts the multi-user server as a separate process and keeps track of the last one started.
 * ServerExePath looks for the executable first in the program's dlls folder, then in the program
 * folder, and caches the first match. StartServer turns the options back into a command line,
 * starts the process and keeps it in LastStartedServer. AskToClosePreviouslyStartedServer later
 * uses that process to offer to kill it.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using System;
using System.Diagnostics;
using System.IO;
using QUARONEX.LibViewer;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public static class ServerStarter
    {
        public const string ServerExeName = "QUARONEX.Tools.MultiUserServer.exe";

        public static Process LastStartedServer;

        static string serverExePath;
        public static string ServerExePath
        {
            get
            {
                // Only a found path stays cached; a null result is looked up again on the next
                // get.
                if (serverExePath == null)
                { 
                    serverExePath = Path.Combine(MiscHelpers.ProgramFolder, "dlls", ServerExeName); // normal case       
                    if (!File.Exists(serverExePath))
                    {
                        serverExePath = Path.Combine(MiscHelpers.ProgramFolder, ServerExeName);
                        if (!File.Exists(serverExePath))
                            serverExePath = null;
                    }
                }
                return serverExePath;
            }
        }

        /// <summary>
        /// The file is checked again because a cached path may point to a file that has since been
        /// removed.
        /// </summary>
        public static bool HasServerExe => ServerExePath != null && File.Exists(ServerExePath);

        public static void StartServer(View3DServerOptions options)
        {
            if (!HasServerExe)
                throw new Exception("Server Exe was not found.");

            CommandLine.Parser unParser = CommandLine.Parser.Default;
            // The CommandLine library's FormatCommandLine writes the options back out as an
            // arguments string.
            string arguments = CommandLine.UnParserExtensions.FormatCommandLine(unParser, options);

            LastStartedServer = Process.Start(ServerExePath, arguments);
        }

        public static bool IsRunning(this Process process)
        {
            // GetProcessById throws ArgumentException when no process with that ID is running;
            // reading Id on a process without an ID throws InvalidOperationException.
            try { Process.GetProcessById(process.Id); }
            catch (InvalidOperationException) { return false; }
            catch (ArgumentException) { return false; }
            return true;
        }
    
        public static bool AskToClosePreviouslyStartedServer()
        {
            if (LastStartedServer != null && LastStartedServer.IsRunning())
            {
                MessageBoxExResult yesNo = MessageBoxEx.Show(ResView3DStrings.Question_Close_Server, ResView3DStrings.Multi_User, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question);
                if (yesNo == MessageBoxExResult.Yes)
                {
                    // The process may exit between the check and Kill, so any exception here is
                    // ignored, and the reference is dropped either way.
                    try { if (LastStartedServer.IsRunning()) LastStartedServer.Kill(); }
                    catch { }
                    LastStartedServer = null;
                    return true;
                }
            }
            // Returns false both when no started server is running and when the user answers No.
            return false;
        }
    }
}
