/*
 * Wraps a TreeDictionary in a stored object. ExportExtension writes the tree into the object's own
 * data and ImportExtension rebuilds it from there, while the tree's leaves live in separate blobs.
 * GetInfo reports figures summed over the leaf blobs that the tree collects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A stored object holding a <see cref="TreeDictionary"/> (for example the 3D tile cache): the
/// tree is written into the object's own data, each leaf is a blob.
/// </summary>
public sealed class TreeDictionaryObject : StoredObject
{
    public override StoredObjectType ObjectType => StoredObjectType.TreeDictionary;

    public TreeDictionary Data { get; private set; }

    /// <summary>
    /// The header compression is always DeflateFastest here, and CreateCopy also uses this
    /// constructor.
    /// </summary>
    public TreeDictionaryObject(BinaryStorage storage, string name)
        : base(storage, name, CompressionType.DeflateFastest, true)
    {
        Data = new TreeDictionary(this);
    }

    /// <summary>
    /// Starts with an empty tree, which ImportExtension replaces with the stored one.
    /// </summary>
    public TreeDictionaryObject()
    {
        Data = new TreeDictionary(this);
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);
        using var br = new BinaryReader(new FixedLengthMemoryStream(tmp.GetMemory()));
        Data = new TreeDictionary(this, br);
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms))
            Data.ExportTo(bw);

        var header = tmp.GetSpan();
        Write(header, header.Length, UsedCompression);
    }

    public override StoredObjectInfo GetInfo()
    {
        var blobs = new List<Blob>();
        // Only blobs holding data count as used, but all collected blobs count toward the sizes.
        // Each leaf compression is listed once, separated by commas.
        Data.Collect(blobs);
        return new StoredObjectInfo(Name, ObjectType.ToString(),
            [1, blobs.Count(b => b.ActualLength > 0)],
            [UncompressedLength, blobs.Sum(b => (long)b.UncompressedLength)],
            [UsedCompression.ToString(), string.Join(", ", blobs.Select(b => b.UsedCompression).Distinct())],
            [UsedCompressedLength, blobs.Sum(b => (long)Storage.GetUsedSize(b.ActualLength))],
            [CompressedLength, blobs.Sum(b => (long)b.ActualLength)]);
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        // The copy starts with its own empty tree, which CopyContents then fills from this one.
        var copy = new TreeDictionaryObject(other, newName);
        TreeDictionary.CopyContents(Data, copy.Data);
        return copy;
    }
}
