using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class TiledModelStoredObject
{
    /// <summary>
    /// Writes a copy of source (tile table, model data and textures) into storage; each part keeps
    /// the source's compression unless a new one is given.
    /// </summary>
    public TiledModelStoredObject(BinaryStorage storage, string name, TiledModelStoredObject source, CompressionType? headerCompression,
        CompressionType? dataCompression, CompressionType? textureCompression)
        : base(storage, name, headerCompression ?? source.UsedCompression, true)
    {
        tilesBytes = source.tilesBytes;
        DataCompression = dataCompression ?? source.DataCompression;
        TextureFormat = source.TextureFormat;
        TextureCompression = textureCompression ?? source.TextureCompression;
        data = source.data.CreateCopy(this, dataCompression);
        textureData = source.textureData.CreateCopy(this, textureCompression);
    }
}
