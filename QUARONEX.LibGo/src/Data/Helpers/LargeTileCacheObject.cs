using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Encoded tile images by level and tile position, each in its own blob; the blob headers of a
/// block of tiles lie together in one blob (see <see cref="TileBlocksStoredObject{TBlock}"/>).
/// </summary>
public sealed class LargeTileCacheObject : TileBlocksStoredObject<BlobArray>
{
    public override StoredObjectType ObjectType => StoredObjectType.LargeTileCache;

    public LargeTileCacheObject(BinaryStorage storage, string name, CompressionType headerCompression,
        CompressionType dataCompression, int blockSizeBits)
        : base(storage, name, headerCompression, dataCompression, blockSizeBits)
    {
    }

    public LargeTileCacheObject()
    {
    }

    public bool HasTile(int level, int x, int y)
    {
        var block = GetBlock(level, x, y, false, out var slot);
        return block != null && block.GetUncompressedLength(slot) > 0;
    }

    /// <summary>
    /// Reads the tile's image into target; false (and target empty) when it is not stored.
    /// </summary>
    public bool ReadTile(int level, int x, int y, BufferHandler<byte> target)
    {
        var block = GetBlock(level, x, y, false, out var slot);
        if (block == null)
        {
            target.Reset();
            return false;
        }

        block.Read(slot, target);
        return target.Length > 0;
    }

    /// <summary>
    /// Stores the tile's image with the data compression; a tile already stored is kept unless
    /// overwrite is set.
    /// </summary>
    public void WriteTile(int level, int x, int y, ReadOnlySpan<byte> image, bool overwrite)
    {
        var block = GetBlock(level, x, y, true, out var slot)!;
        if (!overwrite && block.GetUncompressedLength(slot) > 0)
            return;

        block.Write(slot, image, image.Length, DataCompression);
        SetBlockChanged(level, x, y);
    }

    public IEnumerable<(int level, int x, int y)> EnumerateStoredTiles()
    {
        foreach (var (level, x0, y0, block) in EnumerateBlocks())
        {
            for (int slot = 0; slot < block.Count; slot++)
            {
                if (block.GetUncompressedLength(slot) > 0)
                    yield return (level, x0 + slot % BlockSize, y0 + slot / BlockSize);
            }
        }
    }

    protected override BlobArray CreateBlock() => new(this, BlockSize * BlockSize);

    protected override BlobArray ReadBlock(BinaryReader br) => new(this, br);

    protected override void WriteBlock(BlobArray block, BinaryWriter bw) => block.ExportTo(bw);

    public override StoredObjectInfo GetInfo()
    {
        var tiles = EnumerateBlocks().Select(b => b.block).ToArray();
        return GetInfo(tiles.Sum(b => b.GetTotalUsedBlobCount()), tiles.Sum(b => b.GetTotalUncompressedSize()),
            tiles.Sum(b => b.GetTotalUsedCompressedSize()), tiles.Sum(b => b.GetTotalCompressedSize()));
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        var copy = new LargeTileCacheObject(other, newName, UsedCompression, DataCompression, (int)Math.Log2(BlockSize));
        using var tile = BufferHandler.CreateTemp<byte>();
        foreach (var (level, x, y) in EnumerateStoredTiles())
        {
            ReadTile(level, x, y, tile);
            copy.WriteTile(level, x, y, tile.GetSpan(), true);
        }

        return copy;
    }
}
