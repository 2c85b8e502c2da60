namespace QUARONEX.LibGo.Helpers
{
    public static partial class FileHelpers
    {
        /// <summary>
        /// True when the folder holds neither files nor subfolders.
        /// </summary>
        public static bool IsDirectoryEmpty(this DirectoryInfo directory)
        {
            return !directory.EnumerateFileSystemInfos().Any();
        }
    }
}
