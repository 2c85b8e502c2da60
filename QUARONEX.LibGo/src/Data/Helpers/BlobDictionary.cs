using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Blobs of a stored object by a numeric key (for example the tiles of a tiled model), each
/// compressed on its own; the keys and blob headers are written into the parent's own data.
/// </summary>
public sealed class BlobDictionary : IBinaryExportable
{
    private readonly Dictionary<long, Blob> blobs;

    public StoredObject Parent { get; }

    public BlobDictionary(StoredObject parent, int capacity)
    {
        Parent = parent;
        blobs = new Dictionary<long, Blob>(capacity);
    }

    public BlobDictionary(StoredObject parent, BinaryReader br)
    {
        Parent = parent;
        var count = br.ReadInt32();
        blobs = new Dictionary<long, Blob>(count);
        for (int i = 0; i < count; i++)
            blobs[br.ReadInt64()] = new Blob(br);
    }

    public void ExportTo(BinaryWriter bw)
    {
        KeyValuePair<long, Blob>[] entries;
        lock (blobs)
            entries = blobs.ToArray();

        bw.Write(entries.Length);
        foreach (var (key, blob) in entries)
        {
            bw.Write(key);
            blob.ExportTo(bw);
        }
    }

    /// <summary>
    /// Reads the data stored under key into target, uncompressed; target is empty when there is none.
    /// </summary>
    public void Read(long key, BufferHandler<byte> target)
    {
        ChildBlobs.Read(Parent, () =>
        {
            lock (blobs)
                return blobs.GetValueOrDefault(key);
        }, target);
    }

    /// <summary>
    /// A copy of all blobs under their keys in parent's storage, recompressed when useCompression
    /// is given.
    /// </summary>
    public BlobDictionary CreateCopy(StoredObject parent, CompressionType? useCompression)
    {
        KeyValuePair<long, Blob>[] entries;
        lock (blobs)
            entries = blobs.ToArray();

        var copy = new BlobDictionary(parent, entries.Length);
        foreach (var (key, blob) in entries)
            copy.blobs[key] = ChildBlobs.Copy(Parent, blob, parent, useCompression, blob.UncompressedLength);
        return copy;
    }

    public long GetTotalUncompressedSize() => Snapshot().Sum(b => (long)b.UncompressedLength);

    public long GetTotalCompressedSize() => Snapshot().Sum(b => (long)b.ActualLength);

    public long GetTotalUsedCompressedSize() => Snapshot().Sum(b => (long)ChildBlobs.GetUsedSize(Parent, b));

    public long GetTotalUsedBlobCount() => Snapshot().Count(b => b.ActualLength > 0);

    private Blob[] Snapshot()
    {
        lock (blobs)
            return blobs.Values.ToArray();
    }
}
