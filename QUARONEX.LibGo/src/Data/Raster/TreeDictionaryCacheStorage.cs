/*
 * Stores byte tiles under tree-shaped keys. Reads come from a main cache file opened through a
 * shared storage pool, and each instance writes new tiles into its own randomly named temp file
 * beside it. On construction, leftover temp files are first merged into the main file; temp files
 * that cannot be merged because the main file cannot be opened stay open as extra read sources.
 * TreeDictionaryPath asks this class for the read dictionaries (main first, then unmerged temp
 * files) and, only when forced, for the write dictionary, which creates the temp file on first
 * write. Dispose waits for pending writes before closing files.
 */
using System.Buffers;
using System.Diagnostics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class TreeDictionaryCacheStorage : IDisposable, IItemWorker<(TreeDictionaryPath Path, string Key, IMemoryOwner<byte> Data, CompressionType CompressionType)>
{
    private const string objectName = "treecache";

    public static void MergeTempFiles(string cacheFolderPath)
        => MergeTempFiles(cacheFolderPath, false, out _);

    /// <summary>
    /// Temp files match "&lt;prefix&gt;_[*].3dcachetmp" beside the base path, the pattern
    /// createWriteCache names them with; for base path "dir/tiles", "dir/tiles_[ab12cd].3dcachetmp"
    /// is merged into "dir/tiles.3dcache".
    /// </summary>
    public static void MergeTempFiles(string cacheFolderPath, bool returnUnmergedOthers, out List<TreeDictionaryObject>? openedOthers)
    {
        openedOthers = [];
        var folder = Path.GetDirectoryName(cacheFolderPath)!;
        var prefix = Path.GetFileName(cacheFolderPath);
        var paths = Directory.GetFiles(folder, prefix + "_[*].3dcachetmp", SearchOption.TopDirectoryOnly);
        if (paths.Length > 0)
        {
            using var pi = ProcessInfo.Create(out var pn, "Processing cache");
            using var _pn = pn.Pbc?.Create("Processing cache", ProgressStyle.Marquee);

            var filesToDelete = new List<string>();

            try
            {
                using var disposer = Disposer.Create();

                foreach (var path in paths)
                {
                    // For simplicity ignore "in use" filepaths and delete corrupt cache files.
                    try
                    {
                        var binaryStorage = new BinaryStorage(path, false);
                        try
                        {
                            openedOthers.Add((TreeDictionaryObject)binaryStorage.Get(objectName));
                        }
                        catch
                        {
                            // A file whose object cannot be read is closed when the disposer goes
                            // out of scope, but it is neither merged nor deleted.
                            disposer.Register(binaryStorage);
                        }
                    }
                    catch (BinaryStorageAccessException)
                    {
                    }
                    catch (Exception e)
                    {
                        GlobalLog.LogWarning($"Deleting corrupt Tree cache file {path} ({e.Message})");
                        filesToDelete.Add(path);
                    }
                }

                if (openedOthers.Count > 0)
                {
                    // If opening the main file throws, returnUnmergedOthers keeps its passed
                    // value, so with true the opened temp files survive the finally block and go
                    // back to the caller as read sources; once it opens, the flag is cleared so
                    // every opened temp file is closed below.
                    using var mainStorage = new BinaryStorage(cacheFolderPath + ".3dcache", true);
                    returnUnmergedOthers = false;
                    
                    var mainTileObject = (TreeDictionaryObject)mainStorage.Get(objectName);
                    mainTileObject ??= new TreeDictionaryObject(mainStorage, objectName);

                    foreach (var other in openedOthers)
                    {
                        try
                        {
                            TreeDictionary.CopyContents(other.Data, mainTileObject.Data);
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex, $"Could not merge Tree cache file '{other.Storage.FilePath}'. Deleting it.");
                        }
                        // Every merged file is deleted afterwards, including one whose copy
                        // failed, so a bad temp file is not retried on every start.
                        filesToDelete.Add(other.Storage.FilePath);
                    }

                    // The finally block still runs after this return, closing the merged temp
                    // storages and then deleting their files.
                    return;
                }
                else
                {
                    // Null tells the caller that no temp file was opened.
                    openedOthers = null;
                }
            }
            finally
            {
                // Closes the opened temp storages unless they are being handed back; the listed
                // files are then deleted, each failure only logged.
                if (openedOthers != null && !returnUnmergedOthers)
                {
                    foreach (var x in openedOthers)
                    {
                        try
                        {
                            x.Storage.Dispose();
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogWarning(ex);
                        }
                    }

                    openedOthers.Clear();
                }

                foreach (var path in filesToDelete)
                {
                    try
                    {
                        FileHelpers.DeleteFile(path);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex, $"Could not delete '{path}'.");
                    }
                }
            }
        }
    }

    public string BasePath => cacheFolderPath;

    private const int retryOpenMainSecs = 5;
    private readonly string cacheFolderPath;

    /// <summary>
    /// Null when maxParallelWrites is 0 or 1, in which case SaveTile writes on the calling thread.
    /// </summary>
    private readonly ThreadSafeItemWorkerWaiter<(TreeDictionaryPath Path, string Key, IMemoryOwner<byte> Data, CompressionType CompressionType)>? writeWaiter;

    /// <summary>
    /// Stopwatch timestamp of the last attempt to open the main file, used to throttle retries.
    /// </summary>
    private long lastTryOpenMain;

    private readonly object openMainCacheLockObject = new();
    /// <summary>
    /// Pool usage that keeps the main file open; released in Dispose.
    /// </summary>
    private SharedUsage<BinaryStorage>? mainStorageUsage;
    private TreeDictionaryObject? mainTileCache;
    /// <summary>
    /// Temp files that could not be merged at construction; searched after the main file on reads
    /// and closed in Dispose.
    /// </summary>
    private readonly TreeDictionaryObject[]? unmergedOthers;

    private readonly object writeCacheLockObject = new();
    private BinaryStorage? writeStorage;
    private TreeDictionaryObject? writeTileCache;

    public readonly TreeDictionaryPath Root;

    /// <param name="maxParallelWrites">
    /// 0-1 for no parallelization.
    /// </param>
    public TreeDictionaryCacheStorage(string cacheFolderPath, int maxParallelWrites = 64)
    {
        Root = new TreeDictionaryPath(this);

        List<TreeDictionaryObject>? others = null;
        try
        {
            try
            {
                // Merge failures are only logged so the cache can still open; with true, temp
                // files that could not be merged come back still open.
                MergeTempFiles(cacheFolderPath, true, out others);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, $"Problem merging tree cache for {cacheFolderPath}");
            }

            if (others != null && others.Count > 0)
                unmergedOthers = others.ToArray();

            this.cacheFolderPath = cacheFolderPath;
            lastTryOpenMain = Stopwatch.GetTimestamp();
            // Only this first attempt logs errors; later retries through tryOpenMainCacheFile stay
            // silent.
            this.openMainCacheFile(logErrors: true);
            if (maxParallelWrites > 1)
                writeWaiter = new(this, maxParallelWrites);
        }
        catch
        {
            // The constructor failed.
            // Also 'Dispose' the initialized members.
            Dispose();
            throw;
        }
    }

    private void openMainCacheFile(bool logErrors)
    {
        var path = this.cacheFolderPath + ".3dcache";

        // This tries to create the file, but can fail.
        try
        {
            if (!File.Exists(path))
            {
                // Watch out: Do not create the TileCache here.
                using var binaryStorage = new BinaryStorage(path, true);
                // Only the root object is written here and the storage is disposed at once; the
                // file is then reopened through the pool below.
                new TreeDictionaryObject(binaryStorage, objectName);
            }
        }
        catch (Exception ex)
        {
            if (logErrors && !File.Exists(path))
                GlobalLog.LogError(ex, $"Could not create Tree Cache file '{path}'.");
        }

        SharedUsage<BinaryStorage>? su = null;
        try
        {
            if (File.Exists(path))
            {
                su = BinStoragePool.Default.OpenStorage(this.cacheFolderPath + ".3dcache", false);
                var x = (TreeDictionaryObject)su.Resource.Get(objectName);
                // A file without the root object is handled the same as a corrupt file.
                if (x == null)
                    throw new CorruptBinaryStorageException();
                this.mainTileCache = x;
                this.mainStorageUsage = su;
            }
            // Otherwise do nothing.
        }
        catch (CorruptBinaryStorageException)
        {
            su?.Dispose();

            // Delete it to make it writable for future!
            try
            {
                GlobalLog.LogError("Deleting corrupt Tree cache file " + path);
                FileHelpers.DeleteFile(path);
            }
            catch (Exception ex)
            {
                if (logErrors)
                    GlobalLog.LogError(ex, $"Could not delete corrupt Tree Cache file '{path}'.");
            }
        }

        // Do not rethrow anything.
        // Writing should work and be transparent to the caller; and reading can also be tried again later.
        catch
        { }
    }

    private void tryOpenMainCacheFile()
    {
        lock (this.openMainCacheLockObject)
        {
            if (this.mainTileCache == null)
            {
                var now = Stopwatch.GetTimestamp();
                // Retries are limited to one per five seconds: with a Stopwatch frequency of
                // 10,000,000 ticks per second, timestamps must be at least 50,000,000 ticks apart.
                // The lock lets concurrent readers make at most one attempt.
                if (now - this.lastTryOpenMain >= retryOpenMainSecs * Stopwatch.Frequency)
                {
                    this.lastTryOpenMain = now;
                    this.openMainCacheFile(logErrors: false);
                }
            }
        }
    }

    /// <summary>
    /// Searches the read dictionaries in order (main file, then unmerged temp files), then this
    /// instance's write dictionary only if it already exists, so a read never creates a temp file;
    /// on a miss, target is reset and false returned.
    /// </summary>
    public bool GetTile(TreeDictionaryPath path, string key, BufferHandler<byte> target)
    {
        var readDictionaries = path.GetReadDictionaries();
        if (readDictionaries != null)
        {
            foreach (var readDictionary in readDictionaries)
            {
                if (readDictionary.ReadLeaf(key, target))
                    return true;
            }
        }

        var writeDictionary = path.GetWriteDictionary(false);
        if (writeDictionary != null && writeDictionary.ReadLeaf(key, target))
            return true;

        target.Reset();
        return false;
    }

    public void SaveTile(TreeDictionaryPath path, string key, IMemoryOwner<byte> data, CompressionType compressionType)
    {
        // RunWorkItem disposes data after writing, so the caller hands over ownership and must not
        // reuse it; with a waiter, the entry goes to ThreadSafeItemWorkerWaiter, which was built
        // with this instance as its worker.
        if (writeWaiter != null)
            writeWaiter.RunWorkItem((path, key, data, compressionType));
        else
            RunWorkItem((path, key, data, compressionType));
    }

    private void createWriteCache()
    {
        lock (this.writeCacheLockObject)
        {
            if (this.writeTileCache == null)
            {
                string path;
                do
                {
                    // The name fits the pattern MergeTempFiles searches for, so a later instance
                    // merges this file into the main cache; new random six-character names are
                    // drawn until one is unused.
                    path = Path.Combine(Path.GetDirectoryName(cacheFolderPath)!, Path.GetFileName(cacheFolderPath) + "_[" + FileHelpers.GetRandomFileName()[..6] + "].3dcachetmp");
                }
                while (File.Exists(path));

                this.writeStorage = new BinaryStorage(path, true);
                var o = (TreeDictionaryObject?)this.writeStorage.Get(objectName);
                if (o == null)
                    o = new TreeDictionaryObject(this.writeStorage, objectName);
                this.writeTileCache = o;
            }
        }
    }

    public TreeDictionary[]? GetReadDictionaries()
    {
        if (this.mainTileCache == null)
            this.tryOpenMainCacheFile();

        if (this.mainTileCache == null)
            return null;  // Can not give a dictionary because 'mainTileCache' is something we are not allowed to modify - and no cache was created yet.

        var dictionaries = new TreeDictionary[1 + (unmergedOthers?.Length ?? 0)];
        dictionaries[0] = mainTileCache.Data;
        if (unmergedOthers != null)
        {
            for (var i = 0; i < unmergedOthers.Length; i++)
                dictionaries[i + 1] = unmergedOthers[i].Data;
        }
        return dictionaries;
    }

    public TreeDictionary GetWriteDictionary()
    {
        if (this.writeTileCache == null)
            this.createWriteCache();
        return this.writeTileCache!.Data;  // 'writeTileCache' is not null after 'createWriteCache'
    }

    public void RunWorkItem((TreeDictionaryPath Path, string Key, IMemoryOwner<byte> Data, CompressionType CompressionType) entry)
    {
        using (entry.Data)
        {
            // Passing true creates the path's missing nodes and, on the first write, the temp file
            // itself.
            var targetDictionary = entry.Path.GetWriteDictionary(true)!;
            var bytes = entry.Data.Memory.Span;
            targetDictionary.WriteLeaf(entry.Key, bytes, bytes.Length, entry.CompressionType);
        }
    }

    public void Dispose()
    {
        // Pending parallel writes are awaited first so that none reaches a disposed storage.
        writeWaiter?.WaitForAllToFinish();
        writeStorage?.Dispose();
        if (mainStorageUsage != null)
        {
            string mainPath = mainStorageUsage.Resource.FilePath;
            mainStorageUsage.Dispose();
            try
            {
                // The main file's write time is set after its usage is released; a failure here is
                // only logged.
                File.SetLastWriteTimeUtc(mainPath, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                GlobalLog.LogDebug(ex, "Failed to update LastWriteTime of " + mainPath);
            }
        }
        if (unmergedOthers != null)
        {
            foreach (var other in unmergedOthers)
                other.Storage.Dispose();
        }
    }
}
