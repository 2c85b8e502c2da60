/*
 * Wraps fixed register slot numbers so callers bind a texture view, and in one case a sampler,
 * through SetResource instead of repeating raw indices. The slots are set once in each constructor
 * and are readonly after that. ShaderTexture binds the same view to both the vertex and pixel
 * stages, possibly at different slots. The other three classes each bind to one stage only.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class ShaderTexture<T> where T : ID3D11Resource
{
    /// <summary>
    /// VsIndex and PsIndex are separate because each stage has its own slot table, so one texture
    /// can sit at slot 0 for vertex work and slot 3 for pixel work.
    /// </summary>
    public readonly int VsIndex;
    public readonly int PsIndex;

    public ShaderTexture(int vsIndex, int psIndex)
    {
        VsIndex = vsIndex;
        PsIndex = psIndex;
    }

    /// <summary>
    /// Binds the view on the given context, where it stays bound until another call fills the same
    /// slot on that context.
    /// </summary>
    public void SetResource(ID3D11DeviceContext deviceContext, ShaderResourceView<T> textureView)
    {
        deviceContext.VSSetShaderResource(VsIndex, textureView);
        deviceContext.PSSetShaderResource(PsIndex, textureView);
    }
}

public class PixelShaderTexture<T> where T : ID3D11Resource
{
    public readonly int PsIndex;

    public PixelShaderTexture(int psIndex)
    {
        PsIndex = psIndex;
    }

    public void SetResource(ID3D11DeviceContext deviceContext, ShaderResourceView<T> textureView)
    {
        deviceContext.PSSetShaderResource(PsIndex, textureView);
    }
}

public class PixelShaderTextureAndSampler<T> where T : ID3D11Resource
{
    public readonly int PsIndex;
    public readonly int SamplerIndex;

    public PixelShaderTextureAndSampler(int psIndex, int samplerIndex)
    {
        PsIndex = psIndex;
        SamplerIndex = samplerIndex;
    }

    /// <summary>
    /// Texture slots and sampler slots are separate register spaces in Direct3D 11, so PsIndex and
    /// SamplerIndex may hold the same number without clashing.
    /// </summary>
    public void SetResource(ID3D11DeviceContext deviceContext, ShaderResourceView<T> textureView,
        ID3D11SamplerState samplerState)
    {
        deviceContext.PSSetShaderResource(PsIndex, textureView);
        deviceContext.PSSetSampler(SamplerIndex, samplerState);
    }
}

public class VertexShaderTexture<T> where T : ID3D11Resource
{
    public readonly int VsIndex;

    public VertexShaderTexture(int vsIndex)
    {
        VsIndex = vsIndex;
    }

    public void SetResource(ID3D11DeviceContext deviceContext, ShaderResourceView<T> textureView)
    {
        deviceContext.VSSetShaderResource(VsIndex, textureView);
    }
}
