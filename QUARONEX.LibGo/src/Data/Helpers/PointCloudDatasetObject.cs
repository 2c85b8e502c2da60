/*
 * Stores a point cloud in a binary storage and reads its header back. The public constructor
 * streams the points into fixed blocks of 2^Shift points and writes each block as one blob.
 * ExportExtension then serialises the header fields and blob headers into the object's own data,
 * and ImportExtension reads them back in the same order. WriteEnvelope and ReadEnvelope define the
 * envelope format that DataVolumeDatasetObject reuses, so a change there changes both stored
 * formats. CreateCopy goes through a private constructor that copies the header fields, and then
 * it copies the blobs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A point cloud kept in a binary storage: its points as raw CloudPoint blocks of 2^Shift points
/// each (the last may be shorter), one blob per block; the object's own data holds the envelope,
/// the point count, the block size, the statistics and the blob headers.
/// </summary>
public sealed class PointCloudDatasetObject : StoredObject
{
    /// <summary>
    /// Gives 65,536 points per block for newly written clouds; loaded clouds keep the Shift they
    /// were stored with.
    /// </summary>
    private const int DefaultShift = 16;

    public override StoredObjectType ObjectType => StoredObjectType.PointCloud;

    public DEnvelope Envelope { get; private set; }

    public long PointCount { get; private set; }

    /// <summary>
    /// Points per block as a power of two, the block size of the HugeList the points are read into.
    /// </summary>
    public int Shift { get; private set; }

    public BandStats Stats { get; private set; }

    public CompressionType DataCompression { get; private set; }

    public BlobArray Data { get; private set; }

    /// <summary>
    /// Writes points into storage under name, block by block.
    /// </summary>
    public unsafe PointCloudDatasetObject(ProcessInfo processInfo, BinaryStorage storage, string name, CompressionType headerCompression,
        CompressionType dataCompression, DEnvelope envelope, HugeList<CloudPoint> points, BandStats stats)
        : base(storage, name, headerCompression, true)
    {
        Envelope = envelope;
        PointCount = points.Count;
        Shift = DefaultShift;
        Stats = stats;
        DataCompression = dataCompression;
        int blockSize = 1 << Shift;
        // The blob count is the point count divided by the block size, rounded up. For example,
        // 150,000 points give (150,000 + 65,535) >> 16 = 3 blobs, holding 65,536, 65,536 and
        // 18,928 points. An empty list gives no blobs and no writes.
        Data = new BlobArray(this, (int)((PointCount + blockSize - 1) >> Shift));

        // One buffer is reused for every block, so each block is written before the buffer is
        // refilled.
        var block = new CloudPoint[blockSize];
        int blobIndex = 0;
        int inBlock = 0;
        foreach (var point in points)
        {
            block[inBlock++] = point;
            if (inBlock == blockSize)
            {
                // Cancellation is checked only once per full block, just before that block is
                // written.
                processInfo.ThrowIfCancellationRequested();
                writeBlock(blobIndex++, block, inBlock);
                inBlock = 0;
            }
        }
        // The last, partial block is written with only its filled points, so entries left over
        // from the previous block are never stored.
        if (inBlock > 0)
            writeBlock(blobIndex, block, inBlock);
    }

    public PointCloudDatasetObject()
    {
    }

    private unsafe void writeBlock(int blobIndex, CloudPoint[] block, int count)
    {
        // The byte length is the point count times the struct size, and the long cast keeps that
        // product from overflowing int.
        Data.Write(blobIndex, MemoryMarshal.AsBytes(block.AsSpan(0, count)), (long)count * sizeof(CloudPoint), DataCompression);
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);

        using var reader = new FixedLengthMemoryStream(tmp.GetMemory());
        using var br = new BinaryReader(reader);

        // This must mirror ExportExtension: compression, point count, shift, envelope, statistics,
        // then the blob headers.
        DataCompression = (CompressionType)br.ReadInt32();
        PointCount = br.ReadInt64();
        Shift = br.ReadInt32();
        Envelope = ReadEnvelope(br);
        Stats = BandStats.ImportFrom(br, false, false);
        Data = new BlobArray(this, br);
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms))
        {
            bw.Write((int)DataCompression);
            bw.Write(PointCount);
            bw.Write(Shift);
            WriteEnvelope(bw, Envelope);
            BandStats.ExportTo(bw, Stats, false);
            Data.ExportTo(bw);
        }

        var rData = tmp.GetSpan();
        Write(rData, rData.Length, UsedCompression);
    }

    /// <summary>
    /// Extent, Z range and spatial reference (as WKT, when there is one).
    /// </summary>
    internal static void WriteEnvelope(BinaryWriter bw, DEnvelope envelope)
    {
        // The layout is min X, min Y, max X, max Y, min Z and max Z as doubles, then a bool for
        // the spatial reference, then its WKT string only when that bool is true.
        var extent = envelope.Extent;
        bw.Write(extent.Min.X);
        bw.Write(extent.Min.Y);
        bw.Write(extent.Max.X);
        bw.Write(extent.Max.Y);
        bw.Write(envelope.MinZ);
        bw.Write(envelope.MaxZ);
        var hasSpatRef = envelope.SpatRef != null;
        bw.Write(hasSpatRef);
        if (hasSpatRef)
            bw.Write(envelope.SpatRef!.GetSpatRefWkt() ?? string.Empty);
    }

    internal static DEnvelope ReadEnvelope(BinaryReader br)
    {
        // Arguments are evaluated left to right, so the four doubles are read in the min X, min Y,
        // max X, max Y order they were written in.
        var extent = new Extent(br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
        var minZ = br.ReadDouble();
        var maxZ = br.ReadDouble();
        // The string is read only when the flag is set, which keeps the stream aligned with
        // WriteEnvelope.
        ISpatRef spatRef = br.ReadBoolean() ? SpatRefHelpers.CreateFromWkt(br.ReadString()) : null;
        return new DEnvelope(extent, minZ, maxZ, spatRef);
    }

    public override StoredObjectInfo GetInfo()
    {
        // The header blob, then the point blocks.
        return new StoredObjectInfo(Name, ObjectType.ToString(),
            [1, Data.GetTotalUsedBlobCount()],
            [UncompressedLength, Data.GetTotalUncompressedSize()],
            [UsedCompression.ToString(), DataCompression.ToString()],
            [UsedCompressedLength, Data.GetTotalUsedCompressedSize()],
            [CompressedLength, Data.GetTotalCompressedSize()]);
    }

    public override unsafe StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        var copy = new PointCloudDatasetObject(other, newName, this);
        // The private constructor leaves Data unset, so it is assigned here. The third argument is
        // the byte size of one full block, for example 65,536 points times sizeof(CloudPoint).
        copy.Data = Data.CreateCopy(copy, null, (1 << Shift) * sizeof(CloudPoint));
        return copy;
    }

    /// <summary>
    /// Copies the header fields from source into a new object in storage; Data stays unset until
    /// the caller assigns it.
    /// </summary>
    private PointCloudDatasetObject(BinaryStorage storage, string name, PointCloudDatasetObject source)
        : base(storage, name, source.UsedCompression, true)
    {
        Envelope = source.Envelope;
        PointCount = source.PointCount;
        Shift = source.Shift;
        Stats = source.Stats;
        DataCompression = source.DataCompression;
    }
}
