/*
 * Describes one resolution level of a stored raster: its raster header, its grid of blocks, and
 * one BlobArray of compressed blocks per stored band group. An instance is built new, read from a
 * BinaryReader, or copied from another level. ExportTo writes the same layout the reading
 * constructor consumes: the writeRasterInfo header, then the two block sizes, then each BlobArray.
 * The header ends with optional tagged sub-objects closed by IdRasterInfoEnd, so the extras can be
 * left out without changing the fixed part. SetInfo marks the owning RasterStoredObject as
 * modified.
 */
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Linq;

namespace QUARONEX.LibGo.Data.Helpers;

public class RasterLevelStoredObject : IBinaryExportable
{
    public readonly RasterStoredObject Parent;
    public readonly int    Level;
    public readonly int    BlockSizeX;
    public readonly int    BlockSizeY;
    public readonly int    BlockCountX;
    public readonly int    BlockCountY;
    public readonly BlobArray[] Bands;
    public readonly BandStats[] BandStats;
    public readonly Zfp.Parameters[] ZfpParameters;
    public readonly float Quality;

    /// <summary>
    /// Tag bytes for the optional sub-objects that follow the fixed raster header. The value 255
    /// marks the end of the list, so no other tag can share it.
    /// </summary>
    private const byte IdRasterInfoEnd = 255;
    private const byte IdSkew          = 1;
    private const byte IdRpc           = 2;
    private const byte IdBandStats     = 3;
    private const byte IdZfpParameters = 4;
    private const byte IdQuality       = 5;

    /// <summary>
    /// Reads the fixed header fields in order, then the tagged sub-objects. Anything absent from
    /// the stream comes back as a default: null skew, RPC and ZFP parameters, a band stats array of
    /// bandCnt null entries, and quality -1.
    /// </summary>
    public static RasterInformation readRasterInfo(BinaryReader reader,
        out BandStats[] bandStats, out Zfp.Parameters[] zfpParameters, out float quality)
    {
        var bandCnt = reader.ReadInt32();
        var h = reader.ReadInt32();
        var w = reader.ReadInt32();
        var orgX = reader.ReadDouble();
        var orgy = reader.ReadDouble();
        var szX = reader.ReadDouble();
        var szY = reader.ReadDouble();
        DVector2 org = new DVector2(orgX, orgy);
        DVector2 size = new DVector2(szX, szY);
        var pType = (RasterPixelType)reader.ReadInt32();
        double? noDataVal = null;
        bool hNoData = reader.ReadBoolean();
        // The no-data double is stored even when it is unused. It must be read to keep the stream
        // aligned, and it is discarded when the flag is false.
        noDataVal = reader.ReadDouble();
        if (!hNoData)
            noDataVal = null;
        ISpatRef sref = null;
        bool hSr = reader.ReadBoolean();
        if (hSr)
        {
            var wkt = reader.ReadString();
            sref = SpatRefHelpers.CreateFromWkt(wkt);
        }

        RasterSkew skew = null;
        RpcParameters rpcParameters = null;
        var readBandStats = new BandStats[bandCnt];
        Zfp.Parameters[] readZfpParameters = null;
        var readQuality = -1.0f;

        // Handles one tagged sub-object. A tag not matched here reads nothing in this switch.
        void rdSubObj(BinaryReader rd, byte nextId)
        {
            switch (nextId)
            {
                case IdSkew:
                    skew = new RasterSkew(rd);
                    break;
                case IdRpc:
                    rpcParameters = new RpcParameters(rd);
                    break;
                case IdBandStats:
                    // Reads one stats record per band, so the writer must emit exactly as many
                    // records as the band count in the header.
                    for (var i = 0; i < readBandStats.Length; i++)
                        readBandStats[i] = QUARONEX.LibGo.Raster.BandStats.ImportFrom(rd, false, false);
                    break;
                case IdZfpParameters:
                    readZfpParameters = new Zfp.Parameters[bandCnt];
                    for (var i = 0; i < readZfpParameters.Length; i++)
                        readZfpParameters[i] = new Zfp.Parameters(reader);
                    break;
                case IdQuality:
                    readQuality = rd.ReadSingle();
                    break;
            }
        }

        reader.ReadSubObjects(IdRasterInfoEnd, rdSubObj);
        bandStats = readBandStats;
        zfpParameters = readZfpParameters;
        quality = readQuality;
        return new RasterInformation(h, w, pType, noDataVal, bandCnt, org, size, skew, rpcParameters, sref);
    }

