using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A stored object that keeps data per tile (level, x, y) in square blocks of
/// 2^blockSizeBits x 2^blockSizeBits tiles of one level. Each block is one blob, read when first
/// used; changed blocks are written on saving. The object's own data holds the data compression,
/// the block size and where each block's blob lies.
/// </summary>
public abstract class TileBlocksStoredObject<TBlock> : StoredObject where TBlock : class
{
    private sealed class BlockEntry
    {
        public Blob Blob = new();
        public TBlock? Block;
        public bool Changed;
    }

    private readonly object blocksLock = new();
    private readonly Dictionary<(int level, int bx, int by), BlockEntry> blocks = new();
    private int blockSizeBits;
    private CompressionType dataCompression;

    protected TileBlocksStoredObject(BinaryStorage storage, string name, CompressionType headerCompression,
        CompressionType dataCompression, int blockSizeBits)
        : base(storage, name, headerCompression, true)
    {
        this.dataCompression = dataCompression;
        this.blockSizeBits = blockSizeBits;
    }

    protected TileBlocksStoredObject()
    {
    }

    /// <summary>
    /// The compression of data written from now on; data already stored keeps its own.
    /// </summary>
    public CompressionType DataCompression
    {
        get => dataCompression;
        set
        {
            if (dataCompression == value)
                return;
            dataCompression = value;
            SetModified(true);
        }
    }

    protected int BlockSize => 1 << blockSizeBits;

    protected abstract TBlock CreateBlock();

    protected abstract TBlock ReadBlock(BinaryReader br);

    protected abstract void WriteBlock(TBlock block, BinaryWriter bw);

    /// <summary>
    /// The block holding the tile and the tile's slot in it (x + y * BlockSize within the block);
    /// null when the block does not exist and create is not set.
    /// </summary>
    protected TBlock? GetBlock(int level, int x, int y, bool create, out int slot)
    {
        var mask = BlockSize - 1;
        slot = (x & mask) + (y & mask) * BlockSize;
        var key = (level, x >> blockSizeBits, y >> blockSizeBits);

        lock (blocksLock)
        {
            if (!blocks.TryGetValue(key, out var entry))
            {
                if (!create)
                    return null;
                entry = new BlockEntry { Block = CreateBlock(), Changed = true };
                blocks.Add(key, entry);
                SetModified();
            }

            return entry.Block ??= LoadBlock(entry.Blob);
        }
    }

    /// <summary>
    /// Marks the block of the tile to be written on saving.
    /// </summary>
    protected void SetBlockChanged(int level, int x, int y)
    {
        lock (blocksLock)
            blocks[(level, x >> blockSizeBits, y >> blockSizeBits)].Changed = true;
        SetModified();
    }

    /// <summary>
    /// All blocks with the level and the position of their first tile.
    /// </summary>
    protected IEnumerable<(int level, int x0, int y0, TBlock block)> EnumerateBlocks()
    {
        (int level, int bx, int by)[] keys;
        lock (blocksLock)
            keys = blocks.Keys.ToArray();

        foreach (var (level, bx, by) in keys)
        {
            var block = GetBlock(level, bx << blockSizeBits, by << blockSizeBits, false, out _);
            if (block != null)
                yield return (level, bx << blockSizeBits, by << blockSizeBits, block);
        }
    }

    private TBlock LoadBlock(Blob blob)
    {
        using var data = BufferHandler.CreateTemp<byte>();
        ChildBlobs.Read(this, () => blob, data);
        using var br = new BinaryReader(new FixedLengthMemoryStream(data.GetMemory()));
        return ReadBlock(br);
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);
        using var br = new BinaryReader(new FixedLengthMemoryStream(tmp.GetMemory()));

        dataCompression = (CompressionType)br.ReadInt32();
        blockSizeBits = br.ReadInt32();
        var count = br.ReadInt32();
        lock (blocksLock)
        {
            for (int i = 0; i < count; i++)
                blocks[(br.ReadInt32(), br.ReadInt32(), br.ReadInt32())] = new BlockEntry { Blob = new Blob(br) };
        }
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms))
        {
            bw.Write((int)dataCompression);
            bw.Write(blockSizeBits);

            lock (blocksLock)
            {
                using var blockData = BufferHandler.CreateTemp<byte>();
                foreach (var entry in blocks.Values.Where(e => e.Changed))
                {
                    blockData.Reset();
                    using (var blockStream = blockData.AsStream())
                    using (var blockWriter = new BinaryWriter(blockStream))
                        WriteBlock(entry.Block!, blockWriter);

                    var span = blockData.GetSpan();
                    ChildBlobs.Write(this, span, span.Length, dataCompression, b =>
                    {
                        var old = entry.Blob;
                        entry.Blob = b;
                        return old;
                    });
                    entry.Changed = false;
                }

                bw.Write(blocks.Count);
                foreach (var ((level, bx, by), entry) in blocks)
                {
                    bw.Write(level);
                    bw.Write(bx);
                    bw.Write(by);
                    entry.Blob.ExportTo(bw);
                }
            }
        }

        var header = tmp.GetSpan();
        Write(header, header.Length, UsedCompression);
    }

    protected StoredObjectInfo GetInfo(long blobCount, long uncompressedSize, long compressedSize, long actualCompressedSize)
    {
        BlockEntry[] entries;
        lock (blocksLock)
            entries = blocks.Values.ToArray();

        return new StoredObjectInfo(Name, ObjectType.ToString(),
            [1, entries.Length, blobCount],
            [UncompressedLength, entries.Sum(e => (long)e.Blob.UncompressedLength), uncompressedSize],
            [UsedCompression.ToString(), dataCompression.ToString(), dataCompression.ToString()],
            [UsedCompressedLength, entries.Sum(e => (long)ChildBlobs.GetUsedSize(this, e.Blob)), compressedSize],
            [CompressedLength, entries.Sum(e => (long)e.Blob.ActualLength), actualCompressedSize]);
    }
}
