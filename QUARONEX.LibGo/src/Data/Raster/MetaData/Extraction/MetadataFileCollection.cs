using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    /// <summary>
    /// This collection holds all streams that are generated for a given metadata file collection.<br />
    /// These streams are probably:<br />
    /// - original streams of original files<br />
    /// - a decompressed versions of compressed files<br />
    /// - streams from full metadata import instead of reading json or xml files.
    /// </summary>
    public sealed class MetadataFileCollection : IDisposable
    {
        /// <summary>
        /// Each entry holds file ID, display name, stream handler and the optional XML namespaces.
        /// </summary>
        private readonly List<Tuple<int, string, IStreamHandler, List<NamespaceInfo>?>> files;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataFileCollection"/> class.
        /// </summary>
        /// <param name="fileEntries">The metadata file entries.</param>
        /// <param name="baseDir">The file source base directory.</param>
        /// <param name="baseName">Name of the base file.</param>
        public MetadataFileCollection(IEnumerable<MetadataFileEntry> fileEntries, string baseDir, string baseName)
        {
            files = new List<Tuple<int, string, IStreamHandler, List<NamespaceInfo>?>>();

            foreach (var entry in fileEntries)
            {
                // Special Treatment for GDAL metadata. In general we should always use
                // this workflow but to be sure do it only for the new added GDAL extraction.
                IStreamHandler stream;
                // GDAL entries are read through the raster reader; all others open the file
                // directly.
                if (entry is GdalMetadataFileEntry me)
                    stream = OpenGdalMetaData(entry, baseDir, baseName, me.RasterOpenOption);
                else
                    stream = OpenStream(entry, baseDir, baseName);

                var fileStream = stream.Stream as FileStream;
                // Entries without ID get ID 0; non-file streams are named from the base name plus
                // the extension of the search token.
                files.Add(Tuple.Create(entry.ID ?? 0, fileStream != null ? PathEx.GetFileName(fileStream.Name) : baseName + PathEx.GetExtension(entry.SearchToken), stream, (entry as XmlMetadataFileEntry)?.Namespaces));
            }
        }

        /// <summary>
        /// Gets the names.
        /// </summary>
        /// <value>The names.</value>
        public IEnumerable<string> Names
        {
            get { return files.Select(f => f.Item2); }
        }

        /// <summary>
        /// Frees all associated streams.
        /// </summary>
        public void Dispose()
        {
            // Handlers are disposed before the list is cleared so no stream stays open after
            // disposal.
            foreach (var sh in files.Select(tuple => tuple.Item3))
            {
                sh?.Dispose();
            }

            files.Clear();
        }

        /// <summary>
        /// Gets a certain stream that is identified by its ID.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>stream if the ID is found; null otherwise.</returns>
        public Stream? GetStream(int id)
        {
            var entry = GetEntry(id);
            return entry?.Item3?.Stream;
        }

        /// <summary>
        /// Gets a namespace list of a given file.
        /// </summary>
        /// <param name="id">The metadata file ID.</param>
        /// <returns>list of `NamespaceInfo` if the ID is found; null otherwise.</returns>
        public IList<NamespaceInfo> GetNamespaces(int id)
        {
            // Unknown IDs still throw in GetEntry; only an empty collection yields the empty list.
            var entry = GetEntry(id);
            return entry?.Item4 ?? new List<NamespaceInfo>();
        }

        /// <summary>
        /// Finds a metadata file entry by an ID.
        /// </summary>
        /// <param name="id">The metadata ID.</param>
        /// <returns>Tuple of (file ID, file name, property and namespace list) if the ID is found; null otherwise.</returns>
        private Tuple<int, string, IStreamHandler, List<NamespaceInfo>?>? GetEntry(int id)
        {
            // An empty collection returns null instead of throwing, so callers get a null stream.
            if (files.Count == 0)
                return null;

            var entry = files.FirstOrDefault(tuple => tuple.Item1 == id);
            if (entry == null)
                throw new MetadataException($"Metadata File with fileID = {id} not found.",
                                            ErrorType.InvalidLoadingInfo);

            return entry;
        }

        /// <summary>
        /// Open a stream to a file or to a sub-archive of a compacted file.
        /// </summary>
        /// <param name="fileEntry">The file entry.</param>
        /// <param name="baseDir">The base dir.</param>
        /// <param name="baseName">Name of the base file.</param>
        /// <returns>a stream accessing the file.</returns>
        private static IStreamHandler OpenStream(MetadataFileEntry fileEntry, string baseDir, string baseName)
        {
            try
            {
                // The exact name is tried first, with wildcards stripped from the search token;
                // failures here are ignored so the wildcard search can run.
                var file = PathEx.Combine(baseDir, fileEntry.RelativePath ?? String.Empty,
                                          baseName + fileEntry.SearchToken.Replace("*", ""));
                if (FS.FileExists(file))
                    return FS.OpenFile(file);
            } catch {}

            // The first match of the wildcard search is used; with no match the open below fails.
            var testedFileName =
                (FS.GetFilesEx(Path.Combine(baseDir, fileEntry.RelativePath ?? String.Empty), fileEntry.SearchToken)
                   .FirstOrDefault());
            try
            {
                return FS.OpenFile(testedFileName);
            }
            catch (Exception ex)
            {
                // The error names the search token when no file was found.
                testedFileName = testedFileName.WithDefault(fileEntry.SearchToken);
                throw new MetadataException("Can't open file " + testedFileName + ".", testedFileName,
                                            ErrorType.FileNotFound, ex);
            }
        }
        
        private static IStreamHandler OpenGdalMetaData(MetadataFileEntry fileEntry, string baseDir, string baseName, string? openOptions)
        {
            string? testedFileName = null;

            try
            {
                // The exact name uses only the extension of the search token, unlike plain files.
                var file = PathEx.Combine(baseDir, fileEntry.RelativePath ?? String.Empty,
                                          baseName + PathEx.GetExtension(fileEntry.SearchToken));
                if (FS.FileExists(file))
                    testedFileName = file;
            } catch {}

            if (string.IsNullOrEmpty(testedFileName))
                testedFileName = FS.GetFilesEx(PathEx.Combine(baseDir, fileEntry.RelativePath ?? String.Empty), fileEntry.SearchToken).FirstOrDefault();

            try
            {
                // The open options are appended to the file name; the metadata is copied into
                // memory so the raster can be closed at once.
                using (var raster = RasterCreator.OpenRasterReader(testedFileName + openOptions, false, NeverCreatePyramid.Instance))
                    return new NormalStreamHandler(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(RasterOnlyLoadingInfo.GetDefaultMetadata(raster).ToString())));
            }
            catch (Exception e)
            {
                throw new MetadataException("Can't open file " + testedFileName + ".", testedFileName,
                                            ErrorType.Unknown, e);
            }
        }
    }
}
