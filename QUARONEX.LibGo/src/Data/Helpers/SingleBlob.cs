/*
 * A stored object that holds one blob and no extra header data; it is created uncompressed and
 * marked as unchanged.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class SingleBlob : StoredObject
{
    public override StoredObjectType ObjectType => StoredObjectType.SingleBlob;

    public SingleBlob(BinaryStorage storage, string name) : base(storage, name, CompressionType.None, false){}
    public SingleBlob(){}
    public override StoredObjectInfo GetInfo()
    {
        // Reports one used blob only while the blob takes space in storage, otherwise zero.
        return new StoredObjectInfo(Name, ObjectType.ToString(), UsedCompressedLength>0 ? 1 : 0,
            UncompressedLength, UsedCompression.ToString(), UsedCompressedLength, CompressedLength);
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        return new SingleBlob(other, newName, this, null);
    }
}
