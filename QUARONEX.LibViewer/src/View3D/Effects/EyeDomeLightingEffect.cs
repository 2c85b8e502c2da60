/*
 * Renders eye-dome lighting as a two-pass post effect. StartEyeDomeLighting redirects drawing into
 * an offscreen color texture and a depth texture. FinishEyeDomeLighting switches back to the
 * view's render target and draws a screen-filling quad whose pixel shader samples both textures.
 * The offscreen textures are created lazily and kept across frames until the target size leaves
 * the accepted range. Start must come before the scene's draws and Finish after them, because
 * Finish reads whatever was rendered in between.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// Eye-dome lighting effect for shading of 3D data
/// </summary>
public class EyeDomeLightingEffect : EffectBase<VertexPositionTexture>
{
    public readonly ConstantBuffer<EyeDomeLightingData> Data;

    private readonly ID3D11VertexShader vs;
    private readonly ID3D11InputLayout inputLayout;

    private readonly PixelShaderGroup<EffectMode> psGroup;
    private readonly EffectMode psValidMask;

    public readonly PixelShaderTexture<ID3D11Texture2D> Texture;
    public readonly PixelShaderTexture<ID3D11Texture2D> TextureDepth;


    /// <summary>
    /// Four-vertex quad spanning clip space from -1 to 1, drawn as a triangle strip.
    /// </summary>
    private readonly VertexBuffer<VertexPositionTexture> vbQuad;

    /// <summary>
    /// Allocated size of the offscreen textures, which can be larger than the view's target. The
    /// shader receives the covered fraction through texFactorX and texFactorY.
    /// </summary>
    private int edlTexWidth;
    private int edlTexHeight;
    private ID3D11Texture2D? edlColTexture;
    private ID3D11RenderTargetView? edlColTargetView;
    private ShaderResourceView<ID3D11Texture2D>? edlColResourceView;
    private ID3D11Texture2D? edlTexture;
    private ID3D11DepthStencilView? edlTargetView;
    private ShaderResourceView<ID3D11Texture2D>? edlResourceView;


    public EyeDomeLightingEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
    {
        Data = new ConstantBuffer<EyeDomeLightingData>(device);

        // Only one vertex shader is used, while the pixel stage still chooses its variant by mode.
        vs = SharedParameters.ShaderGroups.EyeDomeLightingVs.Single();
        inputLayout = device.CreateInputLayout(
            InputElements, SharedParameters.ShaderGroups.EyeDomeLightingVs.FirstShaderBytes);

        psGroup = sharedParameters.ShaderGroups.EyeDomeLightingPs;
        psValidMask = psGroup.ValidFlagsMask;

        Texture = new PixelShaderTexture<ID3D11Texture2D>(0);
        TextureDepth = new PixelShaderTexture<ID3D11Texture2D>(1);

        // Texture v runs opposite to clip-space y: y = 1 maps to v = 0, so the top of the screen
        // samples the first row of the offscreen textures.
        Span<VertexPositionTexture> vertices = [
            new (new (-1, -1, 0), new (0, 1)),
            new (new (1, -1, 0), new (1, 1)),
            new (new (-1, 1, 0), new (0, 0)),
            new (new (1, 1, 0), new (1, 0)),
        ];
        vbQuad = VertexBuffer.New(device, vertices);
    }


    public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode)
    {
        SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

        context.VSSetShader(vs);
        context.IASetInputLayout(inputLayout);
        psGroup.BindShader(context, mode & psValidMask);

        context.VSSetConstantBuffer(5, Data);
        context.PSSetConstantBuffer(5, Data);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            Data.Dispose();
            inputLayout.Dispose();
            vbQuad.Dispose();

            DisposeEdlTexture();
        }
    }



    /// <summary>
    /// Releases the depth texture and the color texture together with their views. The next
    /// StartEyeDomeLighting rebuilds them only if edlTexture has become null.
    /// </summary>
    public void DisposeEdlTexture()
    {
        MiscHelpers.Dispose(ref edlTexture);
        MiscHelpers.Dispose(ref edlTargetView);
        MiscHelpers.Dispose(ref edlResourceView);

        MiscHelpers.Dispose(ref edlColTexture);
        MiscHelpers.Dispose(ref edlColTargetView);
        MiscHelpers.Dispose(ref edlColResourceView);
    }



    public void StartEyeDomeLighting(ViewSettings view, ID3D11DeviceContext context)
    {
        createEdlTextureIfNeeded(view, view.TargetWidth, view.TargetHeight);

        context.OMSetRenderTargets(edlColTargetView!, edlTargetView!);
        // Depth is cleared to 0, which is the far value under the reversed 1..0 depth range. The
        // color target is not cleared here.
        context.ClearDepthStencilView(edlTargetView!, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 0, 0);
    }

    public void FinishEyeDomeLighting(ViewSettings view, ID3D11DeviceContext context,
        EffectMode effectMode, float darkenFactor, float darkenMin)
    {
        // Output goes back to the view's own target before the offscreen textures are bound as
        // pixel shader inputs.
        view.RenderTarget.SetActive(context);

        Texture.SetResource(context, edlColResourceView);
        TextureDepth.SetResource(context, edlResourceView);

        var value = new EyeDomeLightingData {
            invWidth = 1f / edlTexWidth,
            invHeight = 1f / edlTexHeight,
            zNear = view.zFar,                  // reversed depth buffer values (1..0)
            zFar = view.zNear,
            darkenFactor = darkenFactor,
            darkenMin = darkenMin,
            texFactorX = (float)view.TargetWidth / edlTexWidth,
            texFactorY = (float)view.TargetHeight / edlTexHeight,
        };
        Data.SetValue(context, in value);

        SetShaders(context, PrimitiveTopology.TriangleStrip,
            effectMode.AsDoubleSided());
        Draw(context, vbQuad);

        // Clearing the inputs keeps the textures from staying bound as shader resources when the
        // next StartEyeDomeLighting binds them as render and depth targets.
        Texture.SetResource(context, null);
        TextureDepth.SetResource(context, null);
    }

    /// <summary>
    /// The textures are kept while the target fits inside them and is at least a quarter of their
    /// size in each dimension, so small resizes reuse them. For example, with a 1024-wide texture,
    /// a 300-wide target (4 × 300 = 1200 ≥ 1024) reuses it. A 200-wide target (800 &lt; 1024) or an
    /// 1100-wide target forces a rebuild, with sizes rounded by GetNextBiggerOrEqualPowerOfTwo.
    /// </summary>
    private void createEdlTextureIfNeeded(ViewSettings view, int width, int height)
    {
        if (width > edlTexWidth || height > edlTexHeight ||
            4 * width < edlTexWidth || 4 * height < edlTexHeight) {
            width = width.GetNextBiggerOrEqualPowerOfTwo();
            height = height.GetNextBiggerOrEqualPowerOfTwo();
            DisposeEdlTexture();
        }

        // This branch is also reached on the first call. At that point edlTexWidth and
        // edlTexHeight are still 0, so the check above has already rounded the size and cleared
        // the fields.
        if (edlTexture is null) {
            edlTexWidth = width;
            edlTexHeight = height;

            // Typeless 32-bit storage lets the same texture be viewed as D32_Float for depth
            // writes and as R32_Float for sampling in the pixel shader.
            edlTexture = Device.CreateTexture2D(new Texture2DDescription {
                Format = Format.R32_Typeless,
                ArraySize = 1,
                MipLevels = 1,
                Width = (uint)width,
                Height = (uint)height,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.DepthStencil | BindFlags.ShaderResource,
                CPUAccessFlags = 0,
                MiscFlags = ResourceOptionFlags.None,

            });
            edlTargetView = Device.CreateDepthStencilView(edlTexture,
                new DepthStencilViewDescription {
                    ViewDimension = DepthStencilViewDimension.Texture2D,
                    Format = Format.D32_Float
                });
            edlResourceView = new ShaderResourceView<ID3D11Texture2D>(this.Device, edlTexture,
                new ShaderResourceViewDescription {
                    ViewDimension = ShaderResourceViewDimension.Texture2D,
                    Format = Format.R32_Float,
                    Texture2D = new Texture2DShaderResourceView() { MipLevels = 1, MostDetailedMip = 0 },
                });

            // The color texture takes its format from the content configuration, and its shader
            // resource view below uses that same format.
            var config = view.Content.Config;
            Texture2DDescription desc;
            desc.Width = (uint)width;
            desc.Height = (uint)height;
            desc.ArraySize = 1;
            desc.MipLevels = 1;
            desc.Format = config.RenderTargetFormat;
            desc.SampleDescription = new SampleDescription(1, 0);
            desc.Usage = ResourceUsage.Default;
            desc.CPUAccessFlags = CpuAccessFlags.None;
            desc.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
            desc.MiscFlags = ResourceOptionFlags.None;

            edlColTexture = Device.CreateTexture2D(desc);
            edlColTargetView = Device.CreateRenderTargetView(edlColTexture);

            edlColResourceView = new ShaderResourceView<ID3D11Texture2D>(this.Device, edlColTexture,
                new ShaderResourceViewDescription {
                    ViewDimension = ShaderResourceViewDimension.Texture2D,
                    Format = config.RenderTargetFormat,
                    Texture2D = new Texture2DShaderResourceView() { MipLevels = 1, MostDetailedMip = 0 }
                });


        }
    }
}
