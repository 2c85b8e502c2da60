using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Copyrights and capture date range by level and tile position, kept beside the tile images of a
/// cache; the infos of a block of tiles lie together in one blob (see
/// <see cref="TileBlocksStoredObject{TBlock}"/>).
/// </summary>
public sealed class TileInfoStoredObject : TileBlocksStoredObject<Dictionary<int, (string[] copyrights, int startDate, int endDate)>>
{
    public override StoredObjectType ObjectType => StoredObjectType.TileInfoDictionary;

    public TileInfoStoredObject(BinaryStorage storage, string name, CompressionType headerCompression,
        CompressionType dataCompression, int blockSizeBits)
        : base(storage, name, headerCompression, dataCompression, blockSizeBits)
    {
    }

    public TileInfoStoredObject()
    {
    }

    public void SetTileInfo(int level, int x, int y, string[] copyrights, int startDate, int endDate)
    {
        var block = GetBlock(level, x, y, true, out var slot)!;
        lock (block)
            block[slot] = (copyrights ?? Array.Empty<string>(), startDate, endDate);
        // An existing slot is simply overwritten, and the block is marked changed after the lock
        // is released.
        SetBlockChanged(level, x, y);
    }

    /// <summary>
    /// The tile's copyrights and dates; false (with no copyrights and dates 0) when none are stored.
    /// </summary>
    public bool GetTileInfo(int level, int x, int y, out string[] copyrights, out int startDate, out int endDate)
    {
        var block = GetBlock(level, x, y, false, out var slot);
        if (block != null)
        {
            lock (block)
            {
                // The lookup runs under the same block lock that the writers take.
                if (block.TryGetValue(slot, out var info))
                {
                    (copyrights, startDate, endDate) = info;
                    return true;
                }
            }
        }

        copyrights = Array.Empty<string>();
        startDate = endDate = 0;
        return false;
    }

    protected override Dictionary<int, (string[] copyrights, int startDate, int endDate)> CreateBlock() => new();

    protected override Dictionary<int, (string[] copyrights, int startDate, int endDate)> ReadBlock(BinaryReader br)
    {
        var count = br.ReadInt32();
        var block = new Dictionary<int, (string[] copyrights, int startDate, int endDate)>(count);
        for (int i = 0; i < count; i++)
        {
            var slot = br.ReadInt32();
            var copyrights = new string[br.ReadInt32()];
            for (int c = 0; c < copyrights.Length; c++)
                copyrights[c] = br.ReadString();
            // Tuple elements are evaluated left to right, so the start date is read before the end
            // date as written. A repeated slot keeps its last entry.
            block[slot] = (copyrights, br.ReadInt32(), br.ReadInt32());
        }

        return block;
    }

    protected override void WriteBlock(Dictionary<int, (string[] copyrights, int startDate, int endDate)> block, BinaryWriter bw)
    {
        lock (block)
        {
            bw.Write(block.Count);
            foreach (var (slot, (copyrights, startDate, endDate)) in block)
            {
                bw.Write(slot);
                bw.Write(copyrights.Length);
                foreach (var c in copyrights)
                    bw.Write(c);
                bw.Write(startDate);
                bw.Write(endDate);
            }
        }
    }

    public override StoredObjectInfo GetInfo() => GetInfo(0, 0, 0, 0);

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        // Math.Log2 recovers the block size bits, so a BlockSize of 16 gives 4.
        var copy = new TileInfoStoredObject(other, newName, UsedCompression, DataCompression, (int)Math.Log2(BlockSize));
        foreach (var (level, x0, y0, block) in EnumerateBlocks())
        {
            KeyValuePair<int, (string[] copyrights, int startDate, int endDate)>[] infos;
            // The entries are copied under the lock and the copy is filled outside it, so the
            // source block is not held locked while the target takes its own locks.
            lock (block)
                infos = block.ToArray();
            foreach (var (slot, (copyrights, startDate, endDate)) in infos)
                copy.SetTileInfo(level, x0 + slot % BlockSize, y0 + slot / BlockSize, copyrights, startDate, endDate);
        }

        return copy;
    }
}
