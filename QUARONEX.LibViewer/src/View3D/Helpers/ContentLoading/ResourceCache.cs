using QUARONEX.LibGo.Data.DirectXTex;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Shares the GPU textures of models among their users; the streaming cache holds the data of
/// streamed tiles, whose loaded bytes the streamer counts itself.
/// </summary>
public sealed class ResourceCache : IDisposable
{
    private readonly Cache<TextureSourceAndOptions, TextureResource> textures;

    public DXContent Content { get; }

    public bool IsStreamingCache { get; }

    public ResourceCache(DXContent content, bool isStreamingCache)
    {
        Content = content;
        IsStreamingCache = isStreamingCache;
        textures = new Cache<TextureSourceAndOptions, TextureResource>(key => new TextureResource(content.Device, key), texture => texture.Dispose());
    }

    /// <summary>
    /// The texture of this source and options, loaded on first use; disposing the usage releases it
    /// once no one else uses it.
    /// </summary>
    public CachedItemUsage<TextureSourceAndOptions, TextureResource> LoadTexture(TextureSource source, TextureOptions options)
    {
        return textures.Get(new TextureSourceAndOptions(source, options));
    }

    public void Dispose()
    {
        textures.Dispose();
    }
}