    /// <summary>
    /// Gives the number of BlobArrays per level: one per band when bands are stored separately,
    /// otherwise one array for all bands. It reads Parent and Info, so every constructor must set
    /// both before it allocates Bands.
    /// </summary>
    protected int SourceBlockCount =>
        Parent.DataFormat == RasterStoredObjectDataFormat.RawSeparateBands ? Info.BandCount : 1;

    /// <summary>
    /// Writes the layout that readRasterInfo expects. Sub-objects are emitted only when they carry
    /// data, so a reader gets its defaults for anything skipped. Skew and RPC are written only when
    /// writeExtras is set.
    /// </summary>
    public static void writeRasterInfo(RasterInformation info, BandStats[] bandStats, Zfp.Parameters[] zfpParameters, float quality, BinaryWriter writer, bool writeExtras)
    {
        writer.Write(info.BandCount);
        writer.Write(info.Width);
        writer.Write(info.Height);
        writer.Write(info.Origin.X);
        writer.Write(info.Origin.Y);
        writer.Write(info.CellSize.X);
        writer.Write(info.CellSize.Y);
        writer.Write((int)info.PixelType);
        writer.Write(info.HasNoDataVal);
        var dnoData = info.DoubleNoDataValue;
        writer.Write(dnoData);
        var hSr = info.SpatRef != null;
        writer.Write(hSr);
        if(hSr)
            writer.Write(info.SpatRef.GetSpatRefWkt() ?? string.Empty);

        if (writeExtras)
        {
            writer.WriteSubObject(IdSkew, info.Skew);
            writer.WriteSubObject(IdRpc, info.RpcParameters);
        }

        // Stats are skipped when every entry is null. Otherwise every entry, including null ones,
        // is passed to ExportTo.
        if (bandStats is not null && bandStats.Any(s => s is not null))
            writer.WriteSubObject(IdBandStats, bw =>
            {
                foreach (var st in bandStats)
                    QUARONEX.LibGo.Raster.BandStats.ExportTo(bw, st, false);
            });

        // A non-zero MinBits in any entry causes the whole array to be written. The check reads
        // each entry, so the array must not contain null entries here.
        if (zfpParameters is not null && zfpParameters.Any(s => s.MinBits != 0))
            writer.WriteSubObject(IdZfpParameters, bw =>
            {
                foreach (var p in zfpParameters)
                    p.ExportTo(bw);
            });

        // -1 stands for no quality setting, which is the same default that readRasterInfo returns.
        if (quality != -1.0f)
            writer.WriteSubObject(IdQuality, bw => bw.Write(quality));

        writer.Write(IdRasterInfoEnd);
    }

    public RasterInformation Info { get; private set; }
    public void SetInfo(RasterInformation info)
    {
        Parent.SetModified();
        Info = info;
    }

    /// <summary>
    /// Sums the totals over all BlobArrays of this level. The two methods below work the same way
    /// and differ only in which BlobArray total they add.
    /// </summary>
    public long GetTotalCompressedSize()
    {
        var res = 0L;
        foreach (var b in Bands)
            res += b.GetTotalCompressedSize();
        return res;
    }
    public long GetTotalUsedCompressedSize()
    {
        var res = 0L;
        foreach (var b in Bands)
            res += b.GetTotalUsedCompressedSize();
        return res;
    }
    public long GetTotalUsedBlobCount()
    {
        var res = 0L;
        foreach (var b in Bands)
            res += b.GetTotalUsedBlobCount();
        return res;
    }

