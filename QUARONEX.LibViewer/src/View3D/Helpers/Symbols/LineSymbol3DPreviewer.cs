/*
 * Renders a one-segment line styled with a 3D line symbol into a render output, either offscreen
 * or tied to a window, so the symbol can be previewed or saved as a bitmap. The constructor sets
 * up lighting options, a 3D view and the render output, and creates a swap chain when it gets a
 * window handle. CreatePreviewModel builds a line buffer from the symbol, and RenderPreview draws
 * either a throwaway buffer made for that call or the one kept by SetLineSymbol. Present redraws
 * the kept buffer and pushes it to the swap chain, so SetLineSymbol must run first and the
 * previewer must have been built with a non-zero handle. Content taken from a DeviceCreator is
 * released in Dispose, or in the constructor if setup throws.
 */
#nullable disable
using System;
using System.Drawing;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols;

public sealed class LineSymbol3DPreviewer : ILineSymbol3DPreviewer, IDisposable
{
    /// <summary>
    /// Set only when content came from a creator; when non-null, this instance must call
    /// ReleaseContent once it is done.
    /// </summary>
    private readonly DeviceCreator creator;
    private readonly DXContent content;
    private readonly GlobalRenderOptions renderOptions;
    private readonly ViewSettings view;
    private readonly RenderOutput renderOutput;
    private LineSymbol3D lineSymbol;
    private bool showSky;
    public readonly SwapChainWrap SwapChainWrap;
    private ILineBuffer lineBuffer;
    private int previewSize;
    private readonly int sampleCount;
    public readonly float DpiScaling;

    public LineSymbol3DPreviewer(DeviceCreator creator, DXContent content, int width, int height, int sampleCount, float dpiScaling, nint outputHandle)
    {
        // Content taken from the creator is handed back through ReleaseContent in Dispose; content
        // passed in directly is never released by this class.
        if (creator is not null)
        {
            this.creator = creator;
            this.content = creator.GetOrCreateContent();
        }
        else
            this.content = content;

        try
        {
            this.sampleCount = sampleCount;

            DpiScaling = dpiScaling;

            renderOptions = new GlobalRenderOptions();
            renderOptions.SetContent(this.content);
            renderOptions.DpiScaling = dpiScaling;
            renderOptions.Azimuth = 75;
            renderOptions.SetLightDir();

            view = new ViewSettings(this.content, new GlobalCoordTransform(), VPType.vp3D, true, renderOptions, null);
            view.vOrigin = DVector3.Zero;
            view.inverted = false;
            view.viewportScale = 1;
            view.SetEffectMode(EffectMode.Light);

            renderOutput = new RenderOutput(this.content);

            previewSize = Math.Min(width, height);

            if (outputHandle != nint.Zero)
            {
                SwapChainWrap = new SwapChainWrap(this.content, outputHandle, false, null, width, height, false, 0);
            }

            // With a window handle the target matches the swap chain's format; without one, an
            // sRGB BGRA format is used for offscreen rendering.
            Format renderTargetFormat = (outputHandle != nint.Zero) ? SwapChainWrap.RenderTargetFormat : Format.B8G8R8A8_UNorm_SRgb;

            renderOutput.SetRenderOutput(width, height, sampleCount, renderTargetFormat, StereoTechnique.Disabled, SwapChainWrap);
            renderOptions.IsVR = false;
        }
        catch
        {
            // Dispose never runs on an object whose constructor threw, so the creator's content
            // has to be handed back here before rethrowing.
            creator?.ReleaseContent();
            throw;
        }
    }

    public void RenderPreview(ID3D11DeviceContext context, LineSymbol3D lineSymbol, bool showSky)
    {
        using ILineBuffer lineBuffer = CreatePreviewModel(lineSymbol);
        RenderPreview(context, lineSymbol, lineBuffer, showSky);
    }

