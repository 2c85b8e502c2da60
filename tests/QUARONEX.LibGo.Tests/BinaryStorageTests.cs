using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

/// <summary>
/// The single-file blob store (BinaryStorage, SingleBlob) and the file system reaching into it.
/// </summary>
public sealed class BinaryStorageTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("qx-binstorage-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private static byte[] Bytes(int length, int seed) => Enumerable.Range(0, length).Select(i => (byte)(i * seed % 251)).ToArray();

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
        var packed = new byte[50_000];
        var large = Bytes(30_000, 13);

        using (var storage = new BinaryStorage(path, true))
        {
            new SingleBlob(storage, "a/small").Write(small, small.Length, CompressionType.None);
            new SingleBlob(storage, "a/packed").Write(packed, packed.Length, CompressionType.DeflateOptimal);
            new SingleBlob(storage, "large").Write(Bytes(20_000, 3), 20_000, CompressionType.None);
        }

        using (var storage = new BinaryStorage(path, true))
        {
            // the rewrite frees the old blob; reading must give only the new data
            ((SingleBlob)storage.Get("large")!).Write(large, large.Length, CompressionType.None);
        }

        using (var storage = new BinaryStorage(path, false))
        {
            Assert.Equal(small, ReadBlob(storage, "a\\small"));
            var packedBlob = (SingleBlob)storage.Get("a/packed")!;
            Assert.Equal(CompressionType.DeflateOptimal, packedBlob.UsedCompression);
            Assert.True(packedBlob.CompressedLength < packed.Length);
            Assert.Equal(packed, ReadBlob(storage, "a/packed"));
            Assert.Equal(large, ReadBlob(storage, "large"));
            Assert.Null(storage.Get("missing"));
            Assert.Throws<InvalidOperationException>(() => new SingleBlob(storage, "new"));
        }

        Assert.Throws<FileNotFoundException>(() => new BinaryStorage(Path.Combine(folder, "none.cmp"), false));
    }

    [Fact]
    public void BlobLongerThanAPartContinuesInTheNextParts()
    {
        var path = Path.Combine(folder, "split.cmp");
        var data = Bytes(100_000, 11);

        using (var storage = new BinaryStorage(path, true, 8, 40_000))
            new SingleBlob(storage, "big").Write(data, data.Length, CompressionType.None);

        Assert.True(File.Exists(path + ".002"));
        Assert.True(new FileInfo(path).Length <= 40_000);

        using (var storage = new BinaryStorage(path, false))
        {
            Assert.Equal(data, ReadBlob(storage, "big"));
            Assert.True(storage.GetInfo().ContinuedBlobCount >= 2);
        }
    }

    [Fact]
    public void FileSystemWritesListsAndReadsFilesInsideAStorage()
    {
        var path = Path.Combine(folder, "files.cmp");
        new BinaryStorage(path, true).Dispose();

        FS.WriteAllText(path + "/docs/readme.txt", "hello");

        Assert.True(FS.FileExists(path + "/docs/readme.txt"));
        Assert.True(FS.DirectoryExists(path + "/docs"));
        Assert.Equal([PathEx.Combine(path, "docs/readme.txt")], FS.GetFiles(path + "/docs"));
        Assert.Equal("hello", FS.ReadAllText(path + "/docs/readme.txt"));
    }
}
