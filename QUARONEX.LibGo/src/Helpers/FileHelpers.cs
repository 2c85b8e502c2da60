using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// File and folder helpers on local and network paths.
    /// </summary>
    public static partial class FileHelpers
    {
        /// <summary>
        /// Characters that no file name may hold on Windows or Unix.
        /// </summary>
        private static readonly char[] invalidFileNameChars =
            Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).Distinct().ToArray();

        /// <summary>
        /// Makes a valid file name of name (e.g. a layer name): characters that no file name
        /// may hold become '_', and with replaceSpaces spaces do too. "a/b: c" gives "a_b_ c",
        /// or "a_b__c" with replaceSpaces. Null stays null.
        /// </summary>
        public static string? CleanFileName(this string? name, bool replaceSpaces = false)
        {
            if (name == null)
                return null;

            var sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (Array.IndexOf(invalidFileNameChars, c) >= 0 || char.IsControl(c) || (replaceSpaces && c == ' '))
                    sb.Append('_');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public static string GetFullPath(this string path) => Path.GetFullPath(path);

        /// <summary>
        /// The full path, or path itself if it cannot be made full (null, empty or invalid).
        /// </summary>
        public static string GetFullPathSafe(this string path)
        {
            try
            {
                return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>
        /// The folder path ending with a directory separator, e.g. "C:\Data" gives "C:\Data\".
        /// Null or empty is returned unchanged.
        /// </summary>
        public static string FolderNameWithFinalBSlash(this string folder)
        {
            if (string.IsNullOrEmpty(folder) || folder[^1] == '\\' || folder[^1] == '/')
                return folder;
            return folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Whether the file exists, waiting at most timeout milliseconds (a lost network share
        /// would block far longer); a check that takes longer counts as not existing.
        /// </summary>
        public static bool CheckFileExists(string path, int timeout = 1000)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            return checkWithTimeout(() => File.Exists(path), timeout);
        }

        /// <summary>
        /// Whether the folder exists, waiting at most timeout milliseconds.
        /// </summary>
        public static bool CheckDirectoryExists(string path, int timeout = 1000)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            return checkWithTimeout(() => Directory.Exists(path), timeout);
        }

        private static bool checkWithTimeout(Func<bool> check, int timeout)
        {
            var task = Task.Run(check);
            return task.Wait(timeout) && task.Result;
        }

        /// <summary>
        /// Creates the folder and its parents if missing. Null or empty does nothing.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Creates the sub folder name in parent and returns its path.
        /// </summary>
        public static string CreateDirectory(string parent, string name)
        {
            string path = Path.Combine(parent, name);
            CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Like CreateDirectory, but a failure is only logged.
        /// </summary>
        public static void CreateDirectorySafe(string path)
        {
            try
            {
                CreateDirectory(path);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not create directory " + path);
            }
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Deletes the folder with all its content if it exists.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Copies the content of source into target, creating target and its sub folders.
        /// Files and folders whose name is in excludeNames are left out; existing files are
        /// replaced only with overwrite.
        /// </summary>
        public static void copyDirectory(string source, string target, bool overwrite = true, string[] excludeNames = null)
        {
            CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                string name = Path.GetFileName(file);
                if (isExcluded(name, excludeNames))
                    continue;
                string targetFile = Path.Combine(target, name);
                if (overwrite || !File.Exists(targetFile))
                    File.Copy(file, targetFile, overwrite);
            }
            foreach (var dir in Directory.GetDirectories(source))
            {
                string name = Path.GetFileName(dir);
                if (!isExcluded(name, excludeNames))
                    copyDirectory(dir, Path.Combine(target, name), overwrite, excludeNames);
            }
        }

        private static bool isExcluded(string name, string[] excludeNames)
            => excludeNames != null && excludeNames.Contains(name, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The files of folder matching searchPatterns, several patterns separated by ';'
        /// ("*.tif;*.img"); none means all files. Files matching one of excludePatterns are left
        /// out. Each file is listed once, in the order found.
        /// </summary>
        public static string[] GetFiles(string folder, string searchPatterns, string[]? excludePatterns, SearchOption searchOption)
        {
            string[] patterns = MiscHelpers.ParseSearchPatterns(searchPatterns);
            if (patterns == null || patterns.Length == 0)
                patterns = new[] { "*" };

            var excludes = excludePatterns?.Select(p => MiscHelpers.WildCardToRegex(p, System.Text.RegularExpressions.RegexOptions.IgnoreCase)).ToArray();
            var result = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pattern in patterns)
            {
                foreach (var file in Directory.GetFiles(folder, pattern, searchOption))
                {
                    if (excludes != null && excludes.Any(r => r.IsMatch(Path.GetFileName(file))))
                        continue;
                    if (seen.Add(file))
                        result.Add(file);
                }
            }
            return result.ToArray();
        }

        public static string[] GetFiles(string folder, string searchPatterns, SearchOption searchOption = SearchOption.TopDirectoryOnly)
            => GetFiles(folder, searchPatterns, null, searchOption);

        /// <summary>
        /// The files of basePath matching searchPattern, skipping folders that cannot be read.
        /// </summary>
        public static List<string> GetAccessibleFiles(string basePath, string searchPattern, SearchOption searchOption)
            => EnumerateAccessibleFiles(basePath, searchPattern, searchOption).ToList();

        /// <summary>
        /// Like GetAccessibleFiles, found one by one; a missing basePath gives no files.
        /// </summary>
        public static IEnumerable<string> EnumerateAccessibleFiles(string basePath, string searchPattern, SearchOption searchOption)
        {
            if (!Directory.Exists(basePath))
                return Enumerable.Empty<string>();
            var options = new EnumerationOptions
            {
                IgnoreInaccessible = true,
                RecurseSubdirectories = searchOption == SearchOption.AllDirectories,
            };
            return Directory.EnumerateFiles(basePath, searchPattern, options);
        }

        /// <summary>
        /// A path in folder with a random name and the extension (".tmp"), not used by any file;
        /// with bCreateFile an empty file reserves it.
        /// </summary>
        public static string getFreeRandomFilePath(string folder, string extension, bool bCreateFile = true)
        {
            string path;
            do
            {
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + extension);
            } while (File.Exists(path) || Directory.Exists(path));

            if (bCreateFile)
            {
                CreateDirectory(folder);
                using (new FileStream(path, FileMode.CreateNew)) { }
            }
            return path;
        }

        /// <summary>
        /// Whether path lies on a network share: a UNC path ("\\server\share", "//server/share")
        /// or, on Windows, a drive mapped to one.
        /// </summary>
        public static bool PathIsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal))
                return true;
            if (OperatingSystem.IsWindows() && path.Length >= 2 && path[1] == ':')
            {
                try
                {
                    return new DriveInfo(path.Substring(0, 1)).DriveType == DriveType.Network;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The type of the drive path lies on; Unknown if it cannot be told.
        /// </summary>
        public static DriveType GetPathDriveType(string path)
        {
            if (PathIsNetworkPath(path))
                return DriveType.Network;
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(path));
                return string.IsNullOrEmpty(root) ? DriveType.Unknown : new DriveInfo(root).DriveType;
            }
            catch (Exception)
            {
                return DriveType.Unknown;
            }
        }

        /// <summary>
        /// On Windows a path on a mapped network drive becomes its UNC path ("Z:\Logs" gives
        /// "\\server\share\Logs"); any other path is returned unchanged.
        /// </summary>
        public static string GetUNCPath(string path)
        {
            if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
                return path;

            var sb = new StringBuilder(512);
            int size = sb.Capacity;
            if (WNetGetConnection(path.Substring(0, 2), sb, ref size) != 0)
                return path;
            return sb.ToString().TrimEnd('\\') + path.Substring(2);
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
    }
}
