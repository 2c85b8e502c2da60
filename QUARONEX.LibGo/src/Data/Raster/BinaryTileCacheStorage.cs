/*
 * Caches web map tiles in one main ".cache" binary storage beside the cache folder path, plus
 * per-instance temporary ".cachetmp" write files. The constructor first merges leftover temp files
 * into the main file, then opens the main file through the shared storage pool. New tiles always
 * go to a lazily created temp file of this instance, either directly or queued to a parallel write
 * waiter. Lookups check the main file, then temp files that could not be merged, then this
 * instance's temp file, and finally an optional folder-based cache. Dispose waits for queued
 * writes before closing the storages.
 */
using System.Buffers;
using System.Diagnostics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using Microsoft.Extensions.Logging;
namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Implements IItemWorker so the write waiter can call RunWorkItem for queued saves.
/// </summary>
public sealed class BinaryTileCacheStorage : ITileCacheStorage, IDisposable, IItemWorker<(int level, int x, int y, IMemoryOwner<byte> image)>
{
    /// <summary>
    /// Minimum number of seconds between attempts to reopen a main cache file that could not be
    /// opened.
    /// </summary>
    private const int retryOpenMainSecs = 5;

    private readonly string cacheFolderPath;
    private readonly ThreadSafeItemWorkerWaiter<(int level, int x, int y, IMemoryOwner<byte> image)>? writeWaiter;
    private readonly object openMainCacheLockObject = new();
    /// <summary>
    /// Stopwatch timestamp of the last attempt to open the main file, used to throttle retries.
    /// </summary>
    private long lastTryOpenMain;
    private SharedUsage<BinaryStorage>? mainStorageUsage;
    private CacheStorage? mainTileCache;

    /// <summary>
    /// Temp files left open because the main file could not be opened for merging; they are read in
    /// order and disposed in Dispose.
    /// </summary>
    private readonly CacheStorage[]? unmergedOthers;

    private BinaryStorage? writeStorage;
    private readonly object writeCacheLockObject = new();
    private CacheStorage? writeTileCache;

    private ITileCacheStorage? fallbackCache;

    private CompressionType compressionType;
    private bool supportsTileInfo;

    public BinaryTileCacheStorage(string cacheFolderPath, CompressionType compressionType, bool supportsTileInfo, bool useFolderFallback, int maxParallelWrites = 64)
    {
        this.supportsTileInfo = supportsTileInfo;
        List<CacheStorage>? unmergedOthersTemp = null;
        try
        {
            try
            {
                // The out list is filled before any merge step can throw, so if opening the main
                // file fails, the opened temp caches still arrive here even though the exception
                // is only logged.
                MergeTempFiles(cacheFolderPath, compressionType, true, out unmergedOthersTemp);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Problem merging TMS cache for " + cacheFolderPath);
            }
            // An empty list leaves unmergedOthers null, so the lookups skip that step.
            if (unmergedOthersTemp != null && unmergedOthersTemp.Count > 0)
                unmergedOthers = unmergedOthersTemp.ToArray();

            this.cacheFolderPath = cacheFolderPath;
            this.compressionType = compressionType;

            // try open existing storages
            lastTryOpenMain = Stopwatch.GetTimestamp();
            // Errors are logged on this first open; later retries from tryOpenMainCacheFile pass
            // false and stay silent.
            openMainCacheFile(true);

            // With a value of 1 or less there is no waiter, and SaveTile writes on the calling
            // thread.
            if (maxParallelWrites > 1)
                writeWaiter = new ThreadSafeItemWorkerWaiter<(int level, int x, int y, IMemoryOwner <byte> image)>(this, maxParallelWrites);

            if (useFolderFallback && Directory.Exists(cacheFolderPath))
                fallbackCache = new FileBasedTileCacheStorage(cacheFolderPath);
        }
        catch
        {
            // Releases whatever was opened before the failure, then rethrows the original
            // exception.
            Dispose();
            throw;
        }
    }

    #region Merge Temp Files

