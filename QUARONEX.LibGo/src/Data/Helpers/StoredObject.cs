/*
 * Base class for named objects kept in a BinaryStorage, where each object owns one Blob of bytes
 * that may be compressed. Writes, deletes and reads take the storage's shared
 * ReaderWriterLockSlim, so all objects of one storage are serialized against each other while
 * blobs are created, freed or read. Subclasses keep extra header state through ExportExtension and
 * ImportExtension. These run only from SaveObjectChanges after the object was modified, and from
 * LoadFully when the object was loaded but not yet imported.
 */
using System;
using System.IO;
using System.Threading;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public abstract class StoredObject : IBinaryExportable
{
    private ReaderWriterLockSlim lockSlim;
    private Blob blob;
    /// <summary>
    /// Objects created through the storage constructor start as fully loaded. Objects restored by
    /// Load keep this false until LoadFully imports their extension data.
    /// </summary>
    private bool wasFullyLoaded;
    private bool wasChanged;

    public abstract StoredObjectType ObjectType { get; }

    public BinaryStorage Storage { get; private set; }
    public string Name { get; private set; }
    public string FullPath => PathEx.Combine(Storage.FilePath, Name);
    public int UncompressedLength => blob.UncompressedLength;

    public CompressionType UsedCompression => blob.UsedCompression;

    public int CompressedLength => blob.ActualLength;

    public int UsedCompressedLength => Storage.GetUsedSize(blob.ActualLength);

    public abstract StoredObjectInfo GetInfo();
    //file locking is managed by storage, only wait for the same file to process (create further blobs or delete them)

    protected StoredObject(BinaryStorage storage, string name, CompressionType defaultCompression, bool wasChanged)
    {
        Storage = storage;
        lockSlim = storage.lockSlim;
        // Names use forward slashes in memory and backslashes in the stream, as ExportTo and Load
        // show.
        Name = name.Replace('\\', '/');
        Storage.Add(this);
        blob = new Blob(defaultCompression);
        wasFullyLoaded = true;
        this.wasChanged = wasChanged;
    }

    protected StoredObject(){}

    public void Load(BinaryStorage storage, BinaryReader br)
    {
        Storage = storage;
        lockSlim = storage.lockSlim;
        Name = br.ReadString().Replace('\\', '/');
        blob = new Blob(br);
    }

    public void ExportTo(BinaryWriter bw)
    {
        bw.Write(Name.Replace('/', '\\'));
        blob.ExportTo(bw);
    }

    public virtual void SaveObjectChanges()
    {
        if (!wasChanged)
            return;
        ExportExtension();
        wasChanged = false;
    }
    public void LoadFully()
    {
        if (wasFullyLoaded)
            return;
        ImportExtension();
        wasFullyLoaded = true;
    }

    /// <summary>
    /// Marks both the storage and this object as dirty, so the next SaveObjectChanges rewrites the
    /// extension data.
    /// </summary>
    public void SetModified(bool ignoreEditable = false)
    {
        Storage.SetModified(ignoreEditable);
        wasChanged = true;
    }

    public abstract StoredObject CreateCopy(BinaryStorage other, string newName);

    protected virtual void ExportExtension()
    {
    }

    protected virtual void ImportExtension()
    {
    }

    /// <summary>
    /// Compresses the data through TryCompress, which reports the compression it actually used,
    /// then stores the result. data.Length is recorded as the uncompressed length.
    /// </summary>
    public void Write(ReadOnlySpan<byte> data, long initialUncompressedCount, CompressionType useCompression = CompressionType.None)
    {
        using var compBuffer = BufferHandler.CreateTemp<byte>();
        CompressionHelper.TryCompress(useCompression, data, compBuffer, out var usedCompression, out var processed);

        WriteProcessed(processed, usedCompression, data.Length, initialUncompressedCount);
    }

    public void WriteProcessed(ReadOnlySpan<byte> data, CompressionType usedCompression, int uncompressedCount, long initialUncompressedCount)
    {
        lockSlim.EnterWriteLock();
        try{
            // Frees the old blob before writing. As a result, writing empty data leaves the object
            // holding an empty Blob, the same state that Delete produces.
            if (blob.ActualLength > 0)
            {
                Storage.DeleteUnsafe(blob.FirstSplit);
                blob = new Blob();
            }
            if (data.Length > 0)
            {
                blob = Storage.WriteUnsafe(data, usedCompression, uncompressedCount, initialUncompressedCount);
            }
        }
        finally{
            lockSlim.ExitWriteLock();
        }
    }

    public void Delete()
    {
        lockSlim.EnterWriteLock();
        try{
            if (blob.ActualLength > 0)
            {
                Storage.DeleteUnsafe(blob.FirstSplit);
                blob = new Blob();
            }
        }
        finally{
            lockSlim.ExitWriteLock();
        }
    }

    public void Read(BufferHandler<byte> targetData)
    {
        using var bufComp = BufferHandler.CreateTemp<byte>();
        ReadWithoutProcessing(targetData, bufComp, out var uncLen, out var usedCompression);
        // When the data is compressed, the raw bytes arrive in bufComp and are decompressed into
        // targetData, which is resized to the stored uncompressed length.
        if(usedCompression != CompressionType.None)
        {
            targetData.SetLength(uncLen, false, out var target);
            CompressionHelper.Decompress(usedCompression, bufComp.GetMemory(), target);
        }
    }
    public void ReadWithoutProcessing(BufferHandler<byte> targetData, BufferHandler<byte> compressedData,
        out int uncompressedLength, out CompressionType usedCompression)
    {
        lockSlim.EnterReadLock();
        try
        {
            uncompressedLength = blob.UncompressedLength;
            // An empty object returns two reset buffers and no compression instead of reading from
            // storage.
            if (uncompressedLength <= 0)
            {
                usedCompression = CompressionType.None;
                targetData.Reset();
                compressedData.Reset();
                return;
            }
            Storage.ReadUnsafe(blob, targetData, compressedData, out usedCompression);
        }
        finally
        {
            lockSlim.ExitReadLock();
        }
    }

    public void CopyData(StoredObject copy, CompressionType? useCompression, long? initialUncompressedCount)
    {
        using var uncRes = BufferHandler.CreateTemp<byte>();
        using var initialComp = BufferHandler.CreateTemp<byte>();
        using var newComp = BufferHandler.CreateTemp<byte>();
        
        ReadWithoutProcessing(uncRes, initialComp, out var uncLen, out var usedCompression);
        // Recompress decides from useCompression and the existing compression which bytes to
        // store. The copy keeps the source's uncompressed length and, when no initial count is
        // given, uses that length as the initial uncompressed count.
        CompressionHelper.Recompress(useCompression, uncRes, uncLen, usedCompression,
            initialComp, newComp, out var useProcComp, out var toSave);
        
        copy.WriteProcessed(toSave, useProcComp, uncLen, initialUncompressedCount ?? uncLen);
    }
}
