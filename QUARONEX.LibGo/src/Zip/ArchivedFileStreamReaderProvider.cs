/*
 * Resolves paths that reach into a zip archive. It walks leftwards over separators until a prefix
 * is an existing file, takes that file as the archive and the rest of the path as the entry name.
 * TryGetStreamLength gets the entry's size from GetZipEntryLength, which
 * BinStorageStreamReaderProvider also calls. GetFileStreamReader returns an
 * ArchivedFileStreamReader without opening anything.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Zip
{
    public class ArchivedFileStreamReaderProvider : IFileStreamReaderProvider
    {
        public bool TryGetStreamLength(string filePath, out long length)
        {
            //old project backup links were to the exact archive path
            //new project backup links are to a directory in the archive that contains the project
            int index = filePath.Length;
            do
            {
                // Example with '/' separators: for /data/p.zip/dir/f.txt, the path /data/p.zip/dir
                // is checked first, then /data/p.zip. The second exists, giving the entry
                // dir/f.txt.
                index = filePath.LastIndexOf(Path.DirectorySeparatorChar, index - 1);
                if (index <= 0)
                    break;
                string zipFilePath = filePath.Substring(0, index);
                // Any existing file is taken as the archive; opening it as a zip decides the rest.
                if (File.Exists(zipFilePath))
                {
                    length = GetZipEntryLength(zipFilePath, filePath.Substring(index + 1));
                    return true;
                }
            } while (true);

            length = -1;
            return false;
        }

        /// <summary>
        /// Opens the archive only for the lookup and closes it before returning. The lookup order
        /// matches ArchivedFileStreamReader: exact name, then the forward-slash name, then the
        /// first pattern match.
        /// </summary>
        public static long GetZipEntryLength(string zipFilePath, string innerPath, Regex fallBackPattern = null)
        {
            using (var zipFile = ZipFile.Open(zipFilePath, ZipArchiveMode.Read, ZipHelpers.OpenReadEncoding))
            {
                var zipEntry = zipFile.GetEntry(innerPath);
                if (zipEntry == null) zipEntry = zipFile.GetEntry(innerPath.Replace('\\', '/'));

                if (zipEntry == null && fallBackPattern != null)
                {
                    foreach (var entry in zipFile.Entries.Where(e => fallBackPattern.IsMatch(e.FullName)))
                    {
                        zipEntry = entry;
                        if (Path.DirectorySeparatorChar == '\\')
                            innerPath = zipEntry.FullName.Replace('/', '\\');
                        else
                            innerPath = zipEntry.FullName.Replace('\\', '/');
                        break;
                    }
                }

                if (zipEntry == null)
                    throw new Exception("Could not find file entry with '" + innerPath + "'");

                // ZipArchiveEntry.Length is the uncompressed size of the entry.
                return zipEntry.Length;
            }
        }

        public FileStreamReader GetFileStreamReader(string filePath)
        {
            //old project backup links were to the exact archive path
            //new project backup links are to a directory in the archive that contains the project
            int index = filePath.Length;
            do
            {
                index = filePath.LastIndexOf(Path.DirectorySeparatorChar, index - 1);
                if (index <= 0)
                    break;
                string zipFilePath = filePath.Substring(0, index);
                if (File.Exists(zipFilePath))
                {
                    // The archive is not opened here, so a missing entry only shows up on
                    // OpenStream.
                    return new ArchivedFileStreamReader(filePath, zipFilePath, filePath.Substring(index + 1));
                }
            } while (true);

            return null;
        }

        public int Priority { get; }

        /// <summary>
        /// The default 3000 sorts after the binary-storage provider's 2000, so that provider sees
        /// .cmp paths first.
        /// </summary>
        public ArchivedFileStreamReaderProvider(int priority = 3000)
        {
            Priority = priority;
        }
    }
}