    /// <summary>
    /// Imports loose tile files laid out as level/x/y.cache under the folder into the main cache
    /// file beside it. The folder is removed afterwards when delete is set.
    /// </summary>
    public static void ImportFromFolder(ProcessInfo processInfo, string cacheFolderPath, bool delete, CompressionType? compressionType)
    {
        if (Directory.Exists(cacheFolderPath))
        {
            using (BinaryStorage mainStorage = new(cacheFolderPath + ".cache", true))
            {
                CacheStorage mainTileCache = new(mainStorage, compressionType, false);
                using (IProgressBar? pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_list_of_tile_files___, ProgressStyle.Marquee))
                {
                    string[] fileNames = Directory.GetFiles(cacheFolderPath, "*.cache", SearchOption.AllDirectories);
                    processInfo.ThrowIfCancellationRequested();
                    pb?.SetStyle(ProgressStyle.Continuous, ResLibGoDataStrings.Importing_tiles___);
                    pb?.SetProgress(0);
                    // Each file adds an equal share of the progress bar; with no files this is
                    // infinity, but the loop never uses it.
                    float progress = 1f / fileNames.Length;

                    foreach (string fileName in fileNames)
                    {
                        // A path ending in 12/2048/1360.cache yields level 12, x 2048 and y 1360;
                        // a folder name that is not a number makes int.Parse throw.
                        int y = int.Parse(Path.GetFileNameWithoutExtension(fileName));
                        string dirName = Path.GetDirectoryName(fileName)!;
                        int x = int.Parse(Path.GetFileName(dirName));
                        int level = int.Parse(Path.GetFileName(Path.GetDirectoryName(dirName) !));

                        // Tiles already in the main file are kept, and the file's bytes are not
                        // read.
                        if (!mainTileCache.Data.HasTile(level, x, y))
                        {
                            byte[] bytes = File.ReadAllBytes(fileName);
                            mainTileCache.Data.WriteTile(level, x, y, bytes, false);
                        }

                        if (delete)
                            File.Delete(fileName);
                        pb?.IncrementProgress(progress);
                        processInfo.ThrowIfCancellationRequested();
                    }
                }
            }
            if (delete)
                Directory.Delete(cacheFolderPath, true);
        }
    }

    public static void MergeTempFiles(string cacheFolderPath, CompressionType? compressionType) => MergeTempFiles(cacheFolderPath, compressionType, false, out _);

    /// <summary>
    /// Collects all "&lt;name&gt;_[...].cachetmp" files beside the cache folder and copies their
    /// tiles into the main file. Merged files are deleted, as are files that fail to open for any
    /// reason other than BinaryStorageAccessException. The opened temp caches are returned only
    /// when the main file cannot be opened for writing.
    /// </summary>
    public static void MergeTempFiles(string cacheFolderPath, CompressionType? compressionType, bool returnUnmergedOthers, out List<CacheStorage>? openedOthers)
    {
        openedOthers = new List<CacheStorage>();

        // Square brackets are literal in Directory.GetFiles patterns, so "tiles/osm" matches files
        // such as "osm_[k3x9qa].cachetmp", the form createWriteCache produces.
        string pattern = Path.GetFileName(cacheFolderPath) + "_[*].cachetmp";
        string[] tmpFilenames = Directory.GetFiles(Path.GetDirectoryName(cacheFolderPath) !, pattern, SearchOption.TopDirectoryOnly);

        if (tmpFilenames.Length > 0)
        {
            using var processScope = ProcessInfo.Create(out ProcessInfo processInfo, "Processing cache");
            using IProgressBar? pb = processInfo.Pbc?.Create("Processing cache", ProgressStyle.Marquee);
            List<string> filesToDelete = new();
            try
            {
                using Disposer disposer = Disposer.Create();
                foreach (string tmpFilename in tmpFilenames)
                {
                    try
                    {
                        BinaryStorage stor = new(tmpFilename, false);
                        try
                        {
                            openedOthers.Add(new CacheStorage(stor));
                        }
                        catch
                        {
                            // If the storage opens but CacheStorage fails on it, the storage is
                            // only disposed when the disposer ends; the file is not added to the
                            // list.
                            disposer.Register(stor);
                        }
                    }
                    catch (BinaryStorageAccessException)
                    {
                        // file is used by another process, ignore
                    }
                    catch (Exception exc)
                    {
                        // Files that fail to open for any other reason are treated as corrupt and
                        // deleted in the finally block.
                        GlobalLog.LogWarning($"Deleting corrupt TMS cache file {tmpFilename} ({exc.Message})");
                        filesToDelete.Add(tmpFilename);
                    }
                }
                if (openedOthers.Count > 0)
                {
                    using BinaryStorage mainStorage = new(cacheFolderPath + ".cache", true);
                    using var tmpUnmanagedBh = BufferHandler.CreateTemp<byte>();
                    // Once the main file is open for writing, every temp cache is merged, so none
                    // are returned open.
                    returnUnmergedOthers = false;
                    CacheStorage newMainTileCache = new(mainStorage, compressionType, openedOthers.Any(o => o.Info != null));
                    foreach (CacheStorage tmpTileCache in openedOthers)
                    {
                        try
                        {
                            foreach ((int level, int x, int y) in tmpTileCache.Data.EnumerateStoredTiles())
                            {
                                // A tile already in the main file, or written by an earlier temp
                                // file, is not overwritten, so the first copy found wins.
                                if (!newMainTileCache.Data.HasTile(level, x, y))
                                {
                                    if (tmpTileCache.Data.ReadTile(level, x, y, tmpUnmanagedBh))
                                    {
                                        newMainTileCache.Data.WriteTile(level, x, y, tmpUnmanagedBh.GetSpan(), false);
                                        if (newMainTileCache.Info != null && tmpTileCache.Info != null && tmpTileCache.Info.GetTileInfo(level, x, y, out string[] copyrights, out int startDate, out int endDate))
                                            newMainTileCache.Info.SetTileInfo(level, x, y, copyrights, startDate, endDate);
                                    }
                                }
                            }
                        }
                        catch(Exception exc)
                        {
                            GlobalLog.LogError(exc, "Could not merge TMS cache file '" + tmpTileCache.Storage.FilePath + "'. Deleting it.");
                        }
                        // The file is deleted even after a failed merge, so a damaged temp file is
                        // not retried on every start.
                        filesToDelete.Add(tmpTileCache.Storage.FilePath);
                    }
                }
                else
                    openedOthers = null;
            }
            finally
            {
                // Closes the temp caches unless they are to be returned. This happens after a
                // merge, or after a failure before returnUnmergedOthers was cleared when the
                // caller asked for none.
                if (openedOthers != null && !returnUnmergedOthers)
                {
                    foreach (CacheStorage tmpTileCache in openedOthers)
                    {
                        try
                        {
                            tmpTileCache.Storage.Dispose();
                        }
                        catch(Exception exc2)
                        {
                            GlobalLog.LogWarning(exc2);
                        }
                    }
                    openedOthers.Clear();
                }
                foreach (string fileToDelete in filesToDelete)
                {
                    try
                    {
                        FileHelpers.DeleteFile(fileToDelete);
                    }
                    catch(Exception exc)
                    {
                        GlobalLog.LogWarning(exc, "Could not delete '" + fileToDelete + "'.");
                    }
                }
            }
        }
    }
    #endregion

    public string BasePath => cacheFolderPath;

    public CompressionType CompressionType
    {
        get => compressionType;
        set
        {
            compressionType = value;
            // The new compression applies only to tiles written to the temp file from now on.
            if (writeTileCache != null)
                writeTileCache.Data.DataCompression = value;
        }
    }

    #region Open Read Storage


    /// <summary>
    /// Creates the main file if it is missing, then opens it through BinStoragePool with the flag
    /// false; files created or written here use true. A corrupt main file is deleted. Other
    /// failures leave mainTileCache null so later lookups retry.
    /// </summary>
    private void openMainCacheFile(bool logErrors)
    {
        string mainPath = cacheFolderPath + ".cache";

        try
        {
            if (!File.Exists(mainPath))
            {
                using BinaryStorage mainStorage = new(mainPath, true);
                _ = new CacheStorage(mainStorage, compressionType, supportsTileInfo); // we only create to init file
            }
        }
        catch(Exception exc)
        {
            // A failure is reported only if the file still does not exist, because another process
            // may have created it meanwhile.
            if (logErrors && !File.Exists(mainPath))
                GlobalLog.LogError(exc, "Could not create TMS Cache file '" + mainPath + "'.");
        }

        SharedUsage<BinaryStorage>? mainUsage = null;
        try
        {
            if (File.Exists(mainPath))
            {
                mainUsage = BinStoragePool.Default.OpenStorage(cacheFolderPath + ".cache", false);
                mainTileCache = new CacheStorage(mainUsage.Resource);
                mainStorageUsage = mainUsage;
            }
        }
        catch (CorruptBinaryStorageException)
        {
            // The pool usage is released before deleting, so the file is not held open by this
            // instance.
            mainUsage?.Dispose();
            try
            {
                GlobalLog.LogError("Deleting corrupt TMS cache file " + mainPath);
                FileHelpers.DeleteFile(mainPath);
            }
            catch (Exception exc)
            {
                if (logErrors)
                    GlobalLog.LogError(exc, "Could not delete corrupt TMS Cache file '" + mainPath + "'.");
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Checks the same sources in the same order as GetTile, but only tests whether the tile
    /// exists.
    /// </summary>
    public bool HasTileCached(int level, int x, int y)
    {
        if (mainTileCache == null)
            tryOpenMainCacheFile();

        if (mainTileCache != null && mainTileCache.Data.HasTile(level, x, y))
            return true;

        if (unmergedOthers != null)
            foreach (CacheStorage unmergedOther in unmergedOthers)
                if (unmergedOther.Data.HasTile(level, x, y))
                    return true;

        if (writeTileCache != null)
            if (writeTileCache.Data.HasTile(level, x, y))
                return true;

        if (fallbackCache != null)
            if (fallbackCache.HasTileCached(level, x, y))
                return true;

        return false;

    }

    private void tryOpenMainCacheFile()
    {
        lock (openMainCacheLockObject)
        {
            if (mainTileCache == null)
            {
                long timestamp = Stopwatch.GetTimestamp();
                long elapsedTime = timestamp - lastTryOpenMain;

                // With a Stopwatch.Frequency of 10,000,000 ticks per second, the threshold is
                // 50,000,000 ticks, so a missing main file is retried at most every 5 seconds.
                if (elapsedTime >= retryOpenMainSecs * Stopwatch.Frequency)
                {
                    lastTryOpenMain = timestamp;
                    openMainCacheFile(false);
                }
            }
        }
    }

    #endregion

    #region Copyrights
    public bool SupportsTileInfo => supportsTileInfo;

    public bool GetTileInfo(int level, int x, int y, CopyrightsHelper? copyrightsHelper, CaptureDateRangeHelper? dateRangesHelper)
    {
        if (mainTileCache == null)
            tryOpenMainCacheFile();

        List<TileInfoStoredObject> relevantObjs = new();
        TileInfoStoredObject? mainTileCacheStoredObj = mainTileCache?.Info;
        if (mainTileCacheStoredObj != null)
            relevantObjs.Add(mainTileCacheStoredObj);

        if (unmergedOthers != null)
            foreach (var unmergedTileCache in unmergedOthers)
            {
                var unmergedTileCacheStoredObj = unmergedTileCache?.Info;
                if (unmergedTileCacheStoredObj != null)
                    relevantObjs.Add(unmergedTileCacheStoredObj);
            }

        TileInfoStoredObject? writeTileCacheStoredObj = writeTileCache?.Info;
        if (writeTileCacheStoredObj != null)
            relevantObjs.Add(writeTileCacheStoredObj);

        foreach (TileInfoStoredObject ti in relevantObjs)
        {
            if (ti.GetTileInfo(level, x, y, out string[] copyrights, out int startDate, out int endDate))
            {
                if (copyrightsHelper != null && copyrights.Length > 0)
                    copyrightsHelper.AddCopyrights(copyrights);

                if (dateRangesHelper != null)
                    dateRangesHelper.AddRange(startDate, endDate);
                return true;
            }
        }

        if (fallbackCache != null && fallbackCache.SupportsTileInfo)
        {
            return fallbackCache.GetTileInfo(level, x, y, copyrightsHelper, dateRangesHelper);
        }

        return false;
    }
    #endregion

    public bool GetTile(int level, int x, int y, BufferHandler<byte> bufferHandler)
    {
        if (mainTileCache == null)
            tryOpenMainCacheFile(); // is reloaded to check for tiles that are available

        if (mainTileCache != null)
            if (mainTileCache.Data.ReadTile(level, x, y, bufferHandler))
                return true;

        if (unmergedOthers != null)
            foreach (CacheStorage unmergedOther in unmergedOthers)
                if (unmergedOther.Data.ReadTile(level, x, y, bufferHandler))
                    return true;

        if (writeTileCache != null)
            if (writeTileCache.Data.ReadTile(level, x, y, bufferHandler))
                return true;

        if (fallbackCache != null)
            if (fallbackCache.GetTile(level, x, y, bufferHandler))
                return true;

        // On a miss the buffer is cleared, so callers do not see partial data from a failed read.
        bufferHandler.Reset();
        return false;
    }

    #region Save Cache
    public void SaveTile(int level, int x, int y, IMemoryOwner<byte> image)
    {
        // With no waiter, the save runs synchronously on the caller's thread through RunWorkItem.
        if (writeWaiter != null)
            writeWaiter.RunWorkItem((level, x, y, image)); // background thread needs to dispose
        else
            RunWorkItem((level, x, y, image));
    }

    public void SaveTileInfo(int level, int x, int y, string[] copyrights, int startDate, int endDate)
    {
        if (writeTileCache == null)
            createWriteCache();

        // When the write cache was created without tile info, Info is null and nothing is stored.
        writeTileCache!.Info?.SetTileInfo(level, x, y, copyrights, startDate, endDate);
    }

    /// <summary>
    /// Double-checked creation under a lock, so parallel write workers share one temp file and one
    /// write cache.
    /// </summary>
    private void createWriteCache()
    {
        lock (writeCacheLockObject)
        {
            if (writeTileCache == null)
            {
                string newTmpFilename;
                do
                {
                    // For "tiles/osm" this builds a name like "tiles/osm_[k3x9qa].cachetmp" from
                    // six random characters, retrying while the name exists.
                    newTmpFilename = Path.Combine(Path.GetDirectoryName(cacheFolderPath) !, string.Concat(Path.GetFileName(cacheFolderPath).AsSpan(), "_[".AsSpan(), FileHelpers.GetRandomFileName().AsSpan(0, 6)));
                    newTmpFilename += "].cachetmp";
                }
                while (File.Exists(newTmpFilename)); // create temp filename and open
                writeStorage = new BinaryStorage(newTmpFilename, true);
                writeTileCache = new CacheStorage(writeStorage, compressionType, supportsTileInfo);
            }
        }
    }

    /// <summary>
    /// Takes ownership of the image and disposes it after writing, whether it was queued or called
    /// directly.
    /// </summary>
    public void RunWorkItem((int level, int x, int y, IMemoryOwner<byte> image) entry)
    {
        using(entry.image)
        {
            if (writeTileCache == null)
                createWriteCache();

            writeTileCache!.Data.WriteTile(entry.level, entry.x, entry.y, entry.image.Memory.Span, false);
        }
    }
    #endregion

    public void Dispose()
    {
        // Queued writes must finish before the write storage below is disposed.
        writeWaiter?.WaitForAllToFinish();

        writeStorage?.Dispose();

        if (mainStorageUsage != null)
        {
            // The path is read before the usage is released, because the resource should not be
            // used after Dispose.
            string mainStorageFilePath = mainStorageUsage.Resource.FilePath;
            mainStorageUsage.Dispose();
            try
            {
                File.SetLastWriteTimeUtc(mainStorageFilePath, DateTime.UtcNow); // to support cleanup of unused sessions
            }
            catch(Exception exc)
            {
                GlobalLog.LogDebug(exc, "Failed to update LastWriteTime of " + mainStorageFilePath);
            }
        }

        // Temp files kept open for reading are only closed here; the next instance that can open
        // the main file merges them.
        if (unmergedOthers != null)
        {
            foreach (var unmergedOther in unmergedOthers)
                unmergedOther.Storage.Dispose();
        }

        fallbackCache?.Dispose();
    }
}
