/*
 * Lists, queries, reads, writes and deletes files and directories both on disk and inside
 * archives. An archive is either a ".cmp" binary storage opened through BinStoragePool or a zip
 * file read with SharpZipLib. Most methods try the path on disk through System.IO first. Only when
 * that fails do they ask FS.TryDetermineExistingArchivePath to split the path into an existing
 * archive file and an inner path, then branch on the ".cmp" extension. Zip entry names are matched
 * with both '/' and '\\' separators, while binary storage names are matched with '/' only.
 * Archives are opened per call, and they stay open past the call only when a returned stream
 * handler receives the open zip file or a storage share.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using QUARONEX.LibGo.Data.Helpers;
using System.Collections.Generic;
using QUARONEX.LibGo.Zip;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Stateless implementation of IFileSystemHandler. Its only state is the four shared, static
    /// EnumerationOptions objects used for disk listings.
    /// </summary>
    public class NormalFileSystemHandler : IFileSystemHandler
    {
        /// <summary>
        /// Only instance, because the constructor below is private.
        /// </summary>
        public static readonly NormalFileSystemHandler Instance = new NormalFileSystemHandler();

        /// <summary>
        /// Win32 wildcard matching with nothing skipped, so hidden and system entries are returned
        /// (the .NET default would skip them). IgnoreInaccessible is false, so an inaccessible
        /// entry makes the enumeration throw instead of being left out.
        /// </summary>
        private static EnumerationOptions CompatibleEntries = new EnumerationOptions
        {
            MatchType = MatchType.Win32,
            AttributesToSkip = FileAttributes.None,
            IgnoreInaccessible = false
        };
        /// <summary>
        /// Leaves out hidden and system entries, and silently skips entries that cannot be
        /// accessed.
        /// </summary>
        private static EnumerationOptions SkipHiddenEntries = new EnumerationOptions
        {
            MatchType = MatchType.Win32,
            AttributesToSkip = FileAttributes.Hidden | FileAttributes.System,
            IgnoreInaccessible = true
        };
        /// <summary>
        /// Same as CompatibleEntries, but also descends into every subdirectory.
        /// </summary>
        private static EnumerationOptions CompatibleEntriesRecursive = new EnumerationOptions
        {
            MatchType = MatchType.Win32,
            AttributesToSkip = FileAttributes.None,
            IgnoreInaccessible = false,
            RecurseSubdirectories = true
        };
        /// <summary>
        /// Same as SkipHiddenEntries, but also descends into every subdirectory.
        /// </summary>
        private static EnumerationOptions SkipHiddenEntriesRecursive = new EnumerationOptions
        {
            MatchType = MatchType.Win32,
            AttributesToSkip = FileAttributes.Hidden | FileAttributes.System,
            IgnoreInaccessible = true,
            RecurseSubdirectories = true
        };


        /// <summary>
        /// Only the Folders flag of RecursiveMode affects the choice. The Zip flag is handled
        /// separately by GetEntries.
        /// </summary>
        private static EnumerationOptions GetEnumerationOptions(RecursiveMode recursive, bool skipHidden)
        {
            if (recursive.HasFlag(RecursiveMode.Folders))
            {
                if (skipHidden)
                    return SkipHiddenEntriesRecursive;

                return CompatibleEntriesRecursive;
            }
            else
            {
                if (skipHidden)
                    return SkipHiddenEntries;

                return CompatibleEntries;
            }
        }

        private NormalFileSystemHandler()
        {

        }

        /// <summary>
        /// An archive root (empty inner path) counts as an existing directory. Any other inner
        /// folder exists only if some stored name lies beneath it, because archives here may hold
        /// no entry for the folder itself. For example, "a/b" exists if "a/b/f.txt" is present.
        /// Names are compared case-insensitively.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            if (Directory.Exists(path))
                return true;

            // The archive is only consulted after the disk check fails.
            if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        if (string.IsNullOrEmpty(remainingPath))
                            return true;

                        // The trailing slash keeps "a/b" from matching a sibling such as
                        // "a/bc/file".
                        string checkPrefix = remainingPath + "/";

                        // Only SingleBlob objects are considered, so other stored object types
                        // never make a folder exist.
                        return storage.Resource.HasObjects(s => s.ObjectType == StoredObjectType.SingleBlob && s.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase));
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        if (string.IsNullOrEmpty(remainingPath))
                            return true;

                        string checkPrefix = remainingPath + "/";
                        // Zip entries may be stored with backslash separators, so both spellings
                        // of the prefix are accepted. An explicit directory entry such as "a/b/"
                        // also matches its own prefix.
                        string checkPrefixInverted = checkPrefix.Replace('/', '\\');

                        return zipFile.Cast<ZipEntry>().Any(e => e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase));
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns full paths with a directory flag. Disk folders are enumerated with the options
        /// chosen from the recursion mode and hidden filter. With the Zip flag, each ".zip" file
        /// found is followed by its own listing. Archive folders are listed from stored names, and
        /// their directories are derived from the parent paths of those names. A path that is
        /// neither a disk folder nor inside an archive throws DirectoryNotFoundException.
        /// </summary>
        public (string path, bool isDirectory)[] GetEntries(string path, RecursiveMode recursive, bool skipHidden = false)
        {
            var dirInfo = new DirectoryInfo(path);

            if (dirInfo.Exists)
            {
                // When Folders recursion is on, the options already contain every nested entry, so
                // the loop below sees the whole tree at once.
                var entries = dirInfo.GetFileSystemInfos("*", GetEnumerationOptions(recursive, skipHidden));

                var entriesList = new List<(string path, bool isDirectory)>(entries.Length);

                foreach (var entry in entries)
                {
                    // The zip file itself is recorded first, so its contents follow it in the
                    // result.
                    entriesList.Add((entry.FullName, entry is DirectoryInfo));

                    // Only the ".zip" extension is expanded here. ".cmp" files are listed as plain
                    // files.
                    if (recursive.HasFlag(RecursiveMode.Zip) && entry.FullName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // The zip's contents are listed through FS.GetEntries using the path
                            // prefixed with "/vsizip/". The same recursion mode and hidden filter
                            // are passed on.
                            var zipEntries = FS.GetEntries($"/vsizip/{entry.FullName}", recursive, skipHidden);
                            entriesList.AddRange(zipEntries);
                        }
                        catch (Exception e)
                        {
                            // A zip that cannot be listed is logged and skipped, so one bad
                            // archive does not abort the whole folder listing.
                            GlobalLog.LogWarning(e, $"Could not GetEntries for zip: {entry.FullName}");
                        }
                    }
                }

                return entriesList.ToArray();
            }
            else if (FS.TryDetermineExistingArchivePath(path, out var archivePath, out var innerPath))
            {
                // The helper is sized by the length of the normalized listed path. It receives
                // directory paths and reports back, through the callback, the directories to add
                // as (path, true).
                var normalizedPath = PathEx.Normalize(path);

                var entriesList = new List<(string path, bool isDirectory)>();

                var collectDirectoriesHelper = new CollectDirectoriesHelper(normalizedPath.Length);

                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storageSA = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        string checkPrefix;
                        int requiredSlashIndex;

                        // At the archive root every name matches the empty prefix. A name counts
                        // as a direct child when it holds no '/' beyond index 0.
                        if (string.IsNullOrEmpty(innerPath))
                        {
                            requiredSlashIndex = 0;
                            checkPrefix = string.Empty;
                        }
                        else
                        {
                            // This is the index of the slash that ends the prefix. For inner path
                            // "a", the prefix is "a/" and the slash sits at index 1.
                            requiredSlashIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                        }

                        foreach (var entry in storageSA.Resource.GetObjects(s => s.ObjectType == StoredObjectType.SingleBlob && s.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Non-recursively, a blob is kept only if its last '/' is the prefix
                            // slash. Listing "a": "a/f" has its last slash at 1 <= 1 and is kept,
                            // while "a/b/f" has it at 3 and is skipped. At the root, "f" gives -1
                            // <= 0 and is kept.
                            if(recursive.HasFlag(RecursiveMode.Folders) || entry.Name.LastIndexOf('/') <= requiredSlashIndex)
                            {
                                var fullEntryPath = PathEx.Combine(archivePath, entry.Name);

                                // The blob's parent folder goes to the helper before the file
                                // tuple is added, so folders are reported ahead of their files.
                                collectDirectoriesHelper.Collect(PathEx.GetParentPath(fullEntryPath), d => entriesList.Add((d, true)));
                                entriesList.Add((fullEntryPath, false));
                            }
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        string checkPrefix;
                        string checkPrefixInverted;
                        int requiredSlashIndex;

                        // Same prefix and slash-index scheme as the binary storage branch, plus a
                        // backslash form of the prefix for entries written with Windows
                        // separators.
                        if (string.IsNullOrEmpty(innerPath))
                        {
                            requiredSlashIndex = 0;
                            checkPrefix = string.Empty;
                            checkPrefixInverted = string.Empty;
                        }
                        else
                        {
                            requiredSlashIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                            checkPrefixInverted = checkPrefix.Replace('/', '\\');
                        }

                        // The length test drops the listed folder's own directory entry. For
                        // example, "a/" is exactly the prefix when listing "a".
                        foreach (var entry in zipFile.Cast<ZipEntry>().Where(e => (e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase)) && e.Name.Length > checkPrefix.Length))
                        {
                            // The last separator of either kind decides depth. Listing "a": "a\\f"
                            // has its last separator at 1 and is kept, while "a/b/f" has it at 3
                            // and is kept only with Folders recursion.
                            if (recursive.HasFlag(RecursiveMode.Folders) || Math.Max(entry.Name.LastIndexOf('/'), entry.Name.LastIndexOf('\\')) <= requiredSlashIndex)
                            {
                                var fullEntryPath = PathEx.Combine(archivePath, entry.Name);

                                // A name ending in a separator is an explicit directory entry. The
                                // entry path itself goes to the helper, and no file tuple is
                                // added.
                                if (PathEx.IsSeparatorChar(entry.Name[entry.Name.Length - 1]))
                                {
                                    collectDirectoriesHelper.Collect(fullEntryPath, d => entriesList.Add((d, true)));
                                }
                                else
                                {
                                    // For a file, its containing folder goes to the helper first,
                                    // then the file is recorded.
                                    collectDirectoriesHelper.Collect(PathEx.GetParentPath(fullEntryPath), d => entriesList.Add((d, true)));
                                    entriesList.Add((fullEntryPath, false));
                                }
                            }
                        }
                    }
                }

                return entriesList.ToArray();
            }
            else
            {
                throw new DirectoryNotFoundException(path);
            }
        }

        /// <summary>
        /// Returns only the files directly inside the folder, never those in subfolders. Disk
        /// folders use the non-recursive options. Archive folders apply the same last-separator
        /// depth test as GetEntries.
        /// </summary>
        public string[] GetFiles(string path, bool skipHidden = false)
        {
            if (Directory.Exists(path))
            {
                // Which of the two non-recursive option sets is used depends only on skipHidden.
                return Directory.GetFiles(path, "*", skipHidden ? SkipHiddenEntries : CompatibleEntries);
            }
            else if (FS.TryDetermineExistingArchivePath(path, out var archivePath, out var innerPath))
            {
                var retval = new List<string>();

                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storageSA = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        string checkPrefix;
                        int maxIndex;

                        if (string.IsNullOrEmpty(innerPath))
                        {
                            maxIndex = 0;
                            checkPrefix = string.Empty;
                        }
                        else
                        {
                            maxIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                        }

                        // Depth is filtered inside the query. Listing "a" with maxIndex 1 keeps
                        // "a/x.bin" (last slash at 1) and drops "a/b/x.bin" (last slash at 3).
                        foreach (var entry in storageSA.Resource.GetObjects(s => s.ObjectType == StoredObjectType.SingleBlob && s.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) && s.Name.LastIndexOf('/') <= maxIndex))
                        {
                            retval.Add(PathEx.Combine(archivePath, entry.Name));
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        string checkPrefix;
                        string checkPrefixInverted;
                        int maxIndex;

                        if (string.IsNullOrEmpty(innerPath))
                        {
                            maxIndex = 0;
                            checkPrefix = string.Empty;
                            checkPrefixInverted = string.Empty;
                        }
                        else
                        {
                            maxIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                            checkPrefixInverted = checkPrefix.Replace('/', '\\');
                        }

                        // A zip entry passes when it starts with either prefix spelling, its last
                        // separator is no deeper than maxIndex, and it is longer than the prefix.
                        // A subfolder's directory entry such as "a/b/" has its last separator at 3
                        // > 1, so it is never returned as a file.
                        foreach (var entry in zipFile.Cast<ZipEntry>().Where(e =>
                        {
                            if (e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase))
                            {
                                var index = Math.Max(e.Name.LastIndexOf('/'), e.Name.LastIndexOf('\\'));

                                if (index <= maxIndex)
                                    return e.Name.Length > checkPrefix.Length;
                            }

                            return false;
                        }))
                        {
                            retval.Add(PathEx.Combine(archivePath, entry.Name));
                        }
                    }
                }

                return retval.ToArray();
            }
            else
            {
                throw new DirectoryNotFoundException(path);
            }
        }


        /// <summary>
        /// Returns the direct subfolders of a folder. On disk, Directory.GetDirectories is used
        /// with the non-recursive options. Inside archives, subfolders are inferred from the stored
        /// names beneath the folder.
        /// </summary>
        public string[] GetDirectories(string path, bool skipHidden = false)
        {
            if (Directory.Exists(path))
            {
                return Directory.GetDirectories(path, "*", skipHidden ? SkipHiddenEntries : CompatibleEntries);
            }
            else if (FS.TryDetermineExistingArchivePath(path, out var archivePath, out var innerPath))
            {
                var normalizedPath = PathEx.Normalize(path);

                var entriesList = new List<string>();

                var collectDirectoriesHelper = new CollectDirectoriesHelper(normalizedPath.Length);

                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storageSA = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        string checkPrefix;
                        int maxIndex;

                        if (string.IsNullOrEmpty(innerPath))
                        {
                            maxIndex = 0;
                            checkPrefix = string.Empty;
                        }
                        else
                        {
                            maxIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                        }

                        foreach (var entry in storageSA.Resource.GetObjects(s => s.ObjectType == StoredObjectType.SingleBlob && s.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Only blobs below a subfolder are examined. The subfolder directly
                            // inside the listed folder is taken from the name, for example "a/b"
                            // from "a/b/c/f" when listing "a".
                            int slashIndex = entry.Name.IndexOf('/', checkPrefix.Length);
                            if (slashIndex >= 0)
                            {
                                // Each blob beneath the same subfolder produces the same path
                                // again. The path is handed to the helper, which decides what
                                // reaches the result list.
                                var fullEntryPath = PathEx.Combine(archivePath, entry.Name.Substring(0, slashIndex));

                                collectDirectoriesHelper.Collect(fullEntryPath, d => entriesList.Add(d));
                            }
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        string checkPrefix;
                        string checkPrefixInverted;
                        int maxIndex;

                        if (string.IsNullOrEmpty(innerPath))
                        {
                            maxIndex = 0;
                            checkPrefix = string.Empty;
                            checkPrefixInverted = string.Empty;
                        }
                        else
                        {
                            maxIndex = innerPath.Length;
                            checkPrefix = innerPath + "/";
                            checkPrefixInverted = checkPrefix.Replace('/', '\\');
                        }

                        foreach (var entry in zipFile.Cast<ZipEntry>().Where(e => (e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase)) && e.Name.Length > checkPrefix.Length))
                        {
                            // The first separator after the prefix marks where the direct
                            // subfolder name ends. Listing "a": "a/b/f.txt" gives index 3 and the
                            // name "a/b/". A direct file such as "a/f.txt" has no separator after
                            // the prefix and is ignored.
                            int separatorIndex = entry.Name.IndexOfAny(new[] { '/', '\\' }, checkPrefix.Length);
                            if (separatorIndex >= 0)
                            {
                                // The separator is kept in the name, so the name ends with the
                                // separator that was found.
                                var name = entry.Name.Substring(0, separatorIndex + 1);
                                var fullEntryPath = PathEx.Combine(archivePath, name);

                                if (PathEx.IsSeparatorChar(name[name.Length - 1]))
                                {
                                    collectDirectoriesHelper.Collect(fullEntryPath, d => entriesList.Add(d));
                                }
                                else
                                {
                                    collectDirectoriesHelper.Collect(PathEx.GetParentPath(fullEntryPath), d => entriesList.Add(d));
                                }
                            }
                        }
                    }
                }

                return entriesList.ToArray();
            }
            else
            {
                throw new DirectoryNotFoundException(path);
            }
        }

        /// <summary>
        /// True for an existing disk file. Otherwise true if the archive holds an object or entry
        /// under exactly the inner path. For binary storage, any stored object found under that
        /// name counts, not only a SingleBlob.
        /// </summary>
        public bool FileExists(string path)
        {
            if (File.Exists(path))
                return true;

            if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        // This lookup uses the exact stored name, without the case-insensitive
                        // prefix matching used for folders.
                        if (storage.Resource.Get(remainingPath) != null)
                            return true;
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        var entry = zipFile.GetEntry(remainingPath);

                        // If the zip lacks the entry under the '/' spelling, the backslash
                        // spelling is tried before giving up.
                        if (entry == null)
                            entry = zipFile.GetEntry(remainingPath.Replace('/', '\\'));

                        if (entry != null)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Disk files report FileInfo.Length. Blobs report their uncompressed length. Zip entries
        /// report ZipEntry.Size, the uncompressed size. A path found nowhere throws
        /// FileNotFoundException.
        /// </summary>
        public long GetFileSize(string path)
        {
            if (File.Exists(path))
            {
                return new FileInfo(path).Length;
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        // Anything other than a SingleBlob under that name, including nothing at
                        // all, falls through to FileNotFoundException.
                        if (storage.Resource.Get(remainingPath) is SingleBlob singleBlob)
                        {
                            return singleBlob.UncompressedLength;
                        }
                        else
                        {
                            throw new FileNotFoundException($"The binary storage '{archivePath}' does not contain a single blob with the name '{remainingPath}'", path);
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        var entry = zipFile.GetEntry(remainingPath);

                        if (entry == null)
                            entry = zipFile.GetEntry(remainingPath.Replace('/', '\\'));

                        if (entry != null)
                        {
                            return entry.Size;
                        }
                        else
                        {
                            throw new FileNotFoundException($"The archive '{archivePath}' does not contain an entry with the name '{remainingPath}'", path);
                        }
                    }
                }
            }
            
            // Reached only when the path is neither a disk file nor inside an existing archive.
            throw new FileNotFoundException($"The file '{path}' does not exist.", path);
        }

        /// <summary>
        /// Returns a read-only stream handler. Disk files are opened with File.OpenRead. A blob is
        /// read fully into memory so the storage can be disposed before returning. A zip entry is
        /// streamed directly, so its zip file must stay open for the life of the returned handler.
        /// </summary>
        public IStreamHandler OpenFile(string path)
        {
            if (File.Exists(path))
            {
                return new NormalStreamHandler(File.OpenRead(path));
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath))
                    {
                        if (storage.Resource.Get(remainingPath) is SingleBlob singleBlob)
                        {
                            // The whole blob is decompressed into a managed buffer. Its memory is
                            // released to the returned stream before the buffer handler's using
                            // block ends.
                            using (BufferHandler<byte> bh = BufferHandler.Create<byte>(ManagedMemoryBufferAllocator<byte>.Instance))
                            {
                                singleBlob.Read(bh);

                                return new NormalStreamHandler(new FixedLengthMemoryStream(bh.ReleaseMemoryOwner()));
                            }
                        }
                        else
                        {
                            throw new FileNotFoundException($"The binary storage '{archivePath}' does not contain a single blob with the name '{remainingPath}'", path);
                        }
                    }
                }
                else
                {
                    // The zip file is deliberately not in a using block. On success it is passed
                    // to the returned handler together with the entry stream.
                    var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec);

                    try
                    {
                        var entry = zipFile.GetEntry(remainingPath);

                        if (entry == null)
                            entry = zipFile.GetEntry(remainingPath.Replace('/', '\\'));

                        if (entry != null)
                        {
                            return new AdditionalDisposeStreamHandler(zipFile.GetInputStream(entry), zipFile);
                        }
                        else
                        {
                            throw new FileNotFoundException($"The archive '{archivePath}' does not contain an entry with the name '{remainingPath}'", path);
                        }
                    }
                    catch
                    {
                        zipFile.Close();
                        throw;
                    }
                }
            }

            throw new FileNotFoundException($"The file '{path}' does not exist.", path);
        }

        /// <summary>
        /// Creates a file and returns a writable handler. On disk this happens when the parent
        /// folder exists; File.Create overwrites an existing file. Inside binary storage, a new
        /// blob is added. Inside a zip, the entry is added when the returned handler is disposed.
        /// Otherwise it throws DirectoryNotFoundException.
        /// </summary>
        public IStreamHandler CreateFile(string path)
        {
            if (Directory.Exists(PathEx.GetParentPath(path)))
            {
                return new NormalStreamHandler(File.Create(path));
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The true argument is passed only here and in the other write paths below, so
                    // it marks the storage as opened for writing.
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath, true))
                    {
                        var sb = new SingleBlob(storage.Resource, remainingPath);
                        storage.Resource.Add(sb);

                        // The handler receives its own share taken from the storage, because the
                        // local storage reference is disposed when this using block exits.
                        // Compression is chosen from the inner path.
                        return new WriteSingleBlobStreamHandler(sb, storage.OfferShare().Take(), WriteSingleBlobStreamHandler.GetCompressionType(remainingPath));
                    }
                }
                else
                {
                    var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec);
                    try
                    {
                        // AddZipEntryStream starts the zip update and takes ownership of the zip
                        // file. The zip is closed here only if that constructor throws.
                        return new AddZipEntryStream(zipFile, remainingPath);
                    }
                    catch
                    {
                        zipFile.Close();
                        throw;
                    }
                }
            }
            else
            {
                throw new DirectoryNotFoundException($"Cannot create file '{path}', because parent directory does not exist.");
            }
        }

        /// <summary>
        /// Deletes one file. On disk this happens whenever the parent folder exists, and
        /// File.Delete does not throw for a missing file there. Inside binary storage, every
        /// outcome throws: deletion is not supported, or the blob is missing. Inside a zip, the
        /// entry is removed by rewriting the archive. A missing entry, or a path found nowhere,
        /// throws FileNotFoundException.
        /// </summary>
        public void DeleteFile(string path)
        {
            if (Directory.Exists(PathEx.GetParentPath(path)))
            {
                File.Delete(path);
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath, true))
                    {
                        if (storage.Resource.Get(remainingPath) is SingleBlob)
                        {
                            throw new NotSupportedException("Deleting SingleBlob from binary storage is not (yet) supported.");
                        }
                        else
                        {
                            throw new FileNotFoundException($"The binary storage '{archivePath}' does not contain a single blob with the name '{remainingPath}'", path);
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        var entry = zipFile.GetEntry(remainingPath);

                        if (entry == null)
                            entry = zipFile.GetEntry(remainingPath.Replace('/', '\\'));

                        if (entry != null)
                        {
                            // SharpZipLib only changes an archive between BeginUpdate and
                            // CommitUpdate, and the commit writes the archive without the entry.
                            zipFile.BeginUpdate();
                            zipFile.Delete(entry);
                            zipFile.CommitUpdate();
                        }
                        else
                        {
                            throw new FileNotFoundException($"The archive '{archivePath}' does not contain an entry with the name '{remainingPath}'", path);
                        }
                    }
                }
            }
            else
            {
                throw new FileNotFoundException($"The file '{path}' does not exist.", path);
            }
        }

        /// <summary>
        /// Like DeleteFile, but a missing file or entry is silently ignored, as is a path found
        /// neither on disk nor in an archive. An existing blob in binary storage still throws
        /// NotSupportedException.
        /// </summary>
        public void DeleteFileIfExists(string path)
        {
            if (Directory.Exists(PathEx.GetParentPath(path)))
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath, true))
                    {
                        if (storage.Resource.Get(remainingPath) is SingleBlob)
                        {
                            throw new NotSupportedException("Deleting SingleBlob from binary storage is not (yet) supported.");
                        }
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        var entry = zipFile.GetEntry(remainingPath);

                        if (entry == null)
                            entry = zipFile.GetEntry(remainingPath.Replace('/', '\\'));

                        if (entry != null)
                        {
                            zipFile.BeginUpdate();
                            zipFile.Delete(entry);
                            zipFile.CommitUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Idempotent. An existing disk folder, an archive root, and any folder inside binary
        /// storage need no work, because storage folders exist only implicitly through blob names.
        /// A zip folder gets an explicit directory entry only when no entry already lies under it.
        /// The archive check runs before the disk fallback so a path inside an archive is never
        /// created on disk.
        /// </summary>
        public void CreateDirectory(string path)
        {
            if (Directory.Exists(path))
                return;
            
            if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (string.IsNullOrEmpty(remainingPath))
                    return;
                
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        string checkPrefix = remainingPath + "/";
                        string checkPrefixInverted = checkPrefix.Replace('/', '\\');

                        // Any entry under the prefix already makes the folder visible to
                        // DirectoryExists, so adding a directory entry would be redundant.
                        if (zipFile.Cast<ZipEntry>().Any(e => e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase)))
                            return;

                        zipFile.BeginUpdate();
                        // The directory entry is added with a trailing '/', e.g. "a/b/".
                        zipFile.AddDirectory(checkPrefix);
                        zipFile.CommitUpdate();
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// On disk, Directory.Delete is used with the recursive flag. Inside binary storage, every
        /// outcome throws. Inside a zip, the folder's own directory entry and, when recursive,
        /// everything beneath it are deleted in one update. A path found nowhere throws
        /// DirectoryNotFoundException.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
            else if (FS.TryDetermineExistingArchivePath(path, out string archivePath, out string remainingPath))
            {
                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath, true))
                    {
                        string checkPrefix;
                        int maxIndex;

                        if (string.IsNullOrEmpty(remainingPath))
                        {
                            maxIndex = 0;
                            checkPrefix = string.Empty;
                        }
                        else
                        {
                            maxIndex = remainingPath.Length;
                            checkPrefix = remainingPath + "/";
                        }

                        // Every path through this branch throws. The first direct blob found
                        // raises NotSupportedException when recursive, or a not-empty exception
                        // otherwise. If none is found, DirectoryNotFoundException follows.
                        foreach (var entry in storage.Resource.GetObjects(s => s.ObjectType == StoredObjectType.SingleBlob && s.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) && s.Name.LastIndexOf('/') <= maxIndex))
                        {
                            if(recursive)
                            {
                                throw new NotSupportedException("Deleting SingleBlob from binary storage is not (yet) supported.");
                            }
                            else
                            {
                                throw new Exception("Cannot delete directory '" + path + "' because it's not empty.");
                            }
                        }

                        throw new DirectoryNotFoundException("The directory '" + path + "' was not found inside the binary storage.");
                    }
                }
                else
                {
                    using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                    {
                        string checkPrefix;
                        string checkPrefixInverted;

                        // An empty inner path matches every entry, so a recursive delete of the
                        // archive root removes all entries.
                        if (string.IsNullOrEmpty(remainingPath))
                        {
                            checkPrefix = string.Empty;
                            checkPrefixInverted = string.Empty;
                        }
                        else
                        {
                            checkPrefix = remainingPath + "/";
                            checkPrefixInverted = checkPrefix.Replace('/', '\\');
                        }

                        // The folder's own entry is remembered and deleted after its contents.
                        ZipEntry? dirEntry = null;

                        // The count doubles as a flag, so BeginUpdate is called once, and only if
                        // something is actually deleted.
                        int deleteCount = 0;

                        foreach (var entry in zipFile.Cast<ZipEntry>().Where(e => e.Name.StartsWith(checkPrefix, StringComparison.InvariantCultureIgnoreCase) || e.Name.StartsWith(checkPrefixInverted, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // A name exactly as long as the prefix is the folder's directory entry
                            // itself, e.g. "a/b/" when deleting "a/b".
                            if(entry.Name.Length == checkPrefix.Length)
                            {
                                dirEntry = entry;
                            }
                            else
                            {
                                if (recursive)
                                {
                                    if (deleteCount == 0)
                                        zipFile.BeginUpdate();

                                    zipFile.Delete(entry);
                                    deleteCount++;
                                }
                                else
                                {
                                    // In non-recursive mode the loop deletes nothing, so this
                                    // throw leaves no pending update.
                                    throw new Exception("Cannot delete directory '" + path + "' because it's not empty.");
                                }
                            }
                        }

                        if(dirEntry != null)
                        {
                            if (deleteCount == 0)
                                zipFile.BeginUpdate();

                            zipFile.Delete(dirEntry);
                            deleteCount++;
                        }

                        // Nothing matched, neither contents nor a directory entry, so the folder
                        // is reported missing and no update was started.
                        if (deleteCount == 0)
                        {
                            throw new DirectoryNotFoundException("The directory '" + path + "' was not found inside the archive.");
                        }
                        else
                        {
                            zipFile.CommitUpdate();
                        }
                    }
                }
            }
            else
            {
                throw new DirectoryNotFoundException("The directory '" + path + "' was not found.");
            }
        }

        /// <summary>
        /// Copies a source folder, which may itself be in an archive, into targetPath. An archive
        /// target is written directly in one pass; otherwise the target folder is created on disk
        /// and the copy is delegated. Each relative path is found by stripping the source path and
        /// one separator from an entry's path. For example, source "/src" and entry "/src/d/f.txt"
        /// give "d/f.txt", which is then combined with the archive inner path.
        /// </summary>
        public void CopyDirectory(string foreignSourcePath, string targetPath)
        {
            if (FS.TryDetermineExistingArchivePath(targetPath, out string archivePath, out string archiveInnerPath))
            {
                // Both paths are normalized so the Substring offset below lines up with the entry
                // paths returned by FS.GetEntries.
                foreignSourcePath = PathEx.NormalizeRooted(foreignSourcePath);
                targetPath = PathEx.NormalizeRooted(targetPath);

                var entries = FS.GetEntries(foreignSourcePath, true, false);

                if (archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var storage = BinStoragePool.Default.OpenStorage(archivePath, true))
                    {
                        foreach (var entry in entries)
                        {
                            var sourceEntryPath = entry.Item1;

                            // Directory entries are skipped, because binary storage has no folder
                            // objects and folders follow from blob names.
                            if(!entry.Item2)
                            {
                                using (var readStream = FS.OpenFile(sourceEntryPath))
                                {
                                    var targetEntryPath = PathEx.Combine(archiveInnerPath, sourceEntryPath.Substring(foreignSourcePath.Length + 1));

                                    SingleBlob sb;

                                    // An existing blob under the target name is reused and
                                    // overwritten. A different object type under that name aborts
                                    // the copy.
                                    var existingSO = storage.Resource.Get(targetEntryPath);

                                    if (existingSO == null)
                                    {
                                        sb = new SingleBlob(storage.Resource, targetEntryPath);
                                        storage.Resource.Add(sb);
                                    }
                                    else if (existingSO is SingleBlob sbExisting)
                                    {
                                        sb = sbExisting;
                                    }
                                    else
                                    {
                                        throw new Exception("Stored Object'" + targetEntryPath + "' of a different type already exists");
                                    }

                                    byte[]? data = null;
                                    int length = 0;

                                    // The whole source is read into data. Only the first length
                                    // bytes are valid, so the write is limited to them.
                                    readStream.Stream.ReadRestOfStream(ref data, ref length);

                                    sb.Write(new ReadOnlySpan<byte>(data, 0, length), length, WriteSingleBlobStreamHandler.GetCompressionType(targetEntryPath));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The Disposer wraps the zip file's using block, so the source streams outlive
                    // the zip. This matters because SharpZipLib reads each added data source
                    // during CommitUpdate, not when Add is called.
                    using (var disposer = new Disposer())
                    {
                        using (var zipFile = new ZipFile(archivePath, ZipHelpers.ZipStringCodec))
                        {
                            // All additions and replacements go into a single update, so the
                            // archive is rewritten once at CommitUpdate.
                            zipFile.BeginUpdate();

                            foreach (var entry in entries)
                            {
                                var sourceEntryPath = entry.Item1;
                                var isDirectory = entry.Item2;

                                var targetEntryPath = PathEx.Combine(archiveInnerPath, sourceEntryPath.Substring(foreignSourcePath.Length + 1));

                                if (isDirectory)
                                {
                                    string checkName = targetEntryPath + "/";
                                    string checkNameInv = checkName.Replace('/', '\\');

                                    // A folder is added only if no directory entry exists in
                                    // either separator spelling, so repeated copies do not
                                    // duplicate folder entries.
                                    if (zipFile.GetEntry(checkName) == null && zipFile.GetEntry(checkNameInv) == null)
                                    {
                                        zipFile.AddDirectory(checkName);
                                    }
                                }
                                else
                                {
                                    string checkName = targetEntryPath;
                                    string checkNameInv = checkName.Replace('/', '\\');

                                    var existingEntry = zipFile.GetEntry(checkName) ?? zipFile.GetEntry(checkNameInv);

                                    // An existing file entry in either spelling is deleted first,
                                    // so the copied file replaces it.
                                    if (existingEntry != null)
                                    {
                                        zipFile.Delete(existingEntry);
                                    }

                                    // The stream is registered with the Disposer and stays open
                                    // until the update is committed.
                                    var readStream = disposer.Register(FS.OpenFile(sourceEntryPath));

                                    zipFile.Add(new CustomStaticDataSource(readStream.Stream), targetEntryPath);
                                }
                            }

                            zipFile.CommitUpdate();
                        }
                    }
                }

                return;
            }

            // Reached only for a target outside any archive. The target folder is created on disk
            // before copying.
            if (!Directory.Exists(targetPath))
                Directory.CreateDirectory(targetPath);

            // A plain disk source is copied with FileHelpers; any other source goes through
            // FS.CopyDirectoryFallback.
            if (FS.IsExistingNormalDirectory(foreignSourcePath))
            {
                FileHelpers.copyDirectory(foreignSourcePath, targetPath);
            }
            else
            {
                FS.CopyDirectoryFallback(foreignSourcePath, targetPath);
            }
        }

        /// <summary>
        /// Write handler for a new zip entry. Written bytes collect in a MemoryStream, which is
        /// registered as the entry's data source when the object is constructed. The zip reads it
        /// through GetSource when Dispose commits the update. All data must therefore be written
        /// before disposal, and the object owns the zip file it was given.
        /// </summary>
        public class AddZipEntryStream : IStaticDataSource, IStreamHandler, IDisposable
        {
            private ZipFile zipFile;
            private Stream stream;

            /// <summary>
            /// Starts the update and adds this object under innerPath straight away. Nothing is
            /// written to the archive until Dispose calls CommitUpdate.
            /// </summary>
            public AddZipEntryStream(ZipFile zipFile, string innerPath)
            {
                this.zipFile = zipFile;

                this.zipFile.BeginUpdate();
                this.stream = new MemoryStream();

                this.zipFile.Add(this, innerPath);
            }

            public Stream Stream
            {
                get
                {
                    return stream;
                }
            }

            /// <summary>
            /// Rewinds first because the writer left the position at the end of its data. Without
            /// this, the zip would read no bytes.
            /// </summary>
            public Stream GetSource()
            {
                stream.Seek(0, SeekOrigin.Begin);

                return stream;
            }

            /// <summary>
            /// Commits the pending update, which writes the buffered bytes into the archive. Then
            /// the zip file and the buffer are disposed.
            /// </summary>
            public void Dispose()
            {
                if (zipFile != null)
                {
                    zipFile.CommitUpdate();

                    MiscHelpers.Dispose(ref zipFile);
                    MiscHelpers.Dispose(ref stream);
                }
            }
        }
    }
}
