/*
 * Indexes files by file name for exact-name or wildcard lookup. Names are keyed
 * case-insensitively, and only when two names collide that way is a second, case-sensitive index
 * built, which lookups then prefer.
 */
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Helpers;

public class DirectoryFiles
{
    private readonly Dictionary<string, string> _filesDict;
    private readonly Dictionary<string, string>? _filesDictCaseSensitive;

    public DirectoryFiles(string[] filePaths)
    {
        _filesDict = new Dictionary<string, string>(
            filePaths.Length,
            StringComparer.OrdinalIgnoreCase
            );

        var dupe = false;
        foreach (var path in filePaths)
        {
            var name = PathEx.GetFileName(path)!; // Should always be a file name.
            // On a collision the first path stays here; a name differing only in case survives in
            // the case-sensitive index.
            if (!_filesDict.TryAdd(name, path))
            {
                dupe = true;
            }
        }

        if (dupe)
        {
            _filesDictCaseSensitive = new Dictionary<string, string>(filePaths.Length);
            foreach (var path in filePaths)
            {
                var name = PathEx.GetFileName(path)!; // Should always be a file name.
                _filesDictCaseSensitive.TryAdd(name, path);
            }
        }
    }

    public bool TryGetFile(string fileName, out string filePath)
    {
        // An exact-case hit wins: with a.txt and A.txt stored, asking for A.txt returns its own
        // path, not the first added.
        if (_filesDictCaseSensitive is not null
            && _filesDictCaseSensitive.TryGetValue(fileName, out filePath!))
        {
            return true;
        }

        return _filesDict.TryGetValue(fileName, out filePath!);
    }

    public IEnumerable<string> GetFiles(string searchPattern)
    {
        var regex = MiscHelpers.WildCardToRegex(searchPattern, RegexOptions.IgnoreCase);

        // Matching stays case-insensitive; the case-sensitive index holds more distinct names.
        return (_filesDictCaseSensitive ?? _filesDict)
            .Where(p => regex.IsMatch(p.Key))
            .Select(p => p.Value);
    }
}
