/*
 * Sends file-system operations to a handler chosen by path style from an array of providers sorted
 * by priority, so callers use one static API whatever kind of path they hold. Each operation first
 * calls GetHandler, which asks the providers in ascending Priority order and takes the first
 * non-null handler. AddProvider replaces that array with a new sorted copy. On top of these calls
 * the class adds pattern-filtered listing, copy fallbacks and free-name lookup. It also finds or
 * deletes the companion files that sit beside raster images and shapefiles.
 */
using QUARONEX.LibGo.Threading;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Helpers;

public static class FS
{
    /// <summary>
    ///  Returns all file infos filtered with searchString
    /// </summary>
    /// <param name="path">base path for search</param>
    /// <param name="searchString">semicolon list of search patterns. File or folder name must match with one of these patterns. Patterns prefixed with "&lt;&gt;" are excludes</param>
    /// <param name="recursive">search is recursive if true</param>
    /// <returns></returns>
    public static (string path, bool isFolder)[] GetEntriesEx(string path, string? searchString, bool recursive, bool skipHidden = false)
    {
        // True maps to Recursive and false maps to NonRecursive, never to RecursiveMode.Default.
        return GetEntriesEx(path, searchString, recursive ? RecursiveMode.Recursive : RecursiveMode.NonRecursive, skipHidden);
    }

    /// <summary>
    ///  Returns all file infos filtered with searchString
    /// </summary>
    /// <param name="path">base path for search</param>
    /// <param name="searchString">semicolon list of search patterns. File or folder name must match with one of these patterns. Patterns prefixed with "&lt;&gt;" are excludes</param>
    /// <param name="recursive">search is recursive if true</param>
    /// <returns></returns>
    public static (string path, bool isFolder)[] GetEntriesEx(string path, string? searchString, RecursiveMode recursive, bool skipHidden = false)
    {
        string[]? searchPatterns = MiscHelpers.ParseSearchPatterns(searchString);

        // A null or empty search string falls back to the single include pattern "*.*".
        if(searchPatterns == null || searchPatterns.Length == 0)
            searchPatterns = new[] { "*.*" };

        path.IsPathRooted(out _, out _, out PathStyle pathStyle);

        List<Regex> includeList = searchPatterns.Where(s => !s.StartsWith("<>")).Select(s => MiscHelpers.WildCardToRegex("*/" + s, RegexOptions.IgnoreCase)).ToList();
        // Excludes lose their "<>" prefix and are tested as substrings with ContainsNoCase, not as
        // wildcards; "<>tmp" drops any file whose full path contains "tmp".
        List<string> excludeList = searchPatterns.Where(s => s.StartsWith("<>")).Select(s => s.Substring(2)).ToList();

        // Folders always pass. A file is kept only when no exclude hits and at least one include
        // regex matches, so a search string made only of excludes such as "<>tmp" leaves an empty
        // include list and returns no files at all.
        return GetEntries(path, recursive, skipHidden)
            .Where(f => f.isFolder || (excludeList.Any(f.path.ContainsNoCase) == false && includeList.Any(r => r.IsMatch(f.path))))
            .ToArray();
    }

    public static bool IsExistingNormalDirectory(string path)
    {
        if(string.IsNullOrEmpty(path))
            return false;
        // A directory counts as normal only when its path style is one the local provider accepts
        // on the current OS; only then is Directory.Exists asked.
        path.IsPathRooted(out _, out _, out PathStyle pathStyle);
        return NormalFileSystemHandlerProvider.SupportsPathStyle(pathStyle) && Directory.Exists(path);
    }

    public static bool IsExistingNormalFile(string path)
    {
        if(string.IsNullOrEmpty(path))
            return false;
        path.IsPathRooted(out _, out _, out PathStyle pathStyle);
        return NormalFileSystemHandlerProvider.SupportsPathStyle(pathStyle) && File.Exists(path);
    }

