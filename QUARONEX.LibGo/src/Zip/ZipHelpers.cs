/*
 * Creates and unpacks archives. ZipFolder writes a directory tree into a new zip using the
 * built-in compression classes. The ExtractAll overloads unpack a zip from a path or a stream
 * using SharpZipLib, ExtractGZipFile decompresses a single gzip file, and OpenStream opens one
 * entry inside a zip for reading. Every SharpZipLib reader here is built with ZipStringCodec,
 * which reads entry names using OpenReadEncoding, so changing that field affects every archive
 * opened afterwards. The extract methods reject entries that would land outside the destination
 * and skip existing files unless overwrite is set.
 */
using System.Text;
using QUARONEX.LibGo.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using static System.IO.Compression.ZipFileExtensions;
namespace QUARONEX.LibGo.Zip;

public static class ZipHelpers
{
    /// <summary>
    /// Tries to provide a fallback for compatibility with older zip resources that are encoded with DOS character encoding.
    /// <para>Ideally we would fill the zip.StringCodec later through .ZipFile.OpenRead(archivePath) which seems to expose a setter,
    /// however that is not a public API, so we need to know the encoding ahead of time! 
    /// </para>Further reading:  https://github.com/dotnet/runtime/blob/c34fcf2dc4372307cf3f8191d1f7b247c806c7f5/src/libraries/System.IO.Compression/src/System/IO/Compression/ZipArchive.cs#L163
    /// </summary>
    public static StringCodec ZipStringCodec => StringCodec.FromEncoding(OpenReadEncoding);

    /// <summary>
    /// For destinations with zip files encoded in DOS encoding.
    /// <para>This ensures we read back the same strings as if we were on a DOS system.</para>
    /// </summary>
    public static Encoding OpenReadEncoding = AdditionalEncodings.GetEncoding(850);

    public static void ZipFolder(string destinationArchiveFileName, string sourceDirectoryName, string pathInArchive, System.IO.Compression.CompressionLevel compressionLevel)
    {
        // Both paths are made full so that the source's full name can be cut from each item's full
        // name to get its relative path.
        sourceDirectoryName = FileHelpers.GetFullPath(sourceDirectoryName);
        destinationArchiveFileName = FileHelpers.GetFullPath(destinationArchiveFileName);
        pathInArchive = FileHelpers.FolderNameWithFinalBSlash(pathInArchive);
        // Create mode opens a new file, so the call fails if the destination archive already
        // exists.
        using (var zip = System.IO.Compression.ZipFile.Open(destinationArchiveFileName, System.IO.Compression.ZipArchiveMode.Create))
        {
            var isFolderEmpty = true;
            var di = new System.IO.DirectoryInfo(sourceDirectoryName);
            var prefixToCut = di.FullName;
            foreach (var fse in di.EnumerateFileSystemInfos("*", System.IO.SearchOption.AllDirectories))
            {
                isFolderEmpty = false;
                // The relative part is everything after the source folder's full name, with
                // leading separators trimmed. For source C:\src and file C:\src\a\b.txt it is
                // a\b.txt, placed after pathInArchive.
                var lengthToTake = fse.FullName.Length - prefixToCut.Length;
                string entryName = pathInArchive + fse.FullName.Substring(prefixToCut.Length, lengthToTake).TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                // Files get entries with their data. Directories get an entry only when empty,
                // because the paths of their files already imply the non-empty ones.
                if (fse is System.IO.FileInfo file)
                {
                    var entry = zip.CreateEntryFromFile(fse.FullName, entryName, compressionLevel);
                }
                else if (fse is System.IO.DirectoryInfo dir && dir.IsDirectoryEmpty())
                {
                    zip.CreateEntry(entryName.FolderNameWithFinalBSlash());
                }
            }
            // A source with no files or folders at all still gets one entry for pathInArchive, so
            // that folder exists in the archive; with an empty pathInArchive the archive stays
            // empty.
            if (isFolderEmpty && !string.IsNullOrEmpty(pathInArchive))
            {
                zip.CreateEntry(pathInArchive);
            }
        }
    }

