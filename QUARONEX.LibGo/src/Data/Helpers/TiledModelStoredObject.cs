/*
 * A tiled model object whose own blob holds a header with these parts: the tiles byte array, the
 * data compression, a tagged texture-format sub-object, and the serialized blob dictionaries. The
 * model data dictionary is always included, and the texture dictionary only when a texture format
 * is set. ImportExtension reads this header back on a full load, and ExportExtension rebuilds and
 * rewrites it on save, so the two methods must keep the same field order.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class TiledModelStoredObject : StoredObject
{
    public const string Extension = ".tmdl";

    private const byte IdAdditionalInfoEnd = 255;
    private const byte IdTextureFormat     = 1;

    private byte[] tilesBytes;

    public override StoredObjectType ObjectType => StoredObjectType.TiledModel;

    public byte[] TilesBytes => tilesBytes;

    public CompressionType DataCompression { get; private set; }
    public ModelTextureFormat TextureFormat { get; private set; }
    public CompressionType TextureCompression { get; private set; }

    private BlobDictionary data { get; set; }
    private BlobDictionary textureData { get; set; }

    public BlobDictionary Data => data;
    public BlobDictionary TextureData => textureData;

    public TiledModelStoredObject(BinaryStorage storage, string name, CompressionType headerCompression, CompressionType dataCompression,
        ModelTextureFormat textureFormat, CompressionType textureCompression, byte[] tilesBytes) :
        base(storage, name, headerCompression, true)
    {
        // Turns null tile bytes into an empty array, so the header can always write a length.
        this.tilesBytes = tilesBytes ?? Array.Empty<byte>();

        DataCompression = dataCompression;
        
        TextureFormat = textureFormat;
        TextureCompression = textureCompression;

        // A new object starts with both dictionaries. The base constructor gets wasChanged true,
        // so the first save writes the header.
        data = new BlobDictionary(this, 1);
        textureData = new BlobDictionary(this, 1);
    }

    public TiledModelStoredObject()
    {
    }

    protected override void ImportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        Read(tmp);

        using var reader = new FixedLengthMemoryStream(tmp.GetMemory());
        using var br = new BinaryReader(reader);

        // Reads the length-prefixed tile bytes, matching WriteHeader.
        var tlbLen = br.ReadInt32();
        tilesBytes = br.ReadBytes(tlbLen);

        DataCompression = (CompressionType)br.ReadInt32();
        void rdSubObj2(BinaryReader rd, byte nextId)
        {
            switch (nextId)
            {
                case IdTextureFormat:
                    TextureFormat = (ModelTextureFormat)rd.ReadInt32();
                    TextureCompression = (CompressionType)rd.ReadInt32();
                    break;
            }
        }

        br.ReadSubObjects(IdAdditionalInfoEnd, rdSubObj2);

        data = new BlobDictionary(this, br);
        // Texture data is stored only when a texture format is set. With None, an empty dictionary
        // is created instead of reading from the stream.
        textureData = TextureFormat is ModelTextureFormat.None ? new BlobDictionary(this, 0) : new BlobDictionary(this, br);
    }

    protected override void ExportExtension()
    {
        using var tmp = BufferHandler.CreateTemp<byte>();
        void WriteHeader(BinaryWriter wr)
        {
            wr.Write(tilesBytes.Length);
            wr.Write(tilesBytes);

            wr.Write((int)DataCompression);

            // Texture format and compression travel in a tagged sub-object, closed by
            // IdAdditionalInfoEnd, which rdSubObj2 reads back on import.
            wr.WriteSubObject(IdTextureFormat, bw =>
            {
                bw.Write((int)TextureFormat);
                bw.Write((int)TextureCompression);
            });

            wr.Write(IdAdditionalInfoEnd);
            data.ExportTo(wr);
            if (TextureFormat is not ModelTextureFormat.None)
                textureData.ExportTo(wr);
        }

        using (var ms = tmp.AsStream())
        using (var bw = new BinaryWriter(ms)) WriteHeader(bw);

        var rData = tmp.GetSpan();

        // Rewrites the header with the compression the blob currently uses, so the existing header
        // compression carries forward.
        var usedCompr = UsedCompression;
        Write(rData, rData.Length, usedCompr);
    }

    public void SetTilesBytes(byte[] newVal)
    {
        SetModified();
        tilesBytes = newVal ?? Array.Empty<byte>();
    }

    public override StoredObjectInfo GetInfo()
    {
        // Reports three columns: the header blob, the model data dictionary and the texture
        // dictionary. The header always counts as one blob.
        return new StoredObjectInfo(Name, ObjectType.ToString(),
        [
            1, data.GetTotalUsedBlobCount(), textureData.GetTotalUsedBlobCount()
        ],
        [
            UncompressedLength, data.GetTotalUncompressedSize(), textureData.GetTotalUncompressedSize()
        ],
        [
            UsedCompression.ToString(),
            DataCompression.ToString(),
            TextureFormat + (TextureCompression != CompressionType.None
                ? " + " + TextureCompression
                : string.Empty)
        ],
        [
            UsedCompressedLength, data.GetTotalUsedCompressedSize(), textureData.GetTotalUsedCompressedSize()
        ],
        [
            CompressedLength, data.GetTotalCompressedSize(), textureData.GetTotalCompressedSize()
        ]);
    }

    public override StoredObject CreateCopy(BinaryStorage other, string newName)
    {
        return new TiledModelStoredObject(other, newName, this, null, null, null);
    }
}