    /// <summary>
    /// Any exception while finding or checking the parent is swallowed, so the caller gets null
    /// rather than an error.
    /// </summary>
    public static string? GetParentPathIfExistingNormalDirectory(string path)
    {
        try
        {
            string parent = PathEx.GetParentPath(path);
            if(IsExistingNormalDirectory(parent))
                return parent;
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    /// checks whether given path is a file inside archive.
    /// A path to a file in an existing folder or with no extension is considered as non-archived file.
    /// </summary>
    /// <param name="path">file path</param>
    /// <param name="archivePath">file path to archive containing the file. Null if not an archive.</param>
    /// <param name="innerPath">if returns true, the inner path of the file path within archive</param>
    /// <returns>True if path points to a file inside a supported archive</returns>
    public static bool TryDetermineExistingArchivePath(string path, out string? archivePath, out string? innerPath)
    {
        // Walks up from the path until an existing file is found. For "C:/d/a.zip/x/y.txt" with
        // a.zip a file: innerPath becomes "y.txt", then "x/y.txt", and the walk returns true with
        // archivePath "C:/d/a.zip".
        if(!string.IsNullOrEmpty(path))
        {
            try
            {
                path = path.NormalizeRooted();
                // find existing file that could be an archive file
                archivePath = path;
                innerPath = null;
                do
                {
                    // Any existing file ends the search with true, including the input path
                    // itself, in which case innerPath stays null; the file's format is not checked
                    // here.
                    if(File.Exists(archivePath))
                        return true;
                    // This early false leaves archivePath at the directory that was found and
                    // innerPath at the part walked so far, unlike the reset at the end.
                    if(Directory.Exists(archivePath))
                        return false; // if this is a directory, it cannot be an archive file!
                    // archive path doesn't exist - keep path part to inner path and try again
                    innerPath = string.IsNullOrEmpty(innerPath) ? PathEx.GetFileName(archivePath) : PathEx.GetFileName(archivePath) + "/" + innerPath;
                    archivePath = PathEx.GetParentPath(archivePath);
                    // until no archive path found
                } while(!string.IsNullOrEmpty(archivePath));
            }
            catch
            {
                // ignored
            }
        }
        // Reached when the walk runs out of parents, the path is empty, or an exception was
        // swallowed; both outputs are cleared.
        archivePath = null;
        innerPath = null;
        return false;
    }

    /// <summary>
    /// Copy-on-write: a new list is built and the array field is swapped once, so a GetHandler loop
    /// already running keeps iterating its old array. A null provider is ignored.
    /// </summary>
    public static void AddProvider(IFileSystemHandlerProvider provider)
    {
        if(provider != null)
        {
            Type type = provider.GetType();
            List<IFileSystemHandlerProvider> list = new List<IFileSystemHandlerProvider>(providers);

            // update same type if present
            bool added = false;
            for(int i = 0; i < list.Count; i++)
            {
                // Providers are matched by exact runtime type; a second instance of the same type
                // replaces the first at its old slot before sorting.
                if(list[i].GetType() == type)
                {
                    list[i] = provider;
                    added = true;
                    break;
                }
            }
            if(!added)
                list.Add(provider);

            // sort by priority
            list.Sort(CompareProviderPriority);
            providers = list.ToArray();
        }
    }

    private static int CompareProviderPriority(IFileSystemHandlerProvider a, IFileSystemHandlerProvider b)
    {
        return a.Priority.CompareTo(b.Priority);
    }

    /// <summary>
    /// Throws NotSupportedException both for a null or empty path and when every provider returns
    /// null.
    /// </summary>
    public static IFileSystemHandler GetHandler(string path)
    {
        if(!string.IsNullOrEmpty(path))
        {
            path.IsPathRooted(out _, out _, out PathStyle pathStyle);
            foreach(var p in providers)
            {
                var handler = p.TryGetHandler(path, pathStyle);
                if(handler != null)
                    return handler;
            }
        }
        throw new NotSupportedException("No FileSystemHandler registered for the path '" + path + "'");
    }

    public static bool DirectoryExists(string path)
    {
        var h = GetHandler(path);
        return h.DirectoryExists(path);
    }

    public static bool DirectoryExistsEx(string path, int timeout)
    {
        // The existence check runs through RunTaskWithTimeout with the given timeout; what happens
        // when the timeout expires is decided by that helper.
        return RunTaskWithTimeout.Run(() => DirectoryExists(path), timeout);
    }

    public static bool FileExists(string path)
    {
        return GetHandler(path).FileExists(path);
    }

    public static bool FileExistsEx(string filePath, int timeout)
    {
        return RunTaskWithTimeout.Run(() => FileExists(filePath), timeout);
    }

    public static (string path, bool isFolder)[] GetEntries(string path, bool recursive, bool skipHidden=false)
    {
        return GetEntries(path, recursive ? RecursiveMode.Recursive : RecursiveMode.NonRecursive, skipHidden);
    }

    public static (string path, bool isFolder)[] GetEntries(string path, RecursiveMode recursive, bool skipHidden=false)
    {
        var h = GetHandler(path);
        return h.GetEntries(path, recursive, skipHidden);
    }

    public static string[] GetFiles(string path, bool skipHidden=false)
    {
        return GetHandler(path).GetFiles(path, skipHidden);
    }

    public static string[] GetDirectories(string path, bool skipHidden = false)
    {
        return GetHandler(path).GetDirectories(path, skipHidden);
    }

    public static string[] GetFilesEx(string path, string searchString, bool recursive, bool skipHidden=false)
    {
        return GetFilesEx(path, searchString, recursive ? RecursiveMode.Recursive : RecursiveMode.NonRecursive, skipHidden);
    }

    public static string[] GetFilesEx(string path, string searchString, RecursiveMode recursive = RecursiveMode.Default, bool skipHidden=false)
    {
        // Pattern filtering is done first, then folders are removed, leaving only file paths.
        return GetEntriesEx(path, searchString, recursive, skipHidden).Where(f => !f.isFolder).Select(f => f.path).ToArray();
    }

    public static long GetFileSize(string path)
    {
        return GetHandler(path).GetFileSize(path);
    }

    /// <summary>
    /// Any failure, including a path no provider handles, yields 0, so an empty file and a missing
    /// one look the same.
    /// </summary>
    public static long GetFileSizeSafe(this string path)
    {
        try
        {
            return GetHandler(path).GetFileSize(path);
        }
        catch
        {
            return 0;
        }
    }

    public static IStreamHandler OpenFile(string path)
    {
        return GetHandler(path).OpenFile(path);
    }

    public static string ReadAllText(string path)
    {
        using(var s = OpenFile(path))
        using(var sr = new StreamReader(s.Stream, leaveOpen: true))
        {
            return sr.ReadToEnd();
        }
    }

    public static IStreamHandler CreateFile(string path)
    {
        return GetHandler(path).CreateFile(path);
    }

    public static void WriteAllText(string path, string text)
    {
        using(var s = CreateFile(path))
        using(var sw = new StreamWriter(s.Stream, leaveOpen: true))
        {
            sw.Write(text);
        }
    }

    public static void DeleteFile(string path)
    {
        GetHandler(path).DeleteFile(path);
    }

    public static void DeleteFileIfExists(string path)
    {
        GetHandler(path).DeleteFileIfExists(path);
    }

    public static void CreateDirectory(string path)
    {
        GetHandler(path).CreateDirectory(path);
    }

    public static void DeleteDirectory(string path, bool recursive)
    {
        GetHandler(path).DeleteDirectory(path, recursive);
    }

    public static void CopyDirectory(string sourcePath, string targetPath)
    {
        // The handler is chosen by the target path only, even if the source belongs to another
        // provider.
        GetHandler(targetPath).CopyDirectory(sourcePath, targetPath);
    }

    /// <summary>
    /// Copies entry by entry through OpenFile and CreateFile, so source and target may be served by
    /// different handlers.
    /// </summary>
    public static void CopyDirectoryFallback(string sourcePath, string targetPath)
    {
        // Both paths are normalized so that each entry path starts with sourcePath. Then
        // Substring(sourcePath.Length+1) strips the prefix and its separator: "C:/src/a/b.txt"
        // becomes "a/b.txt" and maps to "C:/dst/a/b.txt".
        sourcePath = sourcePath.NormalizeRooted();
        targetPath = targetPath.NormalizeRooted();
        var entriesToCopy = GetEntries(sourcePath, true);
        CreateDirectory(targetPath);
        foreach (var e in entriesToCopy)
        {
            var sourcePathItem = e.path;
            var fileIsFolder = e.isFolder;
            var pathString = PathEx.Combine(targetPath, sourcePathItem.Substring(sourcePath.Length+1));
            if (fileIsFolder)
                CreateDirectory(pathString);
            else
            {
                using var s = OpenFile(sourcePathItem);
                using var t = CreateFile(pathString);
                s.Stream.CopyTo(t.Stream);
            }
        }
    }

    public static void CopyFile(string sourcePath, string targetPath, bool overwrite)
    {
        // Existence is checked before anything is opened; with overwrite true the target is simply
        // passed to CreateFile.
        if(!overwrite && FileExists(targetPath))
            throw new Exception("File '" + targetPath + "' already exists.");

        // simply copy file content
        using IStreamHandler streamRead = OpenFile(sourcePath);
        using IStreamHandler streamWrite = CreateFile(targetPath);
        streamRead.Stream.CopyTo(streamWrite.Stream);
    }

    public static string GetFreeFilePath(string folder, string fileName, string extension, bool createFolder=false)
    {
        string name = PathEx.Combine(folder, fileName + extension);
        // A name taken by either a file or a folder counts as used; MiscHelpers.nextName changes
        // fileName in place until a free combination turns up.
        while(FileExists(name) || DirectoryExists(name))
        {
            MiscHelpers.nextName(ref fileName, 2);
            name = PathEx.Combine(folder, fileName + extension);
        }
        // The folder is created only after a free name is chosen, and only when createFolder is
        // set.
        if(createFolder)
        {
            if(!DirectoryExists(folder))
                CreateDirectory(folder);
        }
        return name;
    }

    public static void DeleteRasterFiles(string filePath)
    {
        if(string.IsNullOrEmpty(filePath))
            return;
        string folder = PathEx.GetParentPath(filePath);
        string basename = PathEx.GetFileNameWithoutExtension(filePath);
        string extension = PathEx.GetExtension(filePath);
        DeleteRasterFiles(folder, basename, extension);
    }

    public static void DeleteRasterFiles(string folder, string basename, string ext)
    {
        // GetRasterFiles is consumed lazily, so the world, stats and pyramid files are checked one
        // by one and deleted as they turn up.
        foreach(var f in GetRasterFiles(folder, basename, ext))
            DeleteFile(f);
    }


    public static IEnumerable<string> GetRasterPyramidFiles(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        string basename = PathEx.GetFileNameWithoutExtension(filePath);
        string extension = PathEx.GetExtension(filePath);
        return GetRasterPyramidFiles(folder, basename, extension);
    }

    public static IEnumerable<string> GetRasterPyramidFiles(string folder, string basename, string ext)
    {
        // Each suffix is tried both after the bare name and after name plus extension: for "a.tif"
        // it tests "a.rrd" and "a.tif.rrd".
        foreach(string s in new string[] { ".rrd", ".rde", ".ovr", ext + ".rrd", ext + ".rde", ext + ".ovr" })
        {
            string n = PathEx.Combine(folder, basename + s);
            if(FileExists(n))
                yield return n;
        }
    }

    public static IEnumerable<string> GetRasterStatsFiles(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        string basename = PathEx.GetFileNameWithoutExtension(filePath);
        string extension = PathEx.GetExtension(filePath);
        return GetRasterStatsFiles(folder, basename, extension);
    }

    public static IEnumerable<string> GetRasterStatsFiles(string folder, string basename, string ext)
    {
        // For "a.tif" this tests names such as "a.aux", "a.aux.xml", "a.tif.xml" and
        // "a.tif.bstats.bin", and yields only those that exist.
        foreach(string s in new string[] { ".aux", ".aux.xml", ext + ".xml", ext + ".aux", ext + ".aux.xml", ext + ".info.xml", ext + ".bstats.bin" })
        {
            string n = PathEx.Combine(folder, basename + s);
            if(FileExists(n))
                yield return n;
        }
    }

    public static IEnumerable<string> GetRasterWorldFiles(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        string basename = PathEx.GetFileNameWithoutExtension(filePath);
        string extension = PathEx.GetExtension(filePath);
        return GetRasterWorldFiles(folder, basename, extension);
    }

    public static IEnumerable<string> GetRasterWorldFiles(string folder, string basename, string ext)
    {
        // World files are tried by fixed extension plus "<ext>.wld"; for "a.tif" that means
        // "a.tfw", "a.jgw", "a.pgw", "a.wld" and "a.tif.wld".
        foreach(string s in new string[] { ".tfw", ".jgw", ".pgw", ".wld", ext + ".wld" })
        {
            string n = PathEx.Combine(folder, basename + s);
            if(FileExists(n))
                yield return n;
        }
    }

    public static IEnumerable<string> GetRasterFiles(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        string basename = PathEx.GetFileNameWithoutExtension(filePath);
        string extension = PathEx.GetExtension(filePath);
        return GetRasterFiles(folder, basename, extension);
    }


    public static IEnumerable<string> GetRasterFiles(string folder, string basename, string ext)
    {
        List<string> list = new List<string>();
        string name = PathEx.Combine(folder, basename + ext);
        if(FileExists(name))
            list.Add(name);
        // Only for a .img extension, in any case, is the companion basename.ige added after the
        // main file.
        if(string.Equals(".img", ext, StringComparison.InvariantCultureIgnoreCase))
        {
            name = PathEx.Combine(folder, basename + ".ige");
            if(FileExists(name))
                list.Add(name);
        }
        // Results come in the order main file, .ige, world, stats and pyramid files. Only the
        // first list is built eagerly; the rest check existence while being enumerated.
        return list.Concat(GetRasterWorldFiles(folder, basename, ext)).Concat(GetRasterStatsFiles(folder, basename, ext)).Concat(GetRasterPyramidFiles(folder, basename, ext));
    }

    /// <summary>
    /// Companion extensions that make up one shapefile set, shared by the delete and listing
    /// methods.
    /// </summary>
    public static readonly string[]
        ShapeFileExtensions = { ".shp", ".shx", ".dbf", ".sbn", ".sbx", ".prj", ".idm", ".ind", ".qix", ".cpg", ".shp.xml", ".fix" };

    public static void DeleteShapeFile(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        // Only .shp or .dbf is stripped. Any other path keeps its full file name as basename, so
        // "roads.shx" yields names like "roads.shx.shp".
        string basename = filePath.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)
                          || filePath.EndsWith(".dbf", StringComparison.InvariantCultureIgnoreCase)
            ? PathEx.GetFileNameWithoutExtension(filePath)
            : PathEx.GetFileName(filePath);
        DeleteShapeFile(folder, basename);

        // The given path itself is deleted as well, which covers inputs whose name was not reduced
        // to a basename.
        DeleteFileIfExists(filePath);
    }

    public static void DeleteShapeFile(string folder, string basename)
    {
        // The .ed.lock files are deleted first, then each extension in ShapeFileExtensions;
        // DeleteFileIfExists skips absent files without error.
        DeleteFileIfExists(PathEx.Combine(folder, basename + ".shp.ed.lock"));
        DeleteFileIfExists(PathEx.Combine(folder, basename + ".dbf.ed.lock"));
        foreach(var ext in ShapeFileExtensions)
            DeleteFileIfExists(PathEx.Combine(folder, basename + ext));
    }


    public static List<string> GetShapeFileFiles(string filePath)
    {
        string folder = PathEx.GetParentPath(filePath);
        // Unlike DeleteShapeFile, only .shp is stripped here; a .dbf path is kept whole as the
        // basename.
        string basename = filePath.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)
            ? PathEx.GetFileNameWithoutExtension(filePath)
            : PathEx.GetFileName(filePath);
        return GetShapeFileFiles(folder, basename);
    }

    public static List<string> GetShapeFileFiles(string folder, string basename)
    {
        List<string> list = new List<string>();
        foreach(var ext in ShapeFileExtensions)
        {
            string fullName = PathEx.Combine(folder, basename + ext);
            if(FileExists(fullName))
                list.Add(fullName);
        }
        return list;
    }

    /// <summary>
    /// The initial array keeps this declaration order; it is only sorted by Priority once
    /// AddProvider is first called.
    /// </summary>
    static IFileSystemHandlerProvider[] providers = new IFileSystemHandlerProvider[] { new NormalFileSystemHandlerProvider(), new WebFileSystemHandlerProvider() };
}
