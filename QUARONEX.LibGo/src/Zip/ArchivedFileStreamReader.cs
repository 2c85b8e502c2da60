/*
 * Reads one entry of a zip archive as a stream. OpenStream opens the archive and looks the entry
 * up three ways in turn: by its inner path, by that path with forward slashes, then by the first
 * entry whose full name matches an optional fallback pattern. The archive and the entry stream
 * both stay open until DisposeStream closes them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Zip
{
    public class ArchivedFileStreamReader : FileStreamReader
    {
        private readonly Regex fallBackPattern;

        private Stream stream;
        private ZipArchive zipFile;

        public string ArchivePath { get; }
        public string InnerPath { get; private set; }

        public ArchivedFileStreamReader(string filePath, string archivePath, string innerPath, Regex fallBackPattern = null)
            : base(filePath)
        {
            ArchivePath = archivePath;
            InnerPath = innerPath;
            this.fallBackPattern = fallBackPattern;
        }

        public override Stream OpenStream()
        {
            if (stream != null)
                return stream;

            zipFile = ZipFile.Open(ArchivePath, ZipArchiveMode.Read, ZipHelpers.OpenReadEncoding);

            var zipEntry = zipFile.GetEntry(InnerPath);
            // Zip entry names normally use forward slashes, so a backslash path is retried in that
            // form.
            if (zipEntry == null) zipEntry = zipFile.GetEntry(InnerPath.Replace('\\', '/'));

            if (zipEntry == null && fallBackPattern != null)
            {
                foreach (var entry in zipFile.Entries.Where(e => fallBackPattern.IsMatch(e.FullName)))
                {
                    // A fallback match also rewrites InnerPath with the platform separator, so
                    // error text and callers see the name actually used.
                    zipEntry = entry;
                    if (Path.DirectorySeparatorChar == '\\')
                        InnerPath = zipEntry.FullName.Replace('/', '\\');
                    else 
                        InnerPath = zipEntry.FullName.Replace('\\', '/');
                    break;
                }
            }

            // When this throws, the archive stays open until DisposeStream is called.
            if (zipEntry == null)
                throw new Exception("Could not find file entry with '" + InnerPath + "'");

            stream = zipEntry.Open();

            return stream;
        }

        public override void DisposeStream()
        {
            if (stream != null)
            {
                // The entry stream is closed before the archive that owns it.
                stream.Dispose();
                stream = null;
            }

            if (zipFile != null)
            {
                zipFile.Dispose();
                zipFile = null;
            }
        }
    }
}
