using System;
using System.Diagnostics;
using System.IO;

namespace QUARONEX.LibGo.Helpers.Updater
{
    /// <summary>
    /// Update of a program from a repository that holds its installers as "{appTitle}_{version}.msi"
    /// (a folder) or names them by URL (a web repository), installed by the repository's updater.
    /// </summary>
    public static class UpdaterHelpers
    {
        /// <summary>
        /// The installer of the highest version above currentVersion in the repository folder, or
        /// null when there is none.
        /// </summary>
        public static string FindNewVersion(string repositoryFolder, string appTitle, string currentVersion)
        {
            string newestFile = null;
            string newestVersion = currentVersion;
            foreach (string file in Directory.GetFiles(repositoryFolder, appTitle + "_*.msi"))
            {
                string version = Path.GetFileNameWithoutExtension(file).Substring(appTitle.Length + 1);
                if (StringLogicalComparer.CompareVersionStrings(version, newestVersion) > 0)
                {
                    newestFile = file;
                    newestVersion = version;
                }
            }

            return newestFile;
        }

        /// <summary>
        /// Starts the updater on the installer (both fetched first when they are URLs) and returns
        /// at once; the caller exits so the installer can replace the program's files. The updater
        /// gets the installer, the update's description ("{from}:{to}"), "-silent" when asked, and,
        /// with restartProgram, this program and its arguments to start again afterwards.
        /// </summary>
        public static void UpdateProgram(string updaterFile, bool restartProgram, string updateDescription, string installerFile, string[] programArgs, bool silent)
        {
            var startInfo = new ProcessStartInfo(getLocalFile(updaterFile)) { UseShellExecute = false };
            startInfo.ArgumentList.Add(getLocalFile(installerFile));
            startInfo.ArgumentList.Add(updateDescription);
            if (silent)
            {
                startInfo.ArgumentList.Add("-silent");
            }

            if (restartProgram)
            {
                startInfo.ArgumentList.Add(Environment.ProcessPath);
                foreach (string arg in programArgs)
                {
                    startInfo.ArgumentList.Add(arg);
                }
            }

            Process.Start(startInfo)?.Dispose();
        }

        private static string getLocalFile(string file)
        {
            if (!Uri.TryCreate(file, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                return file;
            }

            string localFile = Path.Combine(Path.GetTempPath(), "Updates", Path.GetFileName(uri.LocalPath));
            Directory.CreateDirectory(Path.GetDirectoryName(localFile));
            using var webClient = WebRequestHelper.CreateWebClient();
            webClient.DownloadFile(uri, localFile);
            return localFile;
        }
    }
}
