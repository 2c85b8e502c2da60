using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Reading and writing the further blobs a stored object keeps beside its own one (the entries of
/// <see cref="BlobArray"/>, <see cref="BlobDictionary"/>, <see cref="TreeDictionary"/> and the
/// tile blocks), under the lock of the owner's storage.
/// </summary>
internal static class ChildBlobs
{
    /// <summary>
    /// Compresses data and writes it as a new blob in the owner's storage; replace is called under
    /// the write lock with the new blob and gives back the blob it replaces, which is freed.
    /// Empty data gives an empty blob.
    /// </summary>
    public static void Write(StoredObject owner, ReadOnlySpan<byte> data, long initialUncompressedCount, CompressionType useCompression, Func<Blob, Blob?> replace)
    {
        using var compBuffer = BufferHandler.CreateTemp<byte>();
        CompressionHelper.TryCompress(useCompression, data, compBuffer, out var usedCompression, out var processed);
        WriteProcessed(owner, processed, usedCompression, data.Length, initialUncompressedCount, replace);
    }

    public static void WriteProcessed(StoredObject owner, ReadOnlySpan<byte> processed, CompressionType usedCompression, int uncompressedLength,
        long initialUncompressedCount, Func<Blob, Blob?> replace)
    {
        var storage = owner.Storage;
        storage.lockSlim.EnterWriteLock();
        try
        {
            var blob = processed.Length > 0
                ? storage.WriteUnsafe(processed, usedCompression, uncompressedLength, initialUncompressedCount)
                : new Blob();
            var old = replace(blob);
            if (old != null && old.ActualLength > 0)
                storage.DeleteUnsafe(old.FirstSplit);
        }
        finally
        {
            storage.lockSlim.ExitWriteLock();
        }

        owner.SetModified();
    }

    /// <summary>
    /// Reads the blob that get gives under the read lock into target, uncompressed; an empty or
    /// missing blob leaves target empty and returns false.
    /// </summary>
    public static bool Read(StoredObject owner, Func<Blob?> get, BufferHandler<byte> target)
    {
        using var compressed = BufferHandler.CreateTemp<byte>();
        if (!ReadRaw(owner, get, target, compressed, out var uncompressedLength, out var usedCompression))
            return false;

        if (usedCompression != CompressionType.None)
        {
            target.SetLength(uncompressedLength, false, out var span);
            CompressionHelper.Decompress(usedCompression, compressed.GetMemory(), span);
        }

        return true;
    }

    /// <summary>
    /// Reads the blob as stored: uncompressed data into target, compressed data into compressed.
    /// </summary>
    public static bool ReadRaw(StoredObject owner, Func<Blob?> get, BufferHandler<byte> target, BufferHandler<byte> compressed,
        out int uncompressedLength, out CompressionType usedCompression)
    {
        var storage = owner.Storage;
        storage.lockSlim.EnterReadLock();
        try
        {
            var blob = get();
            if (blob == null || blob.ActualLength <= 0)
            {
                uncompressedLength = 0;
                usedCompression = CompressionType.None;
                target.Reset();
                compressed.Reset();
                return false;
            }

            uncompressedLength = blob.UncompressedLength;
            storage.ReadUnsafe(blob, target, compressed, out usedCompression);
            return true;
        }
        finally
        {
            storage.lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Copies a blob of source into the target's storage, recompressed when useCompression is
    /// given, and returns the new blob.
    /// </summary>
    public static Blob Copy(StoredObject source, Blob blob, StoredObject target, CompressionType? useCompression, long initialUncompressedCount)
    {
        using var uncompressed = BufferHandler.CreateTemp<byte>();
        using var compressed = BufferHandler.CreateTemp<byte>();
        using var newCompressed = BufferHandler.CreateTemp<byte>();

        if (!ReadRaw(source, () => blob, uncompressed, compressed, out var uncompressedLength, out var usedCompression))
            return new Blob();

        CompressionHelper.Recompress(useCompression, uncompressed, uncompressedLength, usedCompression, compressed, newCompressed,
            out var newUsedCompression, out var toSave);

        Blob result = new();
        WriteProcessed(target, toSave, newUsedCompression, uncompressedLength, initialUncompressedCount, b => { result = b; return null; });
        return result;
    }

    public static int GetUsedSize(StoredObject owner, Blob blob) => owner.Storage.GetUsedSize(blob.ActualLength);
}
