using System.Collections.Generic;
using System.IO;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// The file-set rules (raster side files, shapefile parts, free names) are FS's; these
    /// members hand on to it.
    /// </summary>
    public static partial class FileHelpers
    {
        /// <summary>
        /// Deletes the shapefile with all its parts (.shx, .dbf, .prj ...).
        /// </summary>
        public static void DeleteShapeFile(this string filePath) => FS.DeleteShapeFile(filePath);

        /// <summary>
        /// Deletes the raster with its world, statistics and pyramid files.
        /// </summary>
        public static void DeleteRasterFiles(this string filePath) => FS.DeleteRasterFiles(filePath);

        public static IEnumerable<string> GetRasterPyramidFiles(string filePath) => FS.GetRasterPyramidFiles(filePath);

        /// <summary>
        /// Copies every part of the shapefile source to the shapefile target, each part
        /// keeping its extension.
        /// </summary>
        public static void CopyShapeFile(string source, string target)
        {
            string sourceBase = Path.Combine(Path.GetDirectoryName(source) ?? string.Empty, Path.GetFileNameWithoutExtension(source));
            string targetBase = Path.Combine(Path.GetDirectoryName(target) ?? string.Empty, Path.GetFileNameWithoutExtension(target));
            foreach (var part in FS.GetShapeFileFiles(source))
                FS.CopyFile(part, targetBase + part.Substring(sourceBase.Length), true);
        }

        /// <summary>
        /// The path folder\fileName+extension, the name bumped by MiscHelpers.nextName until
        /// no file or folder has it; with createFolder the folder is created.
        /// </summary>
        public static string getFreeFilePath(string folder, string fileName, string extension, bool createFolder = false)
            => FS.GetFreeFilePath(folder, fileName, extension, createFolder);
    }
}
