using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A single-file store of named objects (<see cref="StoredObject"/>), each keeping its data in blobs.
/// <para>Format (little endian): a header at offset 0 (magic "QXBS", version, minimum blob size,
/// split size, offset of the index, logical end), then blob splits. A split is a region whose size is
/// a multiple of the minimum blob size: capacity (int), length of data in it (int), offset of the
/// next split of the same blob or -1 (long), then the data. A blob longer than a free region or
/// than the room left in a file part continues in further splits. Deleted splits go to a free list
/// and are reused for blobs that fit. The index (object types, names and blob headers, then the free
/// list) is written as a blob at the end on saving.</para>
/// <para>With a split size, the storage is spread over parts of at most that many bytes: the file
/// itself, then "file.001", "file.002" and so on.</para>
/// </summary>
public sealed class BinaryStorage : IDisposable
{
    private const int Magic = 0x53425851; // "QXBS"
    private const int FormatVersion = 1;
    private const int HeaderSize = 64;
    private const int SplitHeaderSize = 16;

    private static readonly Dictionary<StoredObjectType, Func<StoredObject>> objectFactories = CollectObjectFactories();

    internal readonly ReaderWriterLockSlim lockSlim = new(LockRecursionPolicy.SupportsRecursion);

    private readonly bool editable;
    private readonly int minBlobSize;
    private readonly long splitSize;
    private readonly List<FileStream> parts = new();
    private readonly List<StoredObject> objects = new();
    private readonly Dictionary<string, StoredObject> objectsByName = new(StringComparer.InvariantCultureIgnoreCase);
    private readonly List<(long offset, int capacity)> freeSplits = new();
    private long indexOffset = -1;
    private long endOffset = HeaderSize;
    private bool modified;
    private bool disposed;

    public string FilePath { get; }

    public bool Editable => editable;

    /// <summary>
    /// How many files the storage is split into (1 when it is not split).
    /// </summary>
    public int ChopCount => splitSize <= 0 ? 1 : (int)Math.Max(1, (endOffset + splitSize - 1) / splitSize);

    /// <summary>
    /// Raised after each blob is written, with the compressed and the uncompressed byte counts
    /// written so far.
    /// </summary>
    public event EventHandler<(long, long)>? DataWritten;

    private long writtenCompressed;
    private long writtenUncompressed;

    /// <summary>
    /// Opens the storage, creating it when opened for editing and the file does not exist. The blob
    /// and split sizes apply to a new file; an existing file keeps its own.
    /// </summary>
    public BinaryStorage(string filePath, bool edit, int minBlobSizeKB = 8, long splitSizeBytes = 0)
    {
        FilePath = Path.GetFullPath(filePath);
        editable = edit;

        if (!File.Exists(FilePath))
        {
            if (!edit)
                throw new FileNotFoundException($"The binary storage '{FilePath}' does not exist.", FilePath);

            minBlobSize = Math.Max(1, minBlobSizeKB) * 1024;
            splitSize = splitSizeBytes > 0 ? Math.Max(splitSizeBytes, 2L * minBlobSize + HeaderSize) : 0;
            parts.Add(OpenPart(0, FileMode.CreateNew));
            modified = true;
            WriteHeader();
            return;
        }

        try
        {
            parts.Add(OpenPart(0, FileMode.Open));
            Span<byte> header = stackalloc byte[HeaderSize];
            if (RandomAccess.Read(parts[0].SafeFileHandle, header, 0) < HeaderSize)
                throw new CorruptBinaryStorageException();

            var br = new BinaryReader(new MemoryStream(header.ToArray()));
            if (br.ReadInt32() != Magic)
                throw new CorruptBinaryStorageException();
            var version = br.ReadInt32();
            if (version > FormatVersion)
                throw new NotSupportedException($"The binary storage '{FilePath}' has the unknown format version {version}.");
            minBlobSize = br.ReadInt32();
            splitSize = br.ReadInt64();
            indexOffset = br.ReadInt64();
            endOffset = br.ReadInt64();

            if (indexOffset >= 0)
                LoadIndex();
        }
        catch
        {
            ClosePart();
            throw;
        }
    }

    public IEnumerable<StoredObject> GetObjects(Func<StoredObject, bool> predicate)
    {
        StoredObject[] selected;
        lock (objects)
            selected = objects.Where(predicate).ToArray();

        foreach (var o in selected)
        {
            o.LoadFully();
            yield return o;
        }
    }

