/*
 * Bundles a colour texture and a depth texture of one size and sample count, with the views
 * Direct3D 11 needs to render into them and to read them back in shaders. Create builds both
 * textures for a session, and CreateDepthStencilTexture picks a depth layout that the shader can
 * read or not, based on a global switch. An instance can also wrap its colour texture as a
 * Direct2D bitmap, so that Start2D and End2D can draw 2D content straight onto the same surface.
 * Start2D and End2D must be called as a pair, because a clip pushed in Start2D is popped only in
 * End2D. Dispose releases every texture, view and bitmap the instance holds.
 */
using System;

using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

using Vortice.Direct2D1;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;
public sealed class CombinedRenderTarget : IDisposable
{
    public readonly int Width;
    public readonly int Height;
    public ID3D11Texture2D RenderTargetTexture;
    public ID3D11RenderTargetView RenderTargetView;
    public ShaderResourceView<ID3D11Texture2D> RenderTargetResourceView;
    public ID3D11Texture2D DepthStencilTexture;
    public ID3D11DepthStencilView DepthStencilView;
    public ShaderResourceView<ID3D11Texture2D> DepthResourceView;
    private readonly ID2D1Bitmap1 bitmapTarget;
    private readonly DXContent content;
    /// <summary>
    /// Records whether Start2D pushed a clip, so End2D pops exactly one clip and only when one was
    /// pushed.
    /// </summary>
    private bool wasClipped;

    public static CombinedRenderTarget Create(View3DSession session, int bufferWidth, int bufferHeight, int sampleCount)
    {
        var device = session.D3dDevice;

        var renderTargetTextureDesc = new Texture2DDescription()
        {
            Width = (uint)bufferWidth,
            Height = (uint)bufferHeight,
            ArraySize = 1,
            MipLevels = 1,
            Format = session.Config.RenderTargetFormat,
            SampleDescription = new SampleDescription((uint)sampleCount, 0),
            Usage = ResourceUsage.Default,
            CPUAccessFlags = CpuAccessFlags.None,
            BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
            MiscFlags = ResourceOptionFlags.None
        };

        var renderTargetTexture = device.CreateTexture2D(ref renderTargetTextureDesc);
        var renderTargetView = device.CreateRenderTargetView(renderTargetTexture);
        var renderTargetResourceView = new ShaderResourceView<ID3D11Texture2D>(device, renderTargetTexture);

        // Depth uses the same width, height and sample count as the colour texture, because
        // Direct3D requires render target and depth views bound together to match in these.
        var (depthStencilTexture, depthStencilView, depthResourceView) = CreateDepthStencilTexture(session, bufferWidth, bufferHeight, sampleCount);

        // The last argument is false, so targets built here have no Direct2D bitmap, SupportsD2D
        // is false and Start2D throws on them.
        return new CombinedRenderTarget(session.Content, bufferWidth, bufferHeight, renderTargetTexture, renderTargetView, renderTargetResourceView, depthStencilTexture, depthStencilView, depthResourceView, false);
    }

