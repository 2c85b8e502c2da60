/*
 * Parses, normalizes and combines file paths as plain text, independent of the running platform,
 * for drive-letter, network share, Unix-style, "/vsi"-prefixed and protocol (URI-like) paths, with
 * '/' and '\\' both accepted as separators. IsPathRooted classifies a path and measures its root.
 * Normalize builds on it: it splits the rest into parts, resolves "." and "..", and rejoins the
 * parts with the style's separator. Combine, GetParentPath and the relative-path helpers normalize
 * their inputs first, and resolve a relative input against the current directory where needed.
 * Only GetProperFilePathCapitalization reads the file system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Helpers
{
    public static class PathEx
    {
        /// <summary>
        /// Characters not allowed in a name part on the running platform. Separators are taken out
        /// because they split parts rather than belong to them. Used by IsPathRootedValidNormal.
        /// </summary>
        static readonly UniqueList<char> invalidPathChars = GetInvalidPathChars();

        private static UniqueList<char> GetInvalidPathChars()
        {
            var invalidPathChars = new UniqueList<char>(Path.GetInvalidFileNameChars());
            invalidPathChars.Remove('\\');
            invalidPathChars.Remove('/');
            return invalidPathChars;
        }

        /// <summary>
        /// The path with each existing part spelled as it is stored on disk (a file system that
        /// ignores case accepts any spelling). Parts that do not exist are kept as given.
        /// </summary>
        public static string GetProperFilePathCapitalization(this string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string? parent = Path.GetDirectoryName(path);
            string name = Path.GetFileName(path);
            // A root or a bare name has no parent to search, which ends the recursion;
            // Path.GetDirectoryName gives null for a root such as "C:\\".
            if (string.IsNullOrEmpty(parent) || string.IsNullOrEmpty(name))
                return path;
            // Fixes the parents first, from the root down, so each directory listing below is read
            // from the corrected parent.
            parent = GetProperFilePathCapitalization(parent);
            // A parent that cannot be read leaves this part as given instead of failing the whole
            // call.
            try
            {
                if (Directory.Exists(parent))
                {
                    // Takes the first entry whose name matches ignoring case; on a case-sensitive
                    // file system with several such entries, the enumeration order decides which
                    // one.
                    string? stored = Directory.EnumerateFileSystemEntries(parent)
                        .Select(Path.GetFileName)
                        .FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                    if (stored != null)
                        name = stored;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            // Path.Combine joins with the platform separator, so the result may use different
            // separators than the input.
            return Path.Combine(parent, name);
        }

        private static bool IsValidDriveChar(char value)
        {
            // Only ASCII letters count as drive letters.
            return value is >= 'A' and <= 'Z' or >= 'a' and <= 'z';
        }

        public static bool IsSeparatorChar(char value)
        {
            return value == '\\' || value == '/';
        }

        /// <summary>
        /// Returns the index of the first '/' or '\\' at or after startIndex, or -1 if there is
        /// none.
        /// </summary>
        private static int GetNextIndexOfSeparator(ReadOnlySpan<char> span, int startIndex)
        {
            for (int i = startIndex; i < span.Length; i++)
            {
                if (IsSeparatorChar(span[i])) return i;
            }
            return -1;
        }

        /// <summary>
        /// Determine if the given path is a rooted path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPathRooted(string? path)
        {
            return IsPathRooted(path, out _, out _, out _);
        }

        /// <summary>
        /// Reports how many leading chars form the root, which Normalize keeps as one part. The
        /// checks run in this order: drive letter, two or more leading separators (share), one
        /// leading separator followed by "vsi", any other single leading separator, then a colon
        /// after the first char (protocol). Anything else, including null or empty, is relative
        /// with root length 0.
        /// </summary>
        public static bool IsPathRooted(this string? path, out int rootLength, out bool preferBackslashAsSep, out PathStyle pathStyle)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var span = path.AsSpan();
                // Any letter followed by ':' counts, so "c:" and "C:file" are both rooted with
                // root length 2.
                if (span.Length >= 2 && span[1] == ':' && IsValidDriveChar(span[0]))
                {
                    rootLength = 2;
                    preferBackslashAsSep = true;
                    pathStyle = PathStyle.DriveLetterPath;
                    return true;
                }
                int leadingSepCount = 0;
                for (; leadingSepCount < span.Length && IsSeparatorChar(span[leadingSepCount]); leadingSepCount++) ;

                if (leadingSepCount >= 1)
                {
                    if (leadingSepCount >= 2)
                    {
                        // The root is the leading separators plus the server name: for
                        // "\\\\srv\\share" it ends at the separator before share, giving 5.
                        rootLength = GetNextIndexOfSeparator(span, leadingSepCount);
                        if (rootLength < 0)
                        {
                            rootLength = span.Length;
                        }
                        // Nothing follows the leading separators before the next separator or the
                        // end, as in "//" alone, so no server name is present.
                        if (rootLength == leadingSepCount)
                        {
                            // we have a network path with server but no share.
                            preferBackslashAsSep = false;
                            pathStyle = PathStyle.InvalidPath;
                            return false;
                        }
                        preferBackslashAsSep = true;
                        pathStyle = PathStyle.SmbPath;
                        return true;
                    }
                    else if (span.Length >= 4 && string.Equals(path[1..4], "vsi", StringComparison.OrdinalIgnoreCase))
                    {
                        // The root runs through the prefix name, e.g. "/vsizip", and also through
                        // the inner root when the rest is rooted. For "/vsizip/C:/d/a.zip" nextSep
                        // is 7, the inner "C:/d/a.zip" has root 2, so rootLength is 8 + 2 = 10.
                        int nextSep = GetNextIndexOfSeparator(span, 4);
                        if (nextSep >= 0)
                        {
                            int startOfSubroot = nextSep + 1;
                            var inner = path[startOfSubroot..];
                            // A nested prefix, as in "/vsizip/vsicurl/x", keeps its leading
                            // separator, so the recursive call sees "/vsicurl/x" and classifies it
                            // as a vsi path too.
                            if (inner.StartsWith("vsi", StringComparison.OrdinalIgnoreCase))
                            {
                                // skip this cause there is a double vsi in a row
                                startOfSubroot = nextSep;
                                inner = path[startOfSubroot..];
                            }
                            // evaluate inner path recusively
                            if (IsPathRooted(inner, out int innerrooth, out bool _, out PathStyle _))
                            {
                                // we have an inner root, so we take it into account
                                rootLength = startOfSubroot + innerrooth;
                            }
                            else
                            {
                                // no inner root, so it is a non rooted vsi path
                                rootLength = nextSep;
                            }
                        }
                        else
                        {
                            // No separator follows the prefix, so the whole path is root.
                            rootLength = path.Length;
                        }
                        preferBackslashAsSep = false;
                        pathStyle = PathStyle.VsiPath;
                        return true;
                    }
                    // A single leading separator marks a Unix-style absolute path. Its root is
                    // empty, and Normalize represents it by an empty root part.
                    rootLength = 0;
                    preferBackslashAsSep = false;
                    pathStyle = PathStyle.LinuxFilePath;
                    return true;
                }
                else
                {
                    // Only reached with no leading separator; a colon at index 0 does not count.
                    var protocSep = span.IndexOf(':');
                    if (protocSep > 0) 
                    {
                        // it is no absolute path in the local fs
                        // but it could be a normal URI like https://host/path
                        int rootLengthVal = 0;
                        int nextSep = GetNextIndexOfSeparator(span, protocSep + 1);
                        if (nextSep >= 0)
                        {
                            rootLengthVal = 1;
                            for (; nextSep + rootLengthVal < span.Length && IsSeparatorChar(span[nextSep + rootLengthVal]); rootLengthVal++) ;
                            rootLength = GetNextIndexOfSeparator(span, nextSep + rootLengthVal);
                            if (rootLength < 0)
                            {
                                rootLength = span.Length;
                            }
                        }
                        else
                        {
                            rootLength = span.Length;
                        }
                        preferBackslashAsSep = false;
                        // Protocol style needs at least two separators directly after the colon;
                        // "mailto:x", with none, is an unknown absolute path.
                        pathStyle = (rootLengthVal >= 2 && nextSep == protocSep + 1) ? PathStyle.ProtocollPath : PathStyle.UnknownAbsolutePath;
                        return true;
                    }
                }
            }
            rootLength = 0;
            preferBackslashAsSep = false;
            pathStyle = PathStyle.RelativePath;
            return false;
        }

        /// <summary>
        /// True for a rooted path whose chars outside a drive prefix are all allowed in file names
        /// on the running platform. The style check relies on PathStyle order: only styles ordered
        /// no later than UnknownAbsolutePath pass.
        /// </summary>
        public static bool IsPathRootedValidNormal(string? path)
        {
            var result = IsPathRooted(path, out int rootLength, out _, out var pathStyle);
            result &= pathStyle <= PathStyle.UnknownAbsolutePath;
            if (result)
            {
                // The drive root is skipped because its colon would otherwise count as invalid
                // wherever ':' is disallowed in names.
                var startOfPath = pathStyle == PathStyle.DriveLetterPath ? rootLength : 0;

                var span = path.AsSpan();
                for (var i = startOfPath; i < span.Length; i++)
                {
                    if (invalidPathChars.Contains(span[i])) return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yields the [start, end) range of each run of non-separator chars from startIndex on, so
        /// repeated separators never produce empty parts. For "a//b/" from 0 it yields (0,1) and
        /// (3,4).
        /// </summary>
        private static IEnumerable<(int start, int end)> EnumerateAdditionalParts(string path, int startIndex)
        {
            var start = startIndex;
            bool wasSeparatorBefore = true;
            for (int i = startIndex; i < path.Length; i++)
            {
                bool isSeparator = IsSeparatorChar(path[i]);
                if (wasSeparatorBefore && !isSeparator)
                {
                    start = i;
                }
                else if (!wasSeparatorBefore && isSeparator)
                {
                    yield return (start, i);
                }
                wasSeparatorBefore = isSeparator;
            }
            if(!wasSeparatorBefore)
            {
                yield return (start, path.Length);
            }
        }

        /// <summary>
        /// Normalize a given file path. Make it platform independent. combine pathes, deal with seperators at the right places resolve '.' and '..' tokens
        /// </summary>
        /// <param name="path" cref="string">The path to normalize. If the path is null or empty the path is simply returned.</param>
        /// <returns>The normalized path</returns>
        public static string? Normalize(string? path)
        {
            return Normalize(path, out _, out _, out _, out _);
        }

        public static string? NormalizeSafe(string? path)
        {
            try
            {
                return Normalize(path);
            }
            catch
            {
                return path;
            }
        }

        /// <summary>
        /// Rebuilds the path from its root and its parts, joined by one separator each: '\\' for
        /// drive and share paths, '/' otherwise, relative paths included. "." parts are dropped.
        /// ".." removes the previous normal part, stays as a leading part in a relative path, and
        /// throws in a rooted one. Drive letters are upper-cased. For "c:/x/./y/../z" the result is
        /// "C:\\x\\z". Null or empty input is returned as is.
        /// </summary>
        public static string? Normalize(string? path, out bool isRooted, out int rootLength, out bool preferBackslashAsSep, out PathStyle pathStyle)
        {
            if (string.IsNullOrEmpty(path))
            {
                isRooted = false;
                rootLength = 0;
                preferBackslashAsSep = false;
                pathStyle = PathStyle.RelativePath;
                return path;
            }

            isRooted = IsPathRooted(path, out rootLength, out preferBackslashAsSep, out pathStyle);
            if (pathStyle == PathStyle.InvalidPath)
            {
                throw new Exception($"Path '{path}' is not valid.");
            }
            var span = path.AsSpan();

            // Each entry is a [start, end) range in the input plus its type; the result is later
            // copied straight from these ranges.
            var newParts = new List<(int start, int end, PathPartType type)>();
            if (isRooted)
            {
                // A share path is rebuilt from its first char. Two empty root parts give the
                // leading separator pair when joined, and the server name becomes the third,
                // root-typed part. Share and below are normal parts, so ".." can remove the share
                // but not the server.
                if (pathStyle == PathStyle.SmbPath)
                {
                    rootLength = 0;
                    newParts.Add((0, rootLength, PathPartType.Root));
                }
                newParts.Add((0, rootLength, PathPartType.Root));
            }

            foreach (var part in EnumerateAdditionalParts(path, rootLength))
            {
                // A "." part refers to the current directory and is dropped.
                if (part.end - part.start == 1 && span[part.start] == '.')
                {
                    continue;
                }
                if (part.end - part.start == 2 && span[part.start] == '.' && span[part.start + 1] == '.')
                {
                    // ".." only cancels a normal part. A root or a kept ".." stays, so "../../a"
                    // keeps both, and "a/../.." gives "..".
                    if (newParts.Count > 0 && newParts[^1].type == PathPartType.Normal)
                    {
                        newParts.RemoveAt(newParts.Count - 1);
                    }
                    else
                    {
                        if (isRooted)
                        {
                            // a rooted path may not start with '..' part since it can not go to parent dir relative
                            throw new Exception($"The following rooted path cannot be normalized because it is not valid: {path}");
                        }
                        else
                        {
                            newParts.Add((part.start, part.end, PathPartType.SuperFolderKeyword));
                        }
                    }
                }
                else
                {
                    newParts.Add((part.start, part.end, (pathStyle == PathStyle.SmbPath && newParts.Count == 2) ? PathPartType.Root : PathPartType.Normal));
                }
            }

            if(pathStyle == PathStyle.SmbPath && newParts.Count > 2)
            {
                // The share root becomes the two separators plus the server name, e.g. 5 for
                // "\\\\srv\\share".
                rootLength = 2 + newParts[2].end - newParts[2].start;
            }
            // A bare Unix root "/" has only its empty root part, which would join to ""; a second
            // empty part makes the join produce "/".
            if (pathStyle == PathStyle.LinuxFilePath && newParts.Count == 1)
            {
                newParts.Add((0, rootLength, PathPartType.Root));
            }
            // A relative path that cancels out fully, such as "./." or "a/..", normalizes to an
            // empty string.
            if (newParts.Count == 0)
            {
                return string.Empty;
            }

            // Part lengths plus one separator between each pair of neighbours. For "C:\\x\\z": 2 +
            // 1 + 1 plus 2 separators gives 6.
            var newLength = newParts.Sum(p => p.end - p.start) + newParts.Count - 1;
            var sep = preferBackslashAsSep ? '\\' : '/';
            // If the input already has this length and an upper-case drive letter, and each part
            // sits just after exactly one expected separator, the input string is returned without
            // building a copy.
            var same = path.Length == newLength;
            if (same && pathStyle == PathStyle.DriveLetterPath)
            {
                same = span[0] == char.ToUpper(span[0]);
            }
            string result = path;
            if (same)
            {
                var pos = 0;
                for (int i = 0; i < newParts.Count; i++)
                {
                    var (start, end, _) = newParts[i];
                    if(i > 0)
                    {
                        if(span[pos] != sep)
                        {
                            same = false;
                            break;
                        }
                        pos++;
                    }

                    if (start != pos)
                    {
                        same = false;
                        break;
                    }
                    var len = end - start;
                    pos += len;
                }
            }
            if (!same)
            {
                // Writes each part's chars from the input into the new string, with the separator
                // (state.Item3) between parts, then upper-cases a drive letter.
                result = string.Create(newLength, (path, newParts, preferBackslashAsSep ? '\\' : '/', pathStyle), (destination, state) =>
                {
                    var original = state.path.AsSpan();
                    int pos = 0;
                    for (int i = 0; i < state.newParts.Count; i++)
                    {
                        var (start, end, _) = state.newParts[i];
                        if (i > 0)
                        {
                            destination[pos++] = state.Item3;
                        }

                        var len = end - start;
                        original.Slice(start, len).CopyTo(destination.Slice(pos));
                        pos += len;
                    }
                    if (state.pathStyle == PathStyle.DriveLetterPath)
                    {
                        destination[0] = char.ToUpper(destination[0]);
                    }
                });
            }

            // Backslashes copied verbatim into a vsi root, e.g. from an inner "C:\\" root, are
            // turned into '/'; this is only done when the path goes on past its root.
            if (pathStyle == PathStyle.VsiPath && result.Length > rootLength && result.AsSpan(0, rootLength).Contains('\\'))
            {
                result = string.Concat(result[..rootLength].Replace('\\', '/').AsSpan(), result.AsSpan(rootLength));
            }

            return result;
        }

        /// <summary>
        /// Normalizes the path; a relative result gets the current directory prepended through
        /// Combine. A null or empty input therefore yields the normalized current directory.
        /// </summary>
        public static string? NormalizeRooted(this string? path)
        {
            bool isRooted;
            int rootLength;
            bool preferBackslashAsSep;
            PathStyle pathStyle;
            path = Normalize(path, out isRooted, out rootLength, out preferBackslashAsSep, out pathStyle);
            if (!isRooted)
            {
                path = Combine(Directory.GetCurrentDirectory(), path);
            }
            return path;
        }

        /// <summary>
        /// Joins two paths and normalizes the result. An empty side yields the other side
        /// normalized, and a rooted path2 replaces path1. Otherwise path1's trailing separators are
        /// trimmed and one separator of path1's preferred kind goes between: Combine("C:\\a\\",
        /// "b/../c") gives "C:\\a\\c", and Combine("/", "b") gives "/b".
        /// </summary>
        public static string? Combine(string? path1, string? path2)
        {
            if (string.IsNullOrEmpty(path1))
            {
                return Normalize(path2);
            }
            if (string.IsNullOrEmpty(path2))
            {
                return Normalize(path1);
            }

            if (IsPathRooted(path2, out _, out _, out PathStyle path2Style))
            {
                return Normalize(path2);
            }
            IsPathRooted(path1, out _, out var path1preferBackslash, out PathStyle path1Style);

            // An invalid path2 is reported as not rooted, so it gets past the rooted check above
            // and throws here, like an invalid path1.
            if (path1Style == PathStyle.InvalidPath || path2Style == PathStyle.InvalidPath)
            {
                throw new Exception($"Cannot combine invalid paths '{path1}' '{path2}'");
            }

            var p1span = path1.AsSpan();
            var p2span = path2.AsSpan();
            while (p1span.Length > 0 && IsSeparatorChar(p1span[^1]))
            {
                p1span = p1span[..^1];
            }

            var sep = path1preferBackslash ? '\\' : '/';
            unsafe
            {
                // Spans cannot be held in the string.Create state, so both inputs are pinned and
                // passed as raw pointers with their lengths; the callback runs while still inside
                // the fixed block.
                fixed (char* p1p = &MemoryMarshal.GetReference(p1span), p2p = &MemoryMarshal.GetReference(p2span))
                {
                    return Normalize(string.Create(p1span.Length + 1 + p2span.Length, (p1: (nint)p1p, p1Len: p1span.Length, p2: (nint)p2p, p2Len: p2span.Length, sep: sep), (destination, state) =>
                    {
                        // p1 and p2 must be fixed in this expression!
                        new Span<char>((void*)state.p1, state.p1Len).CopyTo(destination);
                        destination[state.p1Len] = state.sep;
                        new Span<char>((void*)state.p2, state.p2Len).CopyTo(destination.Slice(state.p1Len + 1));
                    }));
                }
            }
        }

        public static string? Combine(string? path1, string? path2, string? path3)
        {
            return Combine(Combine(path1, path2), path3);
        }

        public static string? Combine(params string?[] paths)
        {
            return Combine((IEnumerable<string?>)paths);
        }

        /// <summary>
        /// Folds the paths from left to right with Combine. Leading null or empty entries are
        /// skipped, and a rooted later entry replaces all the ones before it. An empty sequence
        /// gives null.
        /// </summary>
        public static string? Combine(IEnumerable<string?> paths)
        {
            string? result = null;
            foreach (var path in paths)
            {
                if (string.IsNullOrEmpty(result))
                {
                    result = Normalize(path);
                }
                else
                {
                    result = Combine(result, path);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the text after the last '/' or '\\', so a trailing separator gives an empty
        /// string; the path is not normalized first.
        /// </summary>
        public static string? GetFileName(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            var lastSlashPos = -1;
            var ps = path.AsSpan();
            for (int i = ps.Length - 1; i >= 0; i--)
            {
                if (IsSeparatorChar(ps[i]))
                {
                    lastSlashPos = i;
                    break;
                }
            }
            if (lastSlashPos < 0)
            {
                return path;
            }
            return path[(lastSlashPos + 1)..];
        }

        /// <summary>
        /// Drops the last '.' and everything after it, searching only after the last separator:
        /// "dir/a.tar.gz" gives "a.tar", and ".bashrc" gives an empty string.
        /// </summary>
        public static string? GetFileNameWithoutExtension(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            var lastSlashPos = -1;
            var ps = path.AsSpan();
            for (int i = ps.Length - 1; i >= 0; i--)
            {
                if (IsSeparatorChar(ps[i]))
                {
                    lastSlashPos = i;
                    break;
                }
            }
            var lastExtSepPos = -1;
            for (int i = ps.Length - 1; i > lastSlashPos; i--)
            {
                if (ps[i] == '.')
                {
                    lastExtSepPos = i;
                    break;
                }
            }
            if (lastSlashPos < 0 && lastExtSepPos < 0)
            {
                return path;
            }
            if (lastExtSepPos < 0)
            {
                return path[(lastSlashPos + 1)..];
            }
            return path[(lastSlashPos + 1)..lastExtSepPos];
        }

        /// <summary>
        /// Returns the parent of the normalized path, or null when there is none. A path ending in
        /// separators counts as the directory itself and is returned normalized, so "a/b/" gives
        /// "a/b". A path of only separators, one without a separator, or one ending in ".." gives
        /// null.
        /// </summary>
        public static string? GetParentPath(this string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            var span = path.AsSpan();
            int trailingSepCount = 0;
            for (int i = span.Length - 1; i >= 0; i--)
            {
                if (!IsSeparatorChar(span[i])) break;
                trailingSepCount++;
            }
            if (trailingSepCount > 0)
            {
                if (span.Length == trailingSepCount) return null;
                return Normalize(path);
            }

            path = Normalize(path, out var isRooted, out int rootLength, out _, out _);
            span = path.AsSpan();

            var lastSlashPos = -1;
            for (int i = span.Length - 1; i >= 0; i--)
            {
                if (IsSeparatorChar(span[i]))
                {
                    lastSlashPos = i;
                    break;
                }
            }
            if (lastSlashPos >= 0)
            {
                if (lastSlashPos == span.Length - 3 && span[lastSlashPos + 1] == '.' && span[lastSlashPos + 2] == '.') return null;
                var subspan = span[..lastSlashPos];
                while (subspan.Length > 0 && IsSeparatorChar(subspan[^1]))
                {
                    subspan = subspan[..^1];
                }
                // The parent must keep the whole root: for "C:\\a" it is "C:", whose length 2
                // equals the root length.
                if (subspan.Length >= rootLength)
                {
                    // For "/a", lastSlashPos 0 leaves an empty subspan; the Unix root length is 0,
                    // so "/" is returned.
                    if (isRooted && subspan.Length == 0)
                    {
                        // we have a linux style root path -> root must also be kept
                        if (span.Length <= 1) return null;
                        return "/";
                    }
                    return subspan.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Gives toPath relative to fromDirectory only when toPath lies inside it, by stripping
        /// fromDirectory plus one separator as a prefix. Otherwise, or when the styles differ, the
        /// original toPath is returned. For "C:\\a" and "C:\\a\\b\\c.txt" the rest "b\\c.txt" is
        /// normalized as a relative path to "b/c.txt".
        /// </summary>
        public static string? RelativePathTo(this string? fromDirectory, string? toPath)
        {
            if (string.IsNullOrEmpty(fromDirectory) || string.IsNullOrEmpty(toPath)) return toPath;

            var origToPath = toPath;

            fromDirectory = Normalize(fromDirectory, out var fromDirIsRooted, out _, out var fromDirBackslashPreferred, out var fromDirStyle);
            toPath = Normalize(toPath, out var toPathIsRooted, out _, out var _, out var toPathStyle);

            // If only one side is rooted, the relative side is resolved against the current
            // directory so both can be compared.
            if(fromDirIsRooted != toPathIsRooted)
            {
                if(!fromDirIsRooted)
                {
                    fromDirectory = Combine(Directory.GetCurrentDirectory(), fromDirectory);
                    fromDirectory = Normalize(fromDirectory, out fromDirIsRooted, out _, out fromDirBackslashPreferred, out fromDirStyle);
                }

                if (!toPathIsRooted)
                {
                    toPath = Combine(Directory.GetCurrentDirectory(), toPath);
                    toPath = Normalize(toPath, out toPathIsRooted, out _, out var _, out toPathStyle);
                }
            }

            if (fromDirStyle != toPathStyle) return origToPath;

            var fromDir = fromDirectory + (fromDirBackslashPreferred ? '\\' : '/');
            // Styles ordered no later than SmbPath in PathStyle, and relative paths when
            // EnvironmentHelper.IsLinux is false, compare ignoring case; all others compare
            // ordinally.
            var isWindowsPath = fromDirStyle == PathStyle.RelativePath && !EnvironmentHelper.IsLinux || fromDirStyle <= PathStyle.SmbPath;
            var pathComparison = isWindowsPath ? StringComparison.InvariantCultureIgnoreCase : StringComparison.Ordinal;
            if (toPath.StartsWith(fromDir, pathComparison))
            {
                return Normalize(toPath.Substring(fromDir.Length));
            }
            return origToPath;
        }

        /// <summary>
        /// Builds a path from fromDirectory to toPath that may climb with "..". It finds the common
        /// char prefix, backs it up to a separator, adds one ".." per remaining fromDir part, then
        /// appends the rest of toPath. For "C:\\a\\b" and "C:\\a\\c\\d.txt": common length 5, one
        /// "..", rest "c\\d.txt", normalized to "../c/d.txt".
        /// </summary>
        public static string? GetRelativePath(string? fromDirectory, string? toPath)
        {
            if (string.IsNullOrEmpty(fromDirectory) || string.IsNullOrEmpty(toPath))
            {
                return toPath;
            }
            var origToPath = toPath;

            fromDirectory = Normalize(fromDirectory, out var fromDirIsRooted, out _, out var fromDirBackslashPreferred, out var fromDirStyle);
            toPath = Normalize(toPath, out var toPathIsRooted, out _, out var _, out var toPathStyle);

            if (fromDirIsRooted != toPathIsRooted)
            {
                if (!fromDirIsRooted)
                {
                    fromDirectory = Combine(Directory.GetCurrentDirectory(), fromDirectory);
                    fromDirectory = Normalize(fromDirectory, out fromDirIsRooted, out _, out fromDirBackslashPreferred, out fromDirStyle);
                }

                if (!toPathIsRooted)
                {
                    toPath = Combine(Directory.GetCurrentDirectory(), toPath);
                    toPath = Normalize(toPath, out toPathIsRooted, out _, out var _, out toPathStyle);
                    // Unlike in RelativePathTo, any later fallback then returns the resolved
                    // absolute toPath.
                    origToPath = toPath;
                }
            }

            if (toPathStyle != fromDirStyle) return origToPath;

            var fromDir = fromDirectory + (fromDirBackslashPreferred ? '\\' : '/');
            var isWindowsPath = fromDirStyle == PathStyle.RelativePath && !EnvironmentHelper.IsLinux || fromDirStyle <= PathStyle.SmbPath;
            var pathComparison = isWindowsPath ? StringComparison.InvariantCultureIgnoreCase : StringComparison.Ordinal;

            var commonPathLen = 0;
            var minLys = Math.Min(fromDir.Length, toPath.Length);
            for (int i = 0; i < minLys; i++)
            {
                // Compares one char at a time as one-char strings, so the chosen case rule applies
                // to each char.
                if (string.Equals(fromDir.Substring(i, 1), toPath.Substring(i, 1), pathComparison))
                {
                    commonPathLen++;
                }
                else
                {
                    break;
                }
            }
            if (commonPathLen == 0)
            {
                return origToPath;
            }

            var fromDirTrailingIndex = fromDir.Length;
            if (IsSeparatorChar(fromDir[fromDirTrailingIndex - 1]))
            {
                fromDirTrailingIndex--;
            }
            var toPathTrailingIndex = toPath.Length;
            var toPathHasTrailingSep = IsSeparatorChar(toPath[toPathTrailingIndex - 1]);
            if (toPathHasTrailingSep)
            {
                toPathTrailingIndex--;
            }

            // the fromPath special case
            if (fromDirTrailingIndex == toPathTrailingIndex && commonPathLen >= fromDirTrailingIndex)
            {
                // Same directory: both lengths without a trailing separator are equal and fully
                // shared. For "C:\\a" to "C:\\a" both lengths are 4 with 4 common chars.
                return ".";
            }

            // if we don't got a separator at the end of the common path, we need to use one as last common part
            while (commonPathLen > 0 && !IsSeparatorChar(fromDir[commonPathLen - 1]))
            {
                commonPathLen--;
            }
            // Paths sharing only part of their first name, such as relative "ab" and "ac", share
            // no whole part, so toPath is returned.
            if (commonPathLen <= 0)
            {
                return origToPath;
            }

            var sb = new StringBuilder(minLys);
            if (commonPathLen < fromDirTrailingIndex)
            {
                // One ".." for the fromDir part after the common prefix, then one more for each
                // further separator before fromDir's end.
                sb.Append("..");
                for (var i = commonPathLen + 1; i < fromDirTrailingIndex; i++)
                {
                    if (IsSeparatorChar(fromDir[i]))
                    {
                        sb.Append("/..");
                    }
                }
            }
            else if (IsSeparatorChar(toPath[commonPathLen]))
            {
                // if the common path included the whole fromPath we skip the separator to avoid double separator char
                commonPathLen++;
            }
            // The rest of toPath after the common prefix, with a trailing separator kept.
            var lenRest = toPathTrailingIndex - commonPathLen;
            if (toPathHasTrailingSep)
            {
                lenRest++;
            }
            if (lenRest > 0)
            {
                if (sb.Length > 0) sb.Append('/');
                sb.Append(toPath.AsSpan(commonPathLen, lenRest));
            }

            return Normalize(sb.ToString());
        }

        /// <summary>
        /// Replaces the text from the last '.' of the file name, or appends when there is none,
        /// adding a '.' if extension lacks one: "a/b.txt" or "a/b" with "md" gives "a/b.md". A null
        /// extension removes the dot and the extension; an empty one leaves a trailing '.'. A null
        /// path gives null.
        /// </summary>
        public static string ChangeExtension(this string? path, string? extension)
        {
            if (path == null)
                return null!;
            var endPathIndex = path.Length;
            if (endPathIndex == 0) return string.Empty;
            char c;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                c = path[i];
                if (c == '.')
                {
                    endPathIndex = i;
                    break;
                }
                // A separator ends the search, so dots in directory names are ignored.
                if (IsSeparatorChar(c))
                    break;
            }
            if (extension == null)
                return path[..(endPathIndex + 1 - 1)];

            var pathSpan = path.AsSpan(0, endPathIndex);
            if (!extension.StartsWith('.'))
            {
                return string.Concat(pathSpan, ".".AsSpan(), extension.AsSpan());
            }
            return string.Concat(pathSpan, extension.AsSpan());
        }

        /// <summary>
        /// Returns the extension with its dot. A trailing '.', or no dot in the file name, gives an
        /// empty string; ".bashrc" gives ".bashrc"; a null path gives null.
        /// </summary>
        public static string GetExtension(string? path)
        {
            if (path == null)
                return null!;
            var endPathIndex = path.Length;
            char c;
            for (int i = endPathIndex - 1; i >= 0; i--)
            {
                c = path[i];
                if (c == '.')
                {
                    if (i != (endPathIndex - 1))
                        return path[i..endPathIndex];
                    else
                        return "";
                }
                if (IsSeparatorChar(c))
                    break;
            }
            return "";
        }
    }
}