    public List<T> GetObjects<T>() where T : StoredObject
    {
        return GetObjects(o => o is T).Cast<T>().ToList();
    }

    public bool HasObjects(Func<StoredObject, bool> predicate)
    {
        lock (objects)
            return objects.Any(predicate);
    }

    /// <summary>
    /// Whether an object is stored under the name (either slash, any case).
    /// </summary>
    public bool HasObjectWithName(string name)
    {
        lock (objects)
            return objectsByName.ContainsKey(name.Replace('\\', '/'));
    }

    /// <summary>
    /// The object stored under the name (either slash, any case), or null.
    /// </summary>
    public StoredObject? Get(string name)
    {
        StoredObject? o;
        lock (objects)
            objectsByName.TryGetValue(name.Replace('\\', '/'), out o);

        o?.LoadFully();
        return o;
    }

    /// <summary>
    /// Adds the object. An object of the same name is replaced and its data freed; adding the same
    /// object again changes nothing.
    /// </summary>
    public void Add(StoredObject storedObject)
    {
        StoredObject? replaced;
        lock (objects)
        {
            if (objectsByName.TryGetValue(storedObject.Name, out replaced))
            {
                if (ReferenceEquals(replaced, storedObject))
                    return;
                objects.Remove(replaced);
            }

            objects.Add(storedObject);
            objectsByName[storedObject.Name] = storedObject;
        }

        replaced?.Delete();
        SetModified();
    }

    public void SetModified(bool ignoreEditable = false)
    {
        if (!editable)
        {
            if (ignoreEditable)
                return;
            throw new InvalidOperationException($"The binary storage '{FilePath}' was not opened for editing.");
        }

        modified = true;
    }

    /// <summary>
    /// The bytes a blob of that length takes in the file when it fits one split.
    /// </summary>
    public int GetUsedSize(int actualLength)
    {
        if (actualLength <= 0)
            return 0;
        return RoundUp(actualLength + SplitHeaderSize);
    }