    public static (ID3D11Texture2D depthStencilTexture, ID3D11DepthStencilView depthStencilView, ShaderResourceView<ID3D11Texture2D> depthResourceView) CreateDepthStencilTexture(View3DSession session, int bufferWidth, int bufferHeight, int sampleCount)
    {
        var device = session.D3dDevice;
        ID3D11Texture2D depthStencilTexture;
        ID3D11DepthStencilView depthStencilView;
        ShaderResourceView<ID3D11Texture2D> depthResourceView;
        // Without depth reading, the depth texture gets the concrete D32_Float format and only the
        // depth-stencil bind flag, so there is no shader view and the third tuple item is null.
        if (!View3DSessionConfig.UseDepthReading)
        {
            var depthStencilTextureDesc = new Texture2DDescription()
            {
                Format = Format.D32_Float,
                Width = (uint)bufferWidth,
                Height = (uint)bufferHeight,
                ArraySize = 1,
                MipLevels = 1,
                SampleDescription = new SampleDescription((uint)sampleCount, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.DepthStencil,
                CPUAccessFlags = CpuAccessFlags.None,
                MiscFlags = ResourceOptionFlags.None
            };

            depthStencilTexture = device.CreateTexture2D(ref depthStencilTextureDesc);
            depthStencilView = device.CreateDepthStencilView(depthStencilTexture);
            depthResourceView = null;
        }
        else
        {
            // With depth reading, the texture is created typeless (R32_Typeless) so the same
            // memory can be viewed as D32_Float for depth writes and as R32_Float for shader
            // reads; Direct3D 11 needs a typeless resource for two differently typed views.
            var depthStencilTextureDesc = new Texture2DDescription()
            {
                Format = Format.R32_Typeless,
                ArraySize = 1,
                MipLevels = 1,
                Width = (uint)bufferWidth,
                Height = (uint)bufferHeight,
                SampleDescription = new SampleDescription((uint)sampleCount, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.DepthStencil | BindFlags.ShaderResource,
                CPUAccessFlags = CpuAccessFlags.None,
                MiscFlags = ResourceOptionFlags.None
            };

            depthStencilTexture = device.CreateTexture2D(ref depthStencilTextureDesc);
            depthStencilView = device.CreateDepthStencilView(depthStencilTexture,
            new DepthStencilViewDescription
            {
                ViewDimension = sampleCount > 1 ? DepthStencilViewDimension.Texture2DMultisampled : DepthStencilViewDimension.Texture2D,
                Format = Format.D32_Float
            });

            var srvDesc = new ShaderResourceViewDescription
            {
                ViewDimension = sampleCount > 1 ? Vortice.Direct3D.ShaderResourceViewDimension.Texture2DMultisampled : Vortice.Direct3D.ShaderResourceViewDimension.Texture2D,
                Format = Format.R32_Float,
                Texture2D = new Texture2DShaderResourceView
                {
                    MipLevels = 1,
                    MostDetailedMip = 0
                }
            };

            depthResourceView = new ShaderResourceView<ID3D11Texture2D>(device, depthStencilTexture, srvDesc);
        }
        return (depthStencilTexture, depthStencilView, depthResourceView);
    }

    public bool SupportsD2D => bitmapTarget != null;

    // Constructor
    public CombinedRenderTarget(DXContent content, int width, int height, ID3D11Texture2D renderTargetTexture, ID3D11RenderTargetView renderTargetView, ShaderResourceView<ID3D11Texture2D> renderTargetResourceView, ID3D11Texture2D depthStencilTexture, ID3D11DepthStencilView depthStencilView, ShaderResourceView<ID3D11Texture2D> depthResourceView, bool useAsD2DTarget)
    {
        this.content = content;
        Width = width;
        Height = height;
        RenderTargetTexture = renderTargetTexture;
        RenderTargetView = renderTargetView;
        RenderTargetResourceView = renderTargetResourceView;
        DepthStencilTexture = depthStencilTexture;
        DepthStencilView = depthStencilView;
        DepthResourceView = depthResourceView;

        if (useAsD2DTarget)
        {
            // Direct2D can only target the colour texture through its DXGI surface; the surface
            // interface is released right away, while the bitmap made from it keeps its own
            // reference.
            using (var surface = RenderTargetTexture.QueryInterface<IDXGISurface>())
            {
                bitmapTarget = this.content.D2dContext.CreateBitmapFromDxgiSurface(surface);
            }
        }
    }

    //------------------------------------------------------------------
    // Method:   SetActive()
    // Returns:  void
    // Purpose:  Sets the given target as a the active render target.
    //------------------------------------------------------------------
    public void SetActive(ID3D11DeviceContext context)
    {
        context.OMSetRenderTargets(RenderTargetView, DepthStencilView);
        // Binding targets is followed by resetting the shared default render state, so state left
        // by earlier passes does not carry over into this target.
        content.SetDefaultRenderState(context);
    }

    public ID2D1RenderTarget Start2D(ViewSettings view)
    {
        if (bitmapTarget == null)
        {
            throw new NotSupportedException("RenderTarget does not support Direct2D");
        }
        // The Direct2D context is shared through the content object, so only one target can be
        // between Start2D and End2D at a time; End2D clears Target again.
        content.D2dContext.Target = bitmapTarget;
        content.D2dContext.BeginDraw();
        content.D2dContext.AntialiasMode = AntialiasMode.Aliased;
        content.D2dContext.TextAntialiasMode = Vortice.Direct2D1.TextAntialiasMode.Aliased;
        if (view.IsClipped)
        {
            wasClipped = true;
            // The clip covers the view's viewport, with width and height reduced by one; for a
            // viewport of 800 by 600 at (0, 0) the clip is built from (0, 0, 799, 599).
            content.D2dContext.PushAxisAlignedClip(new Rect(view.viewport.X, view.viewport.Y, view.viewport.Width - 1, view.viewport.Height - 1), AntialiasMode.Aliased);
        }
        return content.D2dContext;
    }

    public void End2D()
    {
        if (wasClipped)
        {
            // The clip is popped before EndDraw because Direct2D expects pushed clips to be
            // balanced within one BeginDraw/EndDraw pair.
            content.D2dContext.PopAxisAlignedClip();
            wasClipped = false;
        }

        content.D2dContext.EndDraw();
        content.D2dContext.Target = null;
    }

    //------------------------------------------------------------------
    // Method:   ClearRenderTarget()
    // Returns:  void
    // Purpose:  Clears the full RenderTarget to the given color.
    //------------------------------------------------------------------
    public void ClearRenderTarget(ID3D11DeviceContext context, in Color4 color)
    {
        context.ClearRenderTargetView(RenderTargetView, color);
    }

    public void ClearDepthStencil(ID3D11DeviceContext context, DepthStencilClearFlags clearFlags, float depth, byte stencil)
    {
        context.ClearDepthStencilView(DepthStencilView, clearFlags, depth, stencil);
    }

    //------------------------------------------------------------------
    // Method:   Dispose()
    // Returns:  void
    // Purpose:  Cleans up the RenderTarget by releasing its textures
    //           and views.
    //------------------------------------------------------------------
    public void Dispose()
    {
        // Each member is disposed with a null check because the depth shader view is null when
        // depth reading is off, and the bitmap is null for targets built without Direct2D.
        RenderTargetTexture?.Dispose();
        RenderTargetView?.Dispose();
        RenderTargetResourceView?.Dispose();

        DepthStencilTexture?.Dispose();
        DepthStencilView?.Dispose();
        DepthResourceView?.Dispose();

        bitmapTarget?.Dispose();
    }
}