    public void RenderPreview(ID3D11DeviceContext context, LineSymbol3D lineSymbol, ILineBuffer lineBuffer, bool showSky)
    {
        // The box is fixed from -1 to 1 on every axis, which fits the line from
        // CreatePreviewModel; its diagonal is sqrt(12), about 3.46.
        BoundingBox bBox = new BoundingBox(new Vector3(-1f, -1f, -1f), new Vector3(1f, 1f, 1f));

        float diag = (bBox.Max - bBox.Min).Length();

        int previewAzimuth = lineSymbol.PreviewAzimuth;
        int previewElevation = lineSymbol.PreviewElevation;

        view.Transform.SetSceneBBox(new DBoundingBox(bBox.Min.ToDVector(), bBox.Max.ToDVector()), new DBoundingBox(bBox.Min.ToDVector(), bBox.Max.ToDVector()), false, 1f);

        // With elevation 0 and azimuth 90 the Z rotation is -90 degrees, which turns vLook from
        // (0,1,0) to (1,0,0) and leaves vUp at (0,0,1), so the eye sits at about (3.46,0,0).
        Matrix4x4 matrix = Matrix4x4.CreateRotationX(GeometryHelpers.DegreeToRadian(previewElevation)) * Matrix4x4.CreateRotationZ(GeometryHelpers.DegreeToRadian(-previewAzimuth));

        view.vLook = Vector3.TransformNormal(new Vector3(0.0f, 1.0f, 0.0f), matrix);
        view.vUp = Vector3.TransformNormal(new Vector3(0.0f, 0.0f, 1.0f), matrix);
        view.vRight = Vector3.TransformNormal(new Vector3(1.0f, 0.0f, 0.0f), matrix);
        view.vEye = QUARONEX.LibViewer.View3D.Mathematics.BoundingBoxEx.GetCenter(bBox) + (1f * diag * view.vLook);
        view.vHead = view.vEye;

        CombinedRenderTarget frameRenderTarget = renderOutput.BeginFrameDefault(context);

        view.SetRenderTarget(frameRenderTarget);
        // Clearing to transparent leaves no background wherever neither the sky nor the line is
        // drawn.
        view.RenderTarget.ClearRenderTarget(context, Color4Ex.Transparent4);
        view.RenderTarget.ClearDepthStencil(context, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 0, 0);
        view.RenderOptions.CheckSkySettings();

        try
        {
            // The near and far planes scale with the box at 0.05 and 3 diagonals, about 0.17 and
            // 10.4 here, so they bracket the eye's distance of one diagonal.
            view.initViewport(ViewportMode.only3D, renderOutput.RenderTargetWidth, renderOutput.RenderTargetHeight, 0, 0, 0.05f * diag, 3 * diag, -1);
            view.setActive(context, null, null);

            // The sky texture stays bound for the whole frame and is unbound in the inner finally.
            content.SharedShaderParameters.PixelShaderSkyBoxTexture.SetResource(context, view.RenderOptions.SkyTextureView);

            if (showSky)
            {
                // The sky is drawn with depth testing off so it never hides the line; the finally
                // turns depth testing back on even if drawing fails, so later draws on this
                // context still test depth.
                context.OMSetDepthStencilState(content.DisabledDepthState, 0);
                try
                {
                    content.EffectSkyDome.DrawSkyBox(view, context);
                }
                finally
                {
                    context.OMSetDepthStencilState(content.EnabledDepthState, 0);
                }
            }

            content.SharedShaderParameters.PixelShaderBrdfLutTexture.SetResource(context, content.BrdfLutTexture);

            try
            {
                // An empty symbol draws nothing, but FinishRendering still runs so the frame is
                // completed.
                if (!lineSymbol.IsEmpty)
                    lineBuffer.Render(view, context, view.EffectMode, null, DrawSymbolMode.On);

                view.FinishRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, context);
            }
            catch
            {
                // FinishRendering was not reached, so the objects the view gathered during this
                // frame are cleared before the exception is rethrown.
                view.ClearCollectedObjects();
                throw;
            }
            finally
            {
                content.SharedShaderParameters.PixelShaderSkyBoxTexture.SetResource(context, null);
            }
        }
        finally
        {
            // The frame target is detached in every case, so the view holds no target between
            // frames.
            view.SetRenderTarget(null);
        }
    }

    public void SaveToBitmap(ID3D11DeviceContext context, ref Bitmap bitmap)
    {
        // The caller's bitmap is reused only when its size matches the render target; otherwise it
        // is disposed and replaced through the ref.
        if (bitmap == null || bitmap.Width != renderOutput.RenderTargetWidth || bitmap.Height != renderOutput.RenderTargetHeight)
        {
            QUARONEX.LibGo.Helpers.MiscHelpers.Dispose(ref bitmap);
            bitmap = renderOutput.CreateBitmap();
        }
        renderOutput.SaveRenderTargetToBitmap(context, bitmap);
    }

    public void SetLineSymbol(LineSymbol3D lineSymbol, bool showSky)
    {
        // The new buffer is built before the old one is disposed, so a failed build leaves the
        // previous symbol and buffer in place.
        ILineBuffer lineBuffer = CreatePreviewModel(lineSymbol);

        if (this.lineBuffer != null)
        {
            this.lineBuffer.Dispose();
            this.lineBuffer = null;
        }
        this.lineBuffer = lineBuffer;

        // Present reads these on every call.
        this.lineSymbol = lineSymbol;
        this.showSky = showSky;
    }

    public ILineBuffer CreatePreviewModel(LineSymbol3D lineSymbol)
    {
        // The two points run from (1,0,0) to (-1,0,0), so the line spans the preview box along X
        // and is centred on the origin.
        DLine line = new DLine(new DVector3[2] { new DVector3(1d, 0d, 0d), new DVector3(-1d, 0d, 0d) }, null, true);

        return LineBuffer.CreateLineBuffer(content, DVector3.Zero, true, null, new OffsetScaleTransform3D(DVector3.Zero, DVector3.One), DrawSymbolMode.On, 0f, line, lineSymbol, 0.5f);
    }

    public void Present(int width, int height)
    {
        // A size change rebuilds the render output with the swap chain's format; this path
        // dereferences SwapChainWrap, so only previewers built with a handle can call Present.
        if (renderOutput.RenderTargetWidth != width || renderOutput.RenderTargetHeight != height)
        {
            previewSize = Math.Min(width, height);
            renderOutput.SetRenderOutput(width, height, sampleCount, SwapChainWrap.RenderTargetFormat, StereoTechnique.Disabled, SwapChainWrap);
        }

        using (var imm = content.TryGetImmediateContext())
        {
            // When no immediate context is available, nothing is drawn, but the swap chain is
            // still presented.
            if (imm is not null)
            {
                RenderPreview(imm.Context, lineSymbol, lineBuffer, showSky);
                renderOutput.CopyToSwapChain(imm.Context);
            }
        }

        SwapChainWrap.Present(PresentInterval.One);
    }

    public void Dispose()
    {
        // GPU resources and the kept buffer are freed first, and the creator's content is handed
        // back last, after everything that used it is gone.
        renderOutput.DisposeResources();
        renderOptions.DisposeResources();
        SwapChainWrap?.Dispose();

        if (lineBuffer != null)
        {
            lineBuffer.Dispose();
            lineBuffer = null;
        }

        creator?.ReleaseContent();
    }
}