    public BinaryStorageInfo GetInfo()
    {
        StoredObject[] all;
        lock (objects)
            all = objects.ToArray();

        var infos = all.Select(o => { o.LoadFully(); return o.GetInfo(); }).ToList();

        lockSlim.EnterReadLock();
        try
        {
            // The splits lie one after another from the header to the end, except for the unused
            // room before a part boundary; a split that another one points to continues a blob.
            var splits = new List<(long offset, int capacity)>();
            var continuations = new HashSet<long>();
            var header = new byte[SplitHeaderSize];
            long offset = HeaderSize;
            while (offset < endOffset)
            {
                if (splitSize > 0 && splitSize - offset % splitSize < minBlobSize)
                {
                    offset += splitSize - offset % splitSize;
                    continue;
                }

                ReadAt(offset, header);
                var capacity = BitConverter.ToInt32(header, 0);
                splits.Add((offset, capacity));
                continuations.Add(BitConverter.ToInt64(header, 8));
                offset += capacity + SplitHeaderSize;
            }

            var continued = splits.Where(s => continuations.Contains(s.offset)).ToList();

            return new BinaryStorageInfo(FilePath, FormatVersion.ToString(), infos,
                splits.Count - freeSplits.Count, minBlobSize,
                freeSplits.Count, freeSplits.Sum(s => (long)s.capacity + SplitHeaderSize),
                continued.Count, continued.Sum(s => (long)s.capacity + SplitHeaderSize),
                infos.Sum(i => i.CombinedUncompressedSize), infos.Sum(i => i.CombinedCompressedSize),
                infos.Sum(i => i.CombinedWastedSize));
        }
        finally
        {
            lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Holds the storage's read lock until disposed, so that several reads see the same data.
    /// </summary>
    public IDisposable CreateReadLock()
    {
        lockSlim.EnterReadLock();
        return new ReadLockRelease(lockSlim);
    }

    private sealed class ReadLockRelease(ReaderWriterLockSlim lockSlim) : IDisposable
    {
        private int released;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref released, 1) == 0)
                lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Writes data as a new blob. The caller holds the write lock.
    /// </summary>
    internal Blob WriteUnsafe(ReadOnlySpan<byte> data, CompressionType usedCompression, int uncompressedCount, long initialUncompressedCount)
    {
        SetModified();
        var blob = new Blob(WriteChain(data, true), data.Length, uncompressedCount, usedCompression);
        DataWritten?.Invoke(this, (Interlocked.Add(ref writtenCompressed, data.Length), Interlocked.Add(ref writtenUncompressed, uncompressedCount)));
        return blob;
    }

    /// <summary>
    /// Reads a blob: compressed data into compressedData, uncompressed data into targetData. The
    /// caller holds the read lock.
    /// </summary>
    internal void ReadUnsafe(Blob blob, BufferHandler<byte> targetData, BufferHandler<byte> compressedData, out CompressionType usedCompression)
    {
        usedCompression = blob.UsedCompression;
        var target = usedCompression == CompressionType.None ? targetData : compressedData;
        target.SetLength(blob.ActualLength, false, out var span);
        ReadChain(blob.FirstSplit, span);
    }

    /// <summary>
    /// Frees all splits of the blob starting at firstSplit. The caller holds the write lock.
    /// </summary>
    internal void DeleteUnsafe(long firstSplit)
    {
        SetModified();
        foreach (var split in EnumerateSplits(firstSplit).ToList())
            freeSplits.Add((split.offset, split.capacity));
    }

    /// <summary>
    /// Saves the changed objects and the index when opened for editing.
    /// </summary>
    public void Save()
    {
        if (!editable || !modified)
            return;

        StoredObject[] all;
        lock (objects)
            all = objects.ToArray();

        foreach (var o in all)
            o.SaveObjectChanges();

        lockSlim.EnterWriteLock();
        try
        {
            if (indexOffset >= 0)
                DeleteUnsafe(indexOffset);

            var ms = new MemoryStream();
            using (var bw = new BinaryWriter(ms, Encoding.UTF8, true))
            {
                bw.Write(all.Length);
                foreach (var o in all)
                {
                    bw.Write((int)o.ObjectType);
                    o.ExportTo(bw);
                }

                // The index itself goes to the end of the file, so writing it leaves this list as is.
                bw.Write(freeSplits.Count);
                foreach (var (offset, capacity) in freeSplits)
                {
                    bw.Write(offset);
                    bw.Write(capacity);
                }
            }

            indexOffset = WriteChain(ms.GetBuffer().AsSpan(0, (int)ms.Length), false);
            WriteHeader();
            foreach (var part in parts)
                part.Flush(true);
            modified = false;
        }
        finally
        {
            lockSlim.ExitWriteLock();
        }
    }

    public void Dispose()
    {
        if (disposed)
            return;

        try
        {
            Save();
        }
        finally
        {
            disposed = true;
            ClosePart();
            lockSlim.Dispose();
        }
    }

    private void ClosePart()
    {
        foreach (var part in parts)
            part.Dispose();
        parts.Clear();
    }

    private void LoadIndex()
    {
        var length = 0;
        foreach (var split in EnumerateSplits(indexOffset))
            length += split.length;

        var data = new byte[length];
        ReadChain(indexOffset, data);

        using var br = new BinaryReader(new MemoryStream(data));
        var count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var type = (StoredObjectType)br.ReadInt32();
            if (!objectFactories.TryGetValue(type, out var create))
                throw new NotSupportedException($"The binary storage '{FilePath}' holds objects of type {type}, which cannot be read.");

            var o = create();
            o.Load(this, br);
            objects.Add(o);
            objectsByName[o.Name] = o;
        }

        var freeCount = br.ReadInt32();
        for (int i = 0; i < freeCount; i++)
            freeSplits.Add((br.ReadInt64(), br.ReadInt32()));
    }

    private void WriteHeader()
    {
        var header = new byte[HeaderSize];
        using (var bw = new BinaryWriter(new MemoryStream(header)))
        {
            bw.Write(Magic);
            bw.Write(FormatVersion);
            bw.Write(minBlobSize);
            bw.Write(splitSize);
            bw.Write(indexOffset);
            bw.Write(endOffset);
        }

        RandomAccess.Write(parts[0].SafeFileHandle, header, 0);
    }

    /// <summary>
    /// Writes the data into chained splits (free ones where allowed, else new ones at the end) and
    /// returns the offset of the first.
    /// </summary>
    private long WriteChain(ReadOnlySpan<byte> data, bool useFreeSplits)
    {
        long first = -1;
        long previous = -1;
        Span<byte> header = stackalloc byte[SplitHeaderSize];
        Span<byte> next = stackalloc byte[8];

        do
        {
            var (offset, capacity) = Allocate(data.Length, useFreeSplits);
            var n = Math.Min(capacity, data.Length);

            BitConverter.TryWriteBytes(header, capacity);
            BitConverter.TryWriteBytes(header.Slice(4), n);
            BitConverter.TryWriteBytes(header.Slice(8), -1L);
            WriteAt(offset, header);
            WriteAt(offset + SplitHeaderSize, data.Slice(0, n));

            if (previous >= 0)
            {
                BitConverter.TryWriteBytes(next, offset);
                WriteAt(previous + 8, next);
            }
            else
            {
                first = offset;
            }

            previous = offset;
            data = data.Slice(n);
        } while (data.Length > 0);

        return first;
    }

