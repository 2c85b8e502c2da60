/*
 * Holds the settings passed through XML export and import: a shared resource cache, the folder
 * used to resolve relative paths, and a few flags. A dictionary maps prefix tokens, such as the
 * startup and relative-folder prefixes, to full folder paths. When saving, GetRelativePath swaps
 * those folders for their tokens, and when loading, GetAbsolutePath turns the tokens back into
 * folders, so saved files do not carry machine-specific roots. The copy constructor shares the
 * cache and the prefix dictionary with its source, so a prefix set through either object is seen
 * by both. Packing is off here and both pack methods throw.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Xml;

public class ExportImportSettings
{
    /// <summary>
    /// Copies made by the protected constructor get this same instance, so nested exports through a
    /// copy reuse the same embedded resource ids in a document.
    /// </summary>
    public readonly EmbeddedResourceCache ResourceCache;

    /// <summary>
    /// Maps a prefix token to a cleaned full folder path. It is filled by the constructor and
    /// SetSpecialFolder and read by both path methods.
    /// </summary>
    private readonly Dictionary<string, string> folders = new Dictionary<string, string>();
    public readonly string Folder;
    public WorkingUnitSettings WorkingUnitSettings = default!;

    /// <summary>
    /// Every constructor overwrites this initializer, and the one-argument constructor sets it to
    /// false.
    /// </summary>
    public bool UseSaveEmbeddedId = true;
    public readonly bool ExportSymbolPreviews;

    public virtual bool PackResource => false;

    /// <summary>
    /// Settings with no folder, for XML that only moves between objects in memory.
    /// </summary>
    public ExportImportSettings()
        : this((string)null)
    {
    }

    public ExportImportSettings(string folder)
        : this(folder, false, true)
    {
    }

    public ExportImportSettings(string folder, bool useSaveEmbeddedId, bool exportSymbolPreviews = true)
    {
        UseSaveEmbeddedId = useSaveEmbeddedId;
        ExportSymbolPreviews = exportSymbolPreviews;
        ResourceCache = new EmbeddedResourceCache();
        // StartupFolderPath fills itself from the program folder on first read, so it is null here
        // only when no value was set and that folder is unknown.
        if (SpecialFolders.StartupFolderPath != null)
        {
            folders.Add(SpecialFolders.StartupFolderPrefix, SpecialFolders.StartupFolderPath);
        }

        // Folder receives the cleaned full path, not the argument as given. A null or empty folder
        // leaves Folder null and stores no relative-folder prefix. If cleaning throws, a warning
        // is logged and Folder also stays null.
        try
        {
            folder = SetSpecialFolder(SpecialFolders.RelativeFolderPrefix, folder);
            Folder = folder;
        }
        catch (Exception ex)
        {
            GlobalLog.LogWarning(ex);
        }
    }

    protected ExportImportSettings(ExportImportSettings other)
    {
        UseSaveEmbeddedId = other.UseSaveEmbeddedId;
        ExportSymbolPreviews = other.ExportSymbolPreviews;
        ResourceCache = other.ResourceCache;
        Folder = other.Folder;
        // This is the same dictionary instance, not a copy.
        folders = other.folders;
    }

    /// <summary>
    /// A null or empty folder removes the prefix. Otherwise the prefix maps to the cleaned path,
    /// replacing any earlier value, and that cleaned path is returned.
    /// </summary>
    public string? SetSpecialFolder(string prefix, string? folder)
    {
        folder = SpecialFolders.GetCleanedFolderPath(folder);
        if (folder != null)
        {
            if (!folders.TryAdd(prefix, folder))
            {
                folders[prefix] = folder;
            }
        }
        else
        {
            folders.Remove(prefix);
        }

        return folder;
    }

    public string GetRelativePath(string? path, bool allowRelativePrefixMode = true)
    {
        if (!string.IsNullOrEmpty(path))
        {
            try
            {
                // Only plain paths and file URIs are processed; other absolute URIs such as http
                // links pass through unchanged.
                if (!Uri.TryCreate(path, UriKind.Absolute, out var uri) || uri.IsFile)
                {
                    // Rooted paths are normalized first so that stored folder text can match them;
                    // paths starting with /vsi are left as written.
                    if (Path.IsPathRooted(path) && !path?.StartsWith("/vsi", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        path = FileHelpers.GetFullPath(path!);
                    }

                    if (allowRelativePrefixMode)
                    {
                        // Each stored folder found anywhere in the path, ignoring case, is
                        // replaced by its token. With Folder C:\Proj, the path C:\Proj\tex\a.png
                        // becomes [RelativeFolder]\tex\a.png.
                        foreach (var folder in folders)
                        {
                            if (path?.Contains(folder.Value, StringComparison.InvariantCultureIgnoreCase) == true)
                                path = path.Replace(folder.Value, folder.Key, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                    else
                    {
                        // Without prefixes, Folder is cut off only when a separator follows it. So
                        // C:\Proj\a.png gives a.png, while C:\Proj2\a.png stays whole.
                        if (!string.IsNullOrEmpty(Folder) && path?.StartsWith(Folder, StringComparison.InvariantCultureIgnoreCase) == true &&
                            path.Length > Folder.Length &&
                            (path[Folder.Length] == Path.DirectorySeparatorChar || path[Folder.Length] == Path.AltDirectorySeparatorChar))
                        {
                            path = path.Substring(Folder.Length + 1);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // Null or empty input comes back unchanged. Any exception above leaves the path as it
        // stood at that point.
        return path!;
    }

    public string GetAbsolutePath(string? path, bool resolveWithoutKey = true)
    {
        if (!string.IsNullOrEmpty(path) &&
            !path.StartsWith("www.", StringComparison.InvariantCultureIgnoreCase ))
        {
            try
            {
                if (!Uri.TryCreate(path, UriKind.Absolute, out var uri) || uri.IsFile)
                {
                    if (!Path.IsPathRooted(path))
                    {
                        // Tokens are expanded only in paths that are not rooted. With Folder
                        // C:\Proj, the path [RelativeFolder]\tex\a.png becomes C:\Proj\tex\a.png.
                        bool haveReplaced = false;
                        foreach (var folder in folders)
                        {
                            if (path.Contains(folder.Key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                path = path.Replace(folder.Key, folder.Value, StringComparison.InvariantCultureIgnoreCase);
                                haveReplaced = true;
                            }
                        }

                        // If no token was present, the path is tried under each stored folder in
                        // turn. The first combination that exists as a file or directory is used;
                        // otherwise the path stays relative.
                        if (!haveReplaced && resolveWithoutKey && !Path.GetInvalidPathChars().Any(path.Contains))
                        {
                            foreach(var folder in folders)
                            {
                                try
                                {
                                    string possiblePath = Path.Combine(folder.Value, path);
                                    if (FS.FileExists(possiblePath) || FS.DirectoryExists(possiblePath))
                                    {
                                        path = possiblePath;
                                        haveReplaced = true;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // Rooted results, including expanded ones, are normalized to full paths; /vsi
                    // paths are kept as written.
                    if (Path.IsPathRooted(path) && !path.StartsWith("/vsi", StringComparison.OrdinalIgnoreCase))
                    {
                        path = FileHelpers.GetFullPath(path);
                    }
                }
            }
            catch
            {
            }
        }

        return path!;
    }

    /// <summary>
    /// Method for packaging project. Save to somewhere in temp folder for packaging and return full path to new location
    /// </summary>
    /// <exception cref="NotSupportedException"></exception>
    public virtual string? PackFile(string file, string subDir = "Resources", long? uncompressedSize = null)
    {
        // Only subclasses that support packaging replace this; PackResource is false here as well.
        throw new NotSupportedException();
    }

    public virtual string? PackModel(string modelFilePath, CompressionType compressionType)
    {
        throw new NotSupportedException();
    }
}
