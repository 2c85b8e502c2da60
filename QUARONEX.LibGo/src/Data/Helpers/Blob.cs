using System.IO;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Where a stored byte block lies in a <see cref="BinaryStorage"/>: the offset of its first split
/// (the splits are chained in the file), its stored and uncompressed length and its compression.
/// </summary>
public sealed class Blob : IBinaryExportable
{
    public long FirstSplit { get; } = -1;
    public int ActualLength { get; }
    public int UncompressedLength { get; }
    public CompressionType UsedCompression { get; }

    public Blob()
    {
    }

    /// <summary>
    /// An empty blob that remembers the compression its data is meant to get.
    /// </summary>
    public Blob(CompressionType compression)
    {
        UsedCompression = compression;
    }

    internal Blob(long firstSplit, int actualLength, int uncompressedLength, CompressionType usedCompression)
    {
        FirstSplit = firstSplit;
        ActualLength = actualLength;
        UncompressedLength = uncompressedLength;
        UsedCompression = usedCompression;
    }

    public Blob(BinaryReader br)
    {
        FirstSplit = br.ReadInt64();
        ActualLength = br.ReadInt32();
        UncompressedLength = br.ReadInt32();
        UsedCompression = (CompressionType)br.ReadByte();
    }

    public void ExportTo(BinaryWriter bw)
    {
        bw.Write(FirstSplit);
        bw.Write(ActualLength);
        bw.Write(UncompressedLength);
        bw.Write((byte)UsedCompression);
    }
}
