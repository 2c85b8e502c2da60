using System;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A fixed number of blobs of a stored object (for example the blocks of a raster band), each
/// compressed on its own; the blob headers are written into the parent's own data.
/// </summary>
public sealed class BlobArray : IBinaryExportable
{
    private readonly Blob[] blobs;

    public StoredObject Parent { get; }

    internal int Count => blobs.Length;

    public int BlobCount => blobs.Length;

    public BlobArray(StoredObject parent, int count)
    {
        Parent = parent;
        blobs = new Blob[count];
        for (int i = 0; i < count; i++)
            blobs[i] = new Blob();
    }

    public BlobArray(StoredObject parent, BinaryReader br)
    {
        Parent = parent;
        blobs = new Blob[br.ReadInt32()];
        for (int i = 0; i < blobs.Length; i++)
            blobs[i] = new Blob(br);
    }

    public void ExportTo(BinaryWriter bw)
    {
        bw.Write(blobs.Length);
        foreach (var blob in blobs)
            blob.ExportTo(bw);
    }

    /// <summary>
    /// The uncompressed length of the data at index, 0 when none is stored.
    /// </summary>
    public int GetUncompressedLength(int index)
    {
        Parent.Storage.lockSlim.EnterReadLock();
        try
        {
            return blobs[index].UncompressedLength;
        }
        finally
        {
            Parent.Storage.lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Stores data at index, replacing what was there; data that does not get smaller stays
    /// uncompressed.
    /// </summary>
    public void Write(int index, ReadOnlySpan<byte> data, long initialUncompressedCount, CompressionType useCompression)
    {
        ChildBlobs.Write(Parent, data, initialUncompressedCount, useCompression, b =>
        {
            var old = blobs[index];
            blobs[index] = b;
            return old;
        });
    }

    /// <summary>
    /// Reads the data at index into target, uncompressed; target is empty when none is stored.
    /// </summary>
    public void Read(int index, BufferHandler<byte> target)
    {
        ChildBlobs.Read(Parent, () => blobs[index], target);
    }

    /// <summary>
    /// Reads the data at index into target (which may be of fixed capacity); data must be stored
    /// there.
    /// </summary>
    public void ReadExact(int index, BufferHandler<byte> target)
    {
        if (!ChildBlobs.Read(Parent, () => blobs[index], target))
            throw new CorruptBinaryStorageException();
    }

    /// <summary>
    /// A copy of all blobs in parent's storage, recompressed when useCompression is given.
    /// </summary>
    public BlobArray CreateCopy(StoredObject parent, CompressionType? useCompression, int initialUncompressedCount)
    {
        var copy = new BlobArray(parent, blobs.Length);
        for (int i = 0; i < blobs.Length; i++)
            copy.blobs[i] = ChildBlobs.Copy(Parent, blobs[i], parent, useCompression, initialUncompressedCount);
        return copy;
    }

    internal long GetTotalUncompressedSize() => blobs.Sum(b => (long)b.UncompressedLength);

    public long GetTotalCompressedSize() => blobs.Sum(b => (long)b.ActualLength);

    public long GetTotalUsedCompressedSize() => blobs.Sum(b => (long)ChildBlobs.GetUsedSize(Parent, b));

    public long GetTotalUsedBlobCount() => blobs.Count(b => b.ActualLength > 0);
}