    /// <summary>
    /// When baseDir is given, the first segment of every entry name is replaced by it before the
    /// target path is built.
    /// </summary>
    public static void ExtractAll(string sourceArchiveFileName, string destinationDirectoryName, bool overwrite = false, string? baseDir = null)
    {
        if (sourceArchiveFileName == null)
        {
            throw new ArgumentNullException(nameof(sourceArchiveFileName));
        }

        if (destinationDirectoryName == null)
        {
            throw new ArgumentNullException(nameof(destinationDirectoryName));
        }

        using var zf = new ZipFile(sourceArchiveFileName, ZipStringCodec);
        // The destination is created first and given a trailing separator so the StartsWith test
        // below rejects sibling folders: with C:\out\ as destination, C:\out2\x fails the test.
        var destinationDirectoryFullPath = System.IO.Directory.CreateDirectory(destinationDirectoryName).FullName;
        if (!System.IO.Path.EndsInDirectorySeparator(destinationDirectoryFullPath))
        {
            destinationDirectoryFullPath += System.IO.Path.DirectorySeparatorChar;
        }
        foreach (ZipEntry entry in zf)
        {
            var entryName = entry.Name;
            if (!string.IsNullOrEmpty(baseDir))
            {
                entryName = ReplaceBaseDir(entryName, baseDir!);
            }
            string fileDestinationPath = FileHelpers.GetFullPath(System.IO.Path.Combine(destinationDirectoryFullPath, entryName));

            // An entry whose .. segments resolve outside the destination throws and stops
            // extraction; entries already written stay on disk.
            if (!fileDestinationPath.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.IO.IOException("IO_ExtractingResultsInOutside");
            }

            // A name ending in a separator has no file-name part and is treated as a directory
            // entry.
            if (System.IO.Path.GetFileName(fileDestinationPath).Length == 0)
            {
                // If it's a directory, it shouldn't have data
                if (entry.Size != 0)
                {
                    throw new System.IO.IOException("IO_DirectoryNameWithData");
                }

                System.IO.Directory.CreateDirectory(fileDestinationPath);
            }
            else
            {
                // An existing file is skipped unless overwrite is set, in which case it is deleted
                // and written again. The parent folder is created because no entry for it may
                // exist or it may come later.
                if (System.IO.File.Exists(fileDestinationPath))
                {
                    if (!overwrite)
                    {
                        continue;
                    }
                    System.IO.File.Delete(fileDestinationPath);
                }

                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileDestinationPath)!);
                using var file = System.IO.File.Create(fileDestinationPath);
                using var zipEntry = zf.GetInputStream(entry);
                zipEntry.CopyTo(file);
            }
        }
    }

    /// <summary>
    /// Decompresses one gzip stream from zip into file. The target is created or truncated before
    /// reading begins, so a failed read leaves a partial file behind.
    /// </summary>
    public static void ExtractGZipFile(string zip, string file)
    {
        using var fileToDecompressAsStream = System.IO.File.Open(zip, System.IO.FileMode.Open);
        using var fileToSaveAsStream = System.IO.File.Create(file);
        using var sourceStream = new System.IO.Compression.GZipStream(fileToDecompressAsStream, System.IO.Compression.CompressionMode.Decompress);
        sourceStream.CopyTo(fileToSaveAsStream);
    }

    private static string ReplaceBaseDir(string entryName, string baseDir)
    {
        bool directoryMode = entryName.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString());
        directoryMode |= entryName.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString());
        // Empty pieces are dropped, so leading or doubled separators do not change which segment
        // gets replaced.
        var splits = entryName.Split(new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
        // Example: old/sub/a.txt with baseDir new becomes new, sub and a.txt joined by
        // Path.Combine with the platform separator. A trailing separator is added back for
        // directory entries.
        splits[0] = baseDir;
        var newPath = System.IO.Path.Combine(splits);
        if (directoryMode)
        {
            newPath = newPath + System.IO.Path.DirectorySeparatorChar;
        }

        return newPath;
    }


    /// <summary>
    /// Follows the same steps as the path overload, except that baseDir is not supported and the
    /// parent folder is created before the existence check.
    /// </summary>
    public static void ExtractAll(System.IO.Stream sourceArchiveStream, string destinationDirectoryName, bool overwrite = false)
    {
        if (sourceArchiveStream == null)
        {
            throw new ArgumentNullException(nameof(sourceArchiveStream));
        }

        if (destinationDirectoryName == null)
        {
            throw new ArgumentNullException(nameof(destinationDirectoryName));
        }

        // leaveOpen: false means the caller's stream is closed when extraction ends, even if it
        // fails.
        using var zf = new ZipFile(sourceArchiveStream, leaveOpen: false, ZipStringCodec);
        var destinationDirectoryFullPath = System.IO.Directory.CreateDirectory(destinationDirectoryName).FullName;
        if (!System.IO.Path.EndsInDirectorySeparator(destinationDirectoryFullPath))
        {
            destinationDirectoryFullPath += System.IO.Path.DirectorySeparatorChar;
        }

        foreach (ZipEntry entry in zf)
        {
            // FullName normalizes and checks for bad characters.
            string fileDestinationPath = FileHelpers.GetFullPath(System.IO.Path.Combine(destinationDirectoryFullPath, entry.Name));

            if (!fileDestinationPath.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.IO.IOException("IO_ExtractingResultsInOutside");
            }

            if (System.IO.Path.GetFileName(fileDestinationPath).Length == 0)
            {
                // If it's a directory, it shouldn't have data
                if (entry.Size != 0)
                {
                    throw new System.IO.IOException("IO_DirectoryNameWithData");
                }

                System.IO.Directory.CreateDirectory(fileDestinationPath);
            }
            else
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileDestinationPath)!);
                if (System.IO.File.Exists(fileDestinationPath))
                {
                    if (!overwrite)
                    {
                        continue;
                    }
                    System.IO.File.Delete(fileDestinationPath);
                }


                using var file = System.IO.File.Create(fileDestinationPath);
                using var zipEntry = zf.GetInputStream(entry);
                zipEntry.CopyTo(file);
            }
        }
    }

    public static IStreamHandler OpenStream(string archivePath, ref string innerPath, System.Text.RegularExpressions.Regex? fallBackPattern)
    {
        var zipInput = new ZipFile(archivePath, ZipStringCodec);
        try
        {
            var zipEntry = zipInput.GetEntry(innerPath);
            // Entry names may be stored with either slash style, so the name is retried with
            // backslashes.
            zipEntry ??= zipInput.GetEntry(innerPath.Replace('/', '\\'));
            if (zipEntry is null && fallBackPattern is not null)
            {
                // The first entry whose name matches the pattern is used, and its name is written
                // back to innerPath so the caller learns which entry was opened.
                zipEntry = zipInput.Cast<ZipEntry>().Where(e => fallBackPattern.IsMatch(e.Name)).FirstOrDefault();
                if (zipEntry is not null)
                {
                    innerPath = zipEntry.Name;
                }
            }
            if (zipEntry is null)
            {
                throw new Exception($"Could not find file entry with '{innerPath}'");
            }

            // On success the archive is not closed here; it is handed to the handler together with
            // the entry stream.
            return new AdditionalDisposeStreamHandler(zipInput.GetInputStream(zipEntry), zipInput);
        }
        catch
        {
            // Any failure, including a missing entry, closes the archive before the exception is
            // rethrown.
            zipInput.Close();
            throw;
        }
    }
}
