/*
 * Exercises the single-file blob store: writing, rewriting and compressing blobs, and reading them
 * back after reopening. It also covers splitting a store over part files, reaching files inside a
 * store through FS paths, and the tile and tree caches built on it. Each test writes under its own
 * temporary folder, which is removed in Dispose.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

/// <summary>
/// The single-file blob store (BinaryStorage, SingleBlob) and the file system reaching into it.
/// </summary>
public sealed class BinaryStorageTests : IDisposable
{
    /// <summary>
    /// Set per test-class instance, and xUnit makes one instance per test, so tests never share a
    /// folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("qx-binstorage-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Deterministic test bytes (i * seed) % 251, so different seeds give different contents; with
    /// seed 7, byte 1 is 7 and byte 40 is 280 % 251 = 29.
    /// </summary>
    private static byte[] Bytes(int length, int seed) => Enumerable.Range(0, length).Select(i => (byte)(i * seed % 251)).ToArray();

    /// <summary>
    /// Checks that the named entry is a SingleBlob and returns its contents as an array.
    /// </summary>
    private static byte[] ReadBlob(BinaryStorage storage, string name)
    {
        var blob = Assert.IsType<SingleBlob>(storage.Get(name));
        using var buffer = BufferHandler.CreateTemp<byte>();
        blob.Read(buffer);
        return buffer.GetSpan().ToArray();
    }

    [Fact]
    public void BlobsWrittenAndRewrittenReadBackAfterReopen()
    {
        var path = Path.Combine(folder, "store.cmp");
        var small = Bytes(100, 7);
        // All zeros, so Deflate shrinks it and CompressedLength falls below the raw length.
        var packed = new byte[50_000];
        var large = Bytes(30_000, 13);

        using (var storage = new BinaryStorage(path, true))
        {
            new SingleBlob(storage, "a/small").Write(small, small.Length, CompressionType.None);
            new SingleBlob(storage, "a/packed").Write(packed, packed.Length, CompressionType.DeflateOptimal);
            // Written at 20,000 bytes and rewritten at 30,000 in the next session.
            new SingleBlob(storage, "large").Write(Bytes(20_000, 3), 20_000, CompressionType.None);
        }

        using (var storage = new BinaryStorage(path, true))
        {
            // the rewrite frees the old blob; reading must give only the new data
            ((SingleBlob)storage.Get("large")!).Write(large, large.Length, CompressionType.None);
        }

        // Opened with false, so no new blobs may be made and the later SingleBlob constructor
        // throws.
        using (var storage = new BinaryStorage(path, false))
        {
            // Written as "a/small" but found under "a\\small", so both separators name the same
            // entry.
            Assert.Equal(small, ReadBlob(storage, "a\\small"));
            var packedBlob = (SingleBlob)storage.Get("a/packed")!;
            Assert.Equal(CompressionType.DeflateOptimal, packedBlob.UsedCompression);
            Assert.True(packedBlob.CompressedLength < packed.Length);
            Assert.Equal(packed, ReadBlob(storage, "a/packed"));
            Assert.Equal(large, ReadBlob(storage, "large"));
            // A name that was never written gives null rather than an exception.
            Assert.Null(storage.Get("missing"));
            Assert.Throws<InvalidOperationException>(() => new SingleBlob(storage, "new"));
        }

        // Opening a file that does not exist, without creating it, throws.
        Assert.Throws<FileNotFoundException>(() => new BinaryStorage(Path.Combine(folder, "none.cmp"), false));
    }

    [Fact]
    public void BlobLongerThanAPartContinuesInTheNextParts()
    {
        var path = Path.Combine(folder, "split.cmp");
        var data = Bytes(100_000, 11);

        // The test expects the main file to stay within 40,000 bytes and the 100,000-byte blob to
        // run on into numbered part files.
        using (var storage = new BinaryStorage(path, true, 8, 40_000))
            new SingleBlob(storage, "big").Write(data, data.Length, CompressionType.None);

        Assert.True(File.Exists(path + ".002"));
        Assert.True(new FileInfo(path).Length <= 40_000);

        using (var storage = new BinaryStorage(path, false))
        {
            Assert.Equal(data, ReadBlob(storage, "big"));
            // 100,000 bytes cannot fit into one 40,000-byte part, so the blob has to run on into
            // further parts.
            Assert.True(storage.GetInfo().ContinuedBlobCount >= 2);
        }
    }

    [Fact]
    public void FileSystemWritesListsAndReadsFilesInsideAStorage()
    {
        var path = Path.Combine(folder, "files.cmp");
        // Creates an empty store file first, so that FS finds a storage at this path.
        new BinaryStorage(path, true).Dispose();

        // The part of the path after the .cmp file names a file inside the store.
        FS.WriteAllText(path + "/docs/readme.txt", "hello");

        Assert.True(FS.FileExists(path + "/docs/readme.txt"));
        Assert.True(FS.DirectoryExists(path + "/docs"));
        // Listed files come back as the full path through the store.
        Assert.Equal([PathEx.Combine(path, "docs/readme.txt")], FS.GetFiles(path + "/docs"));
        Assert.Equal("hello", FS.ReadAllText(path + "/docs/readme.txt"));
    }

    // A path with no existing file prefix is not the provider's: it answers "not found" rather
    // than throwing, also for a path that starts with the separator.
    [Fact]
    public void StreamProviderLeavesPathWithoutStorageAlone()
    {
        var path = Path.Combine(folder, "missing", "docs", "readme.txt");
        var provider = new BinStorageStreamReaderProvider();

        Assert.False(provider.TryGetStreamLength(path, out _));
        Assert.Null(provider.GetFileStreamReader(path));
    }

    /// <summary>
    /// Copies the data into a temp buffer and hands over its memory owner, so the save call
    /// receives the bytes as an owned buffer.
    /// </summary>
    private static System.Buffers.IMemoryOwner<byte> Owned(byte[] data)
    {
        var buffer = BufferHandler.CreateTemp<byte>();
        buffer.SetLength(data.Length, false, out var span);
        data.CopyTo(span);
        return buffer.ReleaseMemoryOwner();
    }

    [Fact]
    public void TileCacheTilesAndInfosAreMergedFromTheTempFileAndReadAfterReopen()
    {
        var basePath = Path.Combine(folder, "osm");
        var tile = Bytes(3000, 11);

        // writes go to a temp file in the background; it is merged into the main file on reopening
        using (var cache = new BinaryTileCacheStorage(basePath, CompressionType.DeflateFastest, true, false))
        {
            // Stores the tile under the key (12, 2200, 1343), with DeflateFastest set for this
            // session.
            cache.SaveTile(12, 2200, 1343, Owned(tile));
            cache.SaveTileInfo(12, 2200, 1343, ["OSM contributors"], 20200101, 20211231);
        }

        using (var cache = new BinaryTileCacheStorage(basePath, CompressionType.None, true, false))
        {
            // No temp file is left once reopening has merged it.
            Assert.Empty(Directory.GetFiles(folder, "*.cachetmp"));
            using var buffer = BufferHandler.CreateTemp<byte>();
            Assert.True(cache.HasTileCached(12, 2200, 1343));
            Assert.True(cache.GetTile(12, 2200, 1343, buffer));
            Assert.Equal(tile, buffer.GetSpan().ToArray());
            // A miss returns false and leaves the buffer empty.
            Assert.False(cache.GetTile(12, 2201, 1343, buffer));
            Assert.Equal(0, buffer.Length);

            var copyrights = new CopyrightsHelper();
            var dates = new CaptureDateRangeHelper();
            Assert.True(cache.GetTileInfo(12, 2200, 1343, copyrights, dates));
            Assert.Equal(["OSM contributors"], copyrights.GetCopyrights());
            // The two dates are joined as "start - end".
            Assert.Equal("20200101 - 20211231", dates.GetDateRangeString());
            // Info exists only for the key that was saved.
            Assert.False(cache.GetTileInfo(13, 2200, 1343, copyrights, dates));
        }
    }

    [Fact]
    public void TreeCacheLeavesAreMergedAndReadAfterReopen()
    {
        var basePath = Path.Combine(folder, "google3d");
        var model = Bytes(5000, 17);
        var packed = new byte[8000];

        using (var cache = new TreeDictionaryCacheStorage(basePath, 0))
        {
            // The leaf path tileset/7 is built one segment at a time.
            var path = cache.Root.GetSubPath("tileset").GetSubPath("7");
            cache.SaveTile(path, "a.glb", Owned(model), CompressionType.None);
            cache.SaveTile(path, "b.glb", Owned(packed), CompressionType.DeflateOptimal);
        }

        using (var cache = new TreeDictionaryCacheStorage(basePath, 0))
        {
            var path = cache.Root.GetSubPath("tileset").GetSubPath("7");
            using var buffer = BufferHandler.CreateTemp<byte>();
            Assert.True(cache.GetTile(path, "a.glb", buffer));
            Assert.Equal(model, buffer.GetSpan().ToArray());
            Assert.True(cache.GetTile(path, "b.glb", buffer));
            Assert.Equal(packed, buffer.GetSpan().ToArray());
            // The parent path holds no leaf named a.glb.
            Assert.False(cache.GetTile(cache.Root.GetSubPath("tileset"), "a.glb", buffer));
        }

        // The tree cache lives in basePath + ".3dcache", under the "treecache" entry.
        using (var storage = new BinaryStorage(basePath + ".3dcache", false))
        {
            var tree = Assert.IsType<TreeDictionaryObject>(storage.Get("treecache"));
            // the header and both leaves, merged from the temp file
            Assert.Equal(3, tree.GetInfo().CombinedBlobCount);
        }
    }
}
