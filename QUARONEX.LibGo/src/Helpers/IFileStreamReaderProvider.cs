/*
 * Supplies file stream readers and stream lengths for file paths, ranked by Priority.
 */
namespace QUARONEX.LibGo.Helpers
{
    public interface IFileStreamReaderProvider
    {
        int Priority { get; }

        bool TryGetStreamLength(string filePath, out long length);
        FileStreamReader GetFileStreamReader(string filePath);
    }
}
