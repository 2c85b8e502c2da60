/*
 * Caches tile bytes as one file per tile in a folder tree keyed by level, x and y, and reads them
 * back into a caller's buffer. The file's existence is the only record that a tile is cached.
 * Streams are closed after each call, so Dispose has nothing to release. Tile info is not
 * supported: nothing is saved and lookups return false.
 */
using System.Buffers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class FileBasedTileCacheStorage : ITileCacheStorage, IDisposable
{
    private readonly string cacheFolderPath;

    public string BasePath => cacheFolderPath;

    public FileBasedTileCacheStorage(string cacheFolderPath) => this.cacheFolderPath = cacheFolderPath;

    /// <summary>
    /// The path is &lt;folder&gt;/&lt;level&gt;/&lt;x&gt;/&lt;y&gt;.cache. For example, level 3, x
    /// 5, y 7 gives "3/5/7.cache".
    /// </summary>
    private string getCacheFilePath(int level, int x, int y) => Path.Combine(cacheFolderPath, level.ToString(), x.ToString(), y + ".cache");

    public bool HasTileCached(int level, int x, int y) => File.Exists(getCacheFilePath(level, x, y));

    public bool GetTile(int level, int x, int y, BufferHandler<byte> bufferHandler)
    {
        string filePath = getCacheFilePath(level, x, y);
        if (File.Exists(filePath))
        {
            using (FileStream fs = File.OpenRead(filePath))
            {
                // The buffer is reset only when the file exists; on a miss its contents stay
                // untouched and false is returned.
                bufferHandler.Reset();
                fs.ReadRestOfStream(bufferHandler);
            }
            return true;
        }

        return false;
    }

    public void SaveTile(int level, int x, int y, IMemoryOwner<byte> image)
    {
        // The method owns the image and disposes it on every path, including when the write
        // throws.
        using(image)
        {
            string imagePath = getCacheFilePath(level, x, y);
            string dirPath = Path.GetDirectoryName(imagePath) !;
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);

            // CreateNew throws if the tile file already exists, so saved tiles are never
            // overwritten.
            using (FileStream fs = File.Open(imagePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                fs.Write(image.Memory.Span);
        }
    }

    public void Dispose()
    {
    }

    #region Copyrights
    public bool SupportsTileInfo => false;

    public void SaveTileInfo(int level, int x, int y, string[] copyrights, int startDate, int endDate)
    {
    }

    public bool GetTileInfo(int level, int x, int y, CopyrightsHelper? copyrightsHelper, CaptureDateRangeHelper? dateRangesHelper) => false;
    #endregion
}