    //creating new:
    public RasterLevelStoredObject(RasterStoredObject parent, int level,
        RasterInformation info, Zfp.Parameters[] zfpParameters, float quality, int blockSizeX, int blockSizeY)
    {
        Parent = parent;
        Level = level;
        Info = info;
        ZfpParameters = zfpParameters;
        Quality = quality;
        BlockSizeX = blockSizeX;
        BlockSizeY = blockSizeY;
        // Creates empty BlobArrays sized to the block grid. The BandStats entries start as nulls,
        // one per band.
        Bands = new BlobArray[SourceBlockCount];
        BandStats = new BandStats[Info.BandCount];
        // Uses ceiling division so that partial edge blocks are counted. A width of 1000 with
        // 256-pixel blocks gives (1000 + 255) / 256 = 4 columns.
        BlockCountX = (Info.Width + BlockSizeX - 1) / BlockSizeX;
        BlockCountY = (Info.Height + BlockSizeY - 1) / BlockSizeY;
        for (var i = 0; i < Bands.Length; i++)
            Bands[i] = new BlobArray(Parent, BlockCountX * BlockCountY);
    }

    //load from file:
    public RasterLevelStoredObject(RasterStoredObject parent, int level, BinaryReader br)
    {
        Parent = parent;
        Level = level;
        // Fills BandStats, ZfpParameters and Quality through out parameters, which C# allows for
        // readonly fields inside a constructor.
        Info = readRasterInfo(br, out BandStats, out ZfpParameters, out Quality);
        BlockSizeX = br.ReadInt32();
        BlockSizeY = br.ReadInt32();
        BlockCountX = (Info.Width + BlockSizeX - 1) / BlockSizeX;
        BlockCountY = (Info.Height + BlockSizeY - 1) / BlockSizeY;
        // Info is already set above, so SourceBlockCount uses the stored band count before the
        // BlobArrays are read from the stream.
        Bands = new BlobArray[SourceBlockCount];
        for (var i = 0; i < Bands.Length; i++)
            Bands[i] = new BlobArray(Parent, br);
    }

    //creating copy:
    internal RasterLevelStoredObject(RasterStoredObject parent, RasterLevelStoredObject source,
        CompressionType? useCompression)
    {
        Parent = parent;
        Level = source.Level;
        // Builds a new RasterInformation from the source's Info. The ZfpParameters array itself is
        // the same array object as the source's.
        Info = new RasterInformation(source.Info);
        ZfpParameters = source.ZfpParameters;
        Quality = source.Quality;
        BlockSizeX = source.BlockSizeX;
        BlockSizeY = source.BlockSizeY;
        BlockCountX = (Info.Width + BlockSizeX - 1) / BlockSizeX;
        BlockCountY = (Info.Height + BlockSizeY - 1) / BlockSizeY;
        Bands = new BlobArray[SourceBlockCount];
        BandStats = new BandStats[Info.BandCount];
        // Computes the uncompressed size of one block in one BlobArray and passes it to each copy.
        // For example, 256 by 256 blocks with 3 bytes per pixel and 3 BlobArrays give 256 * 256 *
        // 3 / 3 = 65536.
        var uncLen = BlockSizeX * BlockSizeY * Info.BytesPerPixel / Bands.Length;
        for (var i = 0; i < Bands.Length; i++)
            Bands[i] = source.Bands[i].CreateCopy(parent, useCompression, uncLen);
        for (var i = 0; i < BandStats.Length; i++)
            BandStats[i] = source.BandStats[i];
    }

    public void ExportTo(BinaryWriter bw)
    {
        // Band stats, skew and RPC are written only for level 0. Other levels read back null stats
        // and no skew or RPC.
        writeRasterInfo(Info, Level == 0 ? BandStats : null, ZfpParameters, Quality, bw, Level == 0);
        bw.Write(BlockSizeX);
        bw.Write(BlockSizeY);
        foreach (var b in Bands)
            b.ExportTo(bw);
    }
}
