/*
 * Defines the prefix tokens used in saved paths and the startup folder they stand for, and cleans
 * folder paths into the form stored and matched by the settings.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Xml;

public static class SpecialFolders
{
    public const string RelativeFolderPrefix = "[RelativeFolder]";
    public const string StartupFolderPrefix = "[StartupFolder]";

    private static string? _startupFolderPath;
    public static string? StartupFolderPath { 
        get
        {
            // Filled lazily from the program folder on first read; a value set earlier is kept.
            _startupFolderPath ??= MiscHelpers.ProgramFolder;
            return _startupFolderPath;
        }
        set
        {
            _startupFolderPath = GetCleanedFolderPath(value);
        }
    }

    public static string? GetCleanedFolderPath(string? path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        path = FileHelpers.GetFullPath(path);
        // Trailing separators are removed so that matching a folder followed by one separator
        // works: C:\a\b\ becomes C:\a\b.
        while (path.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
               path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            path = path.Substring(0, path.Length - 1);
        }
        return path;
    }
}
