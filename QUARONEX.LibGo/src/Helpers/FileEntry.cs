/*
 * Immutable holder for a file name, its subfolder and a PatchAppHost value, as listed in
 * ExtensionConfig.FileEntries.
 */
namespace QUARONEX.LibGo.Helpers
{
    public class FileEntry
    {
        public readonly string File;
        public readonly string SubFolder;
        public readonly string PatchAppHost;

        public FileEntry(string file, string subFolder, string patchAppHost)
        {
            File = file;
            SubFolder = subFolder;
            PatchAppHost = patchAppHost;
        }
    }
}
