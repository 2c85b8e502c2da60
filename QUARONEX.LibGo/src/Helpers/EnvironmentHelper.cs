using System;
using System.IO;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Operating system and process environment of the running program.
    /// </summary>
    public static class EnvironmentHelper
    {
        public static bool IsLinux => OperatingSystem.IsLinux();

        /// <summary>
        /// Sets an environment variable of the process so that native libraries (GDAL, PROJ)
        /// read it too: on Unix the managed environment is a copy, so libc's is set as well.
        /// </summary>
        public static void SetEnvVar(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
            if (!OperatingSystem.IsWindows())
            {
                if (value == null)
                    unsetenv(name);
                else
                    setenv(name, value, 1);
            }
        }

        /// <summary>
        /// Puts the program's native library folder for the running architecture
        /// (e.g. "x64" or "arm64" beside the program) in front of PATH, so native libraries
        /// placed there are found before others. Nothing happens if the folder does not exist.
        /// </summary>
        public static void AddDefaultNativeLibFolder()
        {
            string folder = Path.Combine(MiscHelpers.ProgramFolder, RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant());
            if (!Directory.Exists(folder))
                return;

            string path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            foreach (var p in path.Split(Path.PathSeparator))
            {
                if (string.Equals(p.TrimEnd(Path.DirectorySeparatorChar), folder, StringComparison.OrdinalIgnoreCase))
                    return;
            }
            SetEnvVar("PATH", folder + Path.PathSeparator + path);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int setenv([MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string value, int overwrite);

        [DllImport("libc", SetLastError = true)]
        private static extern int unsetenv([MarshalAs(UnmanagedType.LPUTF8Str)] string name);
    }
}
