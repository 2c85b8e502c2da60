/*
 * Stores a data volume in a binary storage and reads its header back. Create and CreateCopy build
 * the object with its header fields and a one-blob BlobArray, and Create then writes every voxel
 * byte into blob 0. ExportExtension serialises the header fields and then the blob headers into
 * the object's own data, and ImportExtension reads them back in exactly the same order, so the two
 * must change together. The envelope format is shared with PointCloudDatasetObject through its
 * ReadEnvelope and WriteEnvelope.
 */
using System.IO;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A data volume kept in a binary storage: all its voxels (width x height x depth samples of
/// PixelType, as the volume's raw bytes) in the first blob of Data; the object's own data holds the
/// size, the pixel type, the value range, the envelope and the blob headers.
/// </summary>
public sealed class DataVolumeDatasetObject : StoredObject
{
    public override StoredObjectType ObjectType => StoredObjectType.DataVolume;

    public DEnvelope Envelope { get; private set; }

    public RasterPixelType PixelType { get; private set; }

    public float DataMin { get; private set; }

    public float DataMax { get; private set; }

    public int Width { get; private set; }

    public int Height { get; private set; }

    public int Depth { get; private set; }

    public CompressionType DataCompression { get; private set; }

    public BlobArray Data { get; private set; }

    /// <summary>
    /// Used by Create and CreateCopy; it sets every header field and allocates a BlobArray of
    /// exactly one blob, which Create fills and CreateCopy replaces.
    /// </summary>
    private DataVolumeDatasetObject(BinaryStorage storage, string name, CompressionType headerCompression, CompressionType dataCompression,
        DEnvelope envelope, RasterPixelType pixelType, float dataMin, float dataMax, int width, int height, int depth)
        : base(storage, name, headerCompression, true)
    {
        Envelope = envelope;
        PixelType = pixelType;
        DataMin = dataMin;
        DataMax = dataMax;
        Width = width;
        Height = height;
        Depth = depth;
        DataCompression = dataCompression;
        Data = new BlobArray(this, 1);
    }

    /// <summary>
    /// Leaves every property at its default until ImportExtension sets them.
    /// </summary>
    public DataVolumeDatasetObject()
    {
    }

    /// <summary>
    /// Writes volume (its envelope from origin and diagonal, its range and its voxels) into storage
    /// under name.
    /// </summary>
    public static DataVolumeDatasetObject Create(BinaryStorage storage, string name, CompressionType headerCompression,
        CompressionType dataCompression, DataVolume volume)
    {
        // The upper corner is origin plus diagonal, so an origin of (100, 200) with a diagonal of
        // (50, 40) gives an upper corner of (150, 240).
        var envelope = new DEnvelope(volume.wOrigin, volume.wOrigin + volume.wDiagonal, volume.SpatialReference);
        var result = new DataVolumeDatasetObject(storage, name, headerCompression, dataCompression, envelope, volume.PixelType,
            volume.Minimum, volume.Maximum, volume.Width, volume.Height, volume.Depth);
        // The voxels go in as one block of raw bytes with no split per slice, compressed with
        // dataCompression rather than with the header compression.
        var raw = volume.GetData().GetRawBytes().Span;
        result.Data.Write(0, raw, raw.Length, dataCompression);
        return result;
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);

        using var reader = new FixedLengthMemoryStream(tmp.GetMemory());
        using var br = new BinaryReader(reader);

        // The field order here must match ExportExtension exactly: compression, pixel type, width,
        // height, depth, min, max, envelope, then the blob headers.
        DataCompression = (CompressionType)br.ReadInt32();
        PixelType = (RasterPixelType)br.ReadInt32();
        Width = br.ReadInt32();
        Height = br.ReadInt32();
        Depth = br.ReadInt32();
        DataMin = br.ReadSingle();
        DataMax = br.ReadSingle();
        Envelope = PointCloudDatasetObject.ReadEnvelope(br);
        // The blob headers are read last, mirroring Data.ExportTo as the last write in
        // ExportExtension.
        Data = new BlobArray(this, br);
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms))
        {
            // Enums are stored as Int32 so that ImportExtension can cast them straight back.
            bw.Write((int)DataCompression);
            bw.Write((int)PixelType);
            bw.Write(Width);
            bw.Write(Height);
            bw.Write(Depth);
            bw.Write(DataMin);
            bw.Write(DataMax);
            PointCloudDatasetObject.WriteEnvelope(bw, Envelope);
            Data.ExportTo(bw);
        }

        var rData = tmp.GetSpan();
        // The header buffer is compressed with the object's own compression, not with
        // DataCompression.
        Write(rData, rData.Length, UsedCompression);
    }

    public override StoredObjectInfo GetInfo()
    {
        // The header blob, then the voxels.
        return new StoredObjectInfo(Name, ObjectType.ToString(),
            [1, Data.GetTotalUsedBlobCount()],
            [UncompressedLength, Data.GetTotalUncompressedSize()],
            [UsedCompression.ToString(), DataCompression.ToString()],
            [UsedCompressedLength, Data.GetTotalUsedCompressedSize()],
            [CompressedLength, Data.GetTotalCompressedSize()]);
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        var copy = new DataVolumeDatasetObject(other, newName, UsedCompression, DataCompression, Envelope, PixelType, DataMin, DataMax,
            Width, Height, Depth);
        // The one-blob array made by the constructor is replaced by a copy of the voxel blob owned
        // by copy, and the third argument is the total uncompressed voxel size.
        copy.Data = Data.CreateCopy(copy, null, (int)Data.GetTotalUncompressedSize());
        return copy;
    }
}