    private void ReadChain(long firstSplit, Span<byte> target)
    {
        int done = 0;
        foreach (var split in EnumerateSplits(firstSplit))
        {
            var n = Math.Min(split.length, target.Length - done);
            ReadAt(split.offset + SplitHeaderSize, target.Slice(done, n));
            done += n;
        }

        if (done != target.Length)
            throw new CorruptBinaryStorageException();
    }

    private IEnumerable<(long offset, int capacity, int length)> EnumerateSplits(long firstSplit)
    {
        var header = new byte[SplitHeaderSize];
        var offset = firstSplit;
        while (offset >= 0)
        {
            if (offset >= endOffset)
                throw new CorruptBinaryStorageException();
            ReadAt(offset, header);
            yield return (offset, BitConverter.ToInt32(header, 0), BitConverter.ToInt32(header, 4));
            offset = BitConverter.ToInt64(header, 8);
        }
    }

    /// <summary>
    /// A split for up to need bytes: the smallest free one that holds them all, else a new one at the
    /// end, cut short where a file part ends. Returns its offset and data capacity.
    /// </summary>
    private (long offset, int capacity) Allocate(int need, bool useFreeSplits)
    {
        if (useFreeSplits)
        {
            int best = -1;
            for (int i = 0; i < freeSplits.Count; i++)
            {
                if (freeSplits[i].capacity >= need && (best < 0 || freeSplits[i].capacity < freeSplits[best].capacity))
                    best = i;
            }

            if (best >= 0)
            {
                var found = freeSplits[best];
                freeSplits.RemoveAt(best);
                return found;
            }
        }

        long size = RoundUp(need + SplitHeaderSize);
        if (splitSize > 0)
        {
            var room = splitSize - endOffset % splitSize;
            if (room < minBlobSize)
            {
                endOffset += room;
                room = splitSize;
            }

            size = Math.Min(size, room / minBlobSize * minBlobSize);
        }

        var offset = endOffset;
        endOffset += size;
        return (offset, (int)size - SplitHeaderSize);
    }

    private int RoundUp(long length)
    {
        return (int)((length + minBlobSize - 1) / minBlobSize * minBlobSize);
    }

    private void WriteAt(long offset, ReadOnlySpan<byte> data)
    {
        var (handle, local) = Locate(offset, true);
        RandomAccess.Write(handle, data, local);
    }

    private void ReadAt(long offset, Span<byte> target)
    {
        var (handle, local) = Locate(offset, false);
        if (RandomAccess.Read(handle, target, local) != target.Length)
            throw new CorruptBinaryStorageException();
    }

    private (SafeFileHandle handle, long local) Locate(long offset, bool create)
    {
        if (splitSize <= 0)
            return (parts[0].SafeFileHandle, offset);

        var index = (int)(offset / splitSize);
        lock (parts)
        {
            while (parts.Count <= index)
                parts.Add(OpenPart(parts.Count, create ? FileMode.OpenOrCreate : FileMode.Open));
        }

        return (parts[index].SafeFileHandle, offset % splitSize);
    }

    private FileStream OpenPart(int index, FileMode mode)
    {
        var path = index == 0 ? FilePath : FilePath + "." + index.ToString("000");
        return new FileStream(path, mode, editable ? FileAccess.ReadWrite : FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
    }

    /// <summary>
    /// Every stored object class of this library, by the type it reports, made through its
    /// parameterless constructor when an index is read.
    /// </summary>
    private static Dictionary<StoredObjectType, Func<StoredObject>> CollectObjectFactories()
    {
        var factories = new Dictionary<StoredObjectType, Func<StoredObject>>();
        foreach (var type in typeof(StoredObject).Assembly.GetTypes())
        {
            if (type.IsAbstract || !typeof(StoredObject).IsAssignableFrom(type))
                continue;

            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
            if (ctor == null)
                continue;

            Func<StoredObject> create = () => (StoredObject)ctor.Invoke(null);
            factories[create().ObjectType] = create;
        }

        return factories;
    }
}
