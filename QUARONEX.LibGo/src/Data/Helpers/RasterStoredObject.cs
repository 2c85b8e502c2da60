using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A raster kept in a binary storage: level 0 and its pyramid levels, each with its blocks in
/// blob arrays (one per band for raw data, one for encoded image tiles). The object's own data
/// holds the data format, the data compression and the levels' headers.
/// </summary>
public sealed class RasterStoredObject : StoredObject
{
    private readonly List<RasterLevelStoredObject> levels = new();

    public override StoredObjectType ObjectType => StoredObjectType.RasterLevels;

    public IReadOnlyList<RasterLevelStoredObject> Levels => levels;

    public RasterStoredObjectDataFormat DataFormat { get; private set; }

    /// <summary>
    /// The compression the blocks are written with.
    /// </summary>
    public CompressionType DataCompression { get; private set; }

    public RasterStoredObject(BinaryStorage storage, string name, RasterInformation info, CompressionType headerCompression,
        CompressionType dataCompression, RasterStoredObjectDataFormat dataFormat, Zfp.Parameters[] zfpParameters,
        float quality = -1.0f, int blockSizeX = 256, int blockSizeY = 256)
        : base(storage, name, headerCompression, true)
    {
        DataFormat = dataFormat;
        DataCompression = dataCompression;
        levels.Add(new RasterLevelStoredObject(this, 0, info, zfpParameters, quality, blockSizeX, blockSizeY));
    }

    /// <summary>
    /// Writes a copy of source with all its levels into storage; the blocks are recompressed with
    /// compression when it is given.
    /// </summary>
    public RasterStoredObject(BinaryStorage storage, string name, RasterStoredObject source, CompressionType? compression)
        : base(storage, name, source.UsedCompression, true)
    {
        DataFormat = source.DataFormat;
        DataCompression = compression ?? source.DataCompression;
        foreach (var level in source.levels)
            levels.Add(new RasterLevelStoredObject(this, level, compression));
    }

    public RasterStoredObject()
    {
    }

    /// <summary>
    /// Adds the next pyramid level with the block size, ZFP parameters and quality of level 0.
    /// </summary>
    public RasterLevelStoredObject AddPyramidLevel(RasterInformation info)
    {
        var first = levels[0];
        var level = new RasterLevelStoredObject(this, levels.Count, info, first.ZfpParameters, first.Quality, first.BlockSizeX, first.BlockSizeY);
        levels.Add(level);
        SetModified();
        return level;
    }

    /// <summary>
    /// Replaces the pyramid levels with empty ones, each half the size of the one before, down to
    /// the level that first gets smaller than a block.
    /// </summary>
    public void CreatePyramid()
    {
        DeletePyramid();
        var first = levels[0];
        int max = RasterInformation.GetMaxPyramidLevel(first.Info.Width, first.Info.Height, first.BlockSizeX, first.BlockSizeY);
        for (int lvl = 1; lvl <= max; lvl++)
            AddPyramidLevel(RasterInformation.GetLevelRasterInfo(first.Info, lvl));
    }

    /// <summary>
    /// Removes all levels but level 0 and frees their blocks.
    /// </summary>
    public void DeletePyramid()
    {
        if (levels.Count <= 1)
            return;
        foreach (var level in levels.Skip(1))
            foreach (var band in level.Bands)
                for (int i = 0; i < level.BlockCountX * level.BlockCountY; i++)
                    band.Write(i, default, 0, CompressionType.None);
        levels.RemoveRange(1, levels.Count - 1);
        SetModified();
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);

        using var reader = new FixedLengthMemoryStream(tmp.GetMemory());
        using var br = new BinaryReader(reader);

        DataFormat = (RasterStoredObjectDataFormat)br.ReadInt32();
        DataCompression = (CompressionType)br.ReadInt32();
        var count = br.ReadInt32();
        levels.Clear();
        for (int i = 0; i < count; i++)
            levels.Add(new RasterLevelStoredObject(this, i, br));
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms))
        {
            bw.Write((int)DataFormat);
            bw.Write((int)DataCompression);
            bw.Write(levels.Count);
            foreach (var level in levels)
                level.ExportTo(bw);
        }

        var rData = tmp.GetSpan();
        Write(rData, rData.Length, UsedCompression);
    }

    public override StoredObjectInfo GetInfo()
    {
        // The header blob, then the blocks of all levels.
        return new StoredObjectInfo(Name, ObjectType.ToString(),
            [1, levels.Sum(l => l.GetTotalUsedBlobCount())],
            [UncompressedLength, levels.Sum(l => l.Bands.Sum(b => b.GetTotalUncompressedSize()))],
            [UsedCompression.ToString(), DataFormat + " " + DataCompression],
            [UsedCompressedLength, levels.Sum(l => l.GetTotalUsedCompressedSize())],
            [CompressedLength, levels.Sum(l => l.GetTotalCompressedSize())]);
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        return new RasterStoredObject(other, newName, this, null);
    }
}
