using System;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// The cube texture of one sky box, pooled by its name so that all views share it.
/// </summary>
public sealed class SkyBoxTextureResource : IDisposable
{
    public readonly string Name;
    public readonly ShaderResourceView<ID3D11Texture2D> TextureView;

    public SkyBoxTextureResource(string name, ShaderResourceView<ID3D11Texture2D> textureView)
    {
        Name = name;
        TextureView = textureView;
    }

    public void Dispose()
    {
        TextureView.Dispose();
    }
}
