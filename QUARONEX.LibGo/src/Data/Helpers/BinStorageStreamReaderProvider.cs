/*
 * Resolves paths that point inside an archive file by walking up the path until a prefix names an
 * existing file. Prefixes ending in .cmp are read as binary storage through
 * BinStorageFileStreamReader. Any other existing file is read as a zip archive through
 * ArchivedFileStreamReader. TryGetStreamLength and GetFileStreamReader use the same walk, and
 * FileStreamReader tries registered providers in ascending Priority order.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Zip;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class BinStorageStreamReaderProvider : IFileStreamReaderProvider
    {
        public bool TryGetStreamLength(string filePath, out long length)
        {
            //old project backup links were to the exact archive path
            //new project backup links are to a directory in the archive that contains the project
            int index = filePath.Length;
            do
            {
                // Each step moves to the next separator to the left. Example: for
                // C:\a\b.cmp\p\x.dat, the path C:\a\b.cmp\p is checked first, then C:\a\b.cmp. The
                // second exists, so the inner path becomes p\x.dat.
                index = filePath.LastIndexOf(Path.DirectorySeparatorChar, index - 1);
                // The walk stops at a separator at position 0 or when none is left, so a
                // root-level prefix is never taken as the archive.
                if (index <= 0)
                    break;
                string zipFilePath = filePath.Substring(0, index);
                if (File.Exists(zipFilePath))
                {
                    string innerPath = filePath.Substring(index + 1);
                    if (zipFilePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        using (var binStorage = BinStoragePool.Default.OpenStorage(zipFilePath, false, 8, 0))
                        {
                            var file = binStorage.Resource.Get(innerPath.Replace('/', '\\'));

                            // A missing or non-blob entry throws instead of returning false, so
                            // later providers are not tried.
                            if (file == null)
                                throw new Exception("Could not find stored object entry with '" + innerPath + "'");

                            if (file is SingleBlob sb)
                            {
                                // Reports the uncompressed size, which is the byte count the
                                // reader's stream will hold.
                                length = sb.UncompressedLength;
                                return true;
                            }
                            else
                                throw new Exception("The stored object entry '" + innerPath + "' is not a single blob.");
                        }
                    }
                    else
                    {
                        // Any other existing file is treated as a zip archive.
                        length = ArchivedFileStreamReaderProvider.GetZipEntryLength(zipFilePath, filePath.Substring(index + 1));
                        return true;
                    }
                }
            } while (true);

            length = -1;
            return false;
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
                    string innerPath = filePath.Substring(index + 1);
                    if (zipFilePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // No storage is opened here; BinStorageFileStreamReader opens it on the
                        // first OpenStream call, so a missing entry only shows up then.
                        return new BinStorageFileStreamReader(filePath, zipFilePath, innerPath);
                    }
                    else
                    {
                        return new ArchivedFileStreamReader(filePath, zipFilePath, filePath.Substring(index + 1));
                    }
                }
            } while (true);

            // Null means no prefix exists as a file, which lets the next provider try.
            return null;
        }

        public int Priority { get; }

        /// <summary>
        /// The default 2000 sorts ahead of ArchivedFileStreamReaderProvider's default 3000.
        /// </summary>
        public BinStorageStreamReaderProvider(int priority = 2000)
        {
            Priority = priority;
        }
    }
}
