/*
 * Renders a preview of a multi point symbol, either to a window's swap chain or to an offscreen
 * target for bitmaps. SetSymbol stores the symbol resource, the selected symbol and the display
 * flags in fields. Present later resizes the output when needed, calls RenderPreview with that
 * stored state and presents the swap chain. RenderPreview frames the camera around the bounding
 * sphere of the non-pixel symbols and turns it by the symbol's preview azimuth and elevation. It
 * can draw sky, origin axes and a box around the selected symbol, then renders the point symbols
 * at the origin. SetSymbol must run before Present.
 */
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;
using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    /// <summary>
    /// Keeps one ViewSettings and one RenderOutput for its lifetime; each preview reuses them and
    /// changes only the camera, dpi scaling and render target per frame.
    /// </summary>
    public sealed class MultiPointSymbol3DPreviewer : IMultiPointSymbol3DPreviewer, IDisposable
    {
        /// <summary>
        /// Set only when the constructor receives a creator; Dispose then releases the content that
        /// the creator handed out.
        /// </summary>
        private readonly DeviceCreator creator;
        /// <summary>
        /// Either obtained from the creator or passed in directly; when it is passed in, this class
        /// does not release it.
        /// </summary>
        private readonly DXContent content;
        private readonly GlobalRenderOptions renderOptions;
        private readonly ViewSettings view;
        private readonly RenderOutput renderOutput;
        /// <summary>
        /// When true, RenderPreview lowers the dpi scaling so pixel-sized symbols fit within
        /// previewSize.
        /// </summary>
        private readonly bool scaleLargePixelSymbols;
        /// <summary>
        /// Usage of the symbol currently shown; SetSymbol replaces it and Present reads it.
        /// </summary>
        private SharedUsage<MultiPointSymbol3DResource>? multiPointSymbolResourceUsage;
        private PointSymbol3DResource? selectedSymbolResource;
        private bool showSky;
        /// <summary>
        /// Copied from showOrigin in SetSymbol; Present uses it to decide whether the axes and the
        /// selected-symbol box are drawn.
        /// </summary>
        private bool showHints;

        /// <summary>
        /// Null when no output handle was given; Present and resizing require it.
        /// </summary>
        public readonly SwapChainWrap? SwapChainWrap;
        /// <summary>
        /// Smaller of the output width and height in pixels, for example 300 for 400x300; updated
        /// when Present resizes.
        /// </summary>
        private int previewSize;
        private readonly int sampleCount;
        /// <summary>
        /// The requested dpi scaling, kept so that a reduction for large pixel symbols in one frame
        /// is undone on the next.
        /// </summary>
        public readonly float DpiScaling;

        public MultiPointSymbol3DPreviewer(DeviceCreator? creator, DXContent? content,
            int width, int height, int sampleCount, float dpiScaling, bool scaleLargePixelSymbols, IntPtr outputHandle)
        {
            // With a creator, the content is obtained from it and must be released again; without
            // one, the content argument is used and must not be null.
            if (creator is not null)
            {
                this.creator = creator;
                this.content = creator.GetOrCreateContent();
            }
            else
            {
                this.content = content!;
            }
            // If setup fails after content was obtained from a creator, the catch releases it
            // before rethrowing.
            try
            {
                this.sampleCount = sampleCount;
                DpiScaling = dpiScaling;

                this.renderOptions = new GlobalRenderOptions();
                this.renderOptions.SetContent(this.content);
                renderOptions.DpiScaling = dpiScaling;
                // Fixed light azimuth for previews, set before SetLightDir is called.
                renderOptions.Azimuth = 75;
                renderOptions.SetLightDir();

                view = new ViewSettings(this.content, new GlobalCoordTransform(),
                    VPType.vp3D, true, renderOptions, null);

                view.vOrigin = DVector3.Zero;
                view.inverted = false;
                view.viewportScale = 1f;

                view.SetEffectMode(EffectMode.Light);
                renderOutput = new RenderOutput(this.content);
                previewSize = Math.Min(width, height);

                Vortice.DXGI.Format renderTargetFormat;
                // With a window handle, rendering uses a swap chain and its format; otherwise a
                // fixed sRGB BGRA format is used for offscreen output.
                if (outputHandle != IntPtr.Zero)
                {
                    SwapChainWrap = new SwapChainWrap(this.content, outputHandle, false, null, width, height, false, 0);
                    renderTargetFormat = SwapChainWrap.RenderTargetFormat;
                }
                else
                {
                    renderTargetFormat = Vortice.DXGI.Format.B8G8R8A8_UNorm_SRgb;
                }

                renderOutput.SetRenderOutput(width, height, sampleCount, renderTargetFormat,
                    StereoTechnique.Disabled, SwapChainWrap);

                renderOptions.IsVR = false;
                this.scaleLargePixelSymbols = scaleLargePixelSymbols;
            }
            catch
            {
                creator?.ReleaseContent();
                throw;
            }
        }

        /// <summary>
        /// Merges the bounding spheres of the symbols not sized in pixels. A radius of -1 marks
        /// that none has been found yet, and that radius is returned when the resource is empty or
        /// holds only pixel symbols.
        /// </summary>
        public static BoundingSphere GetPreviewBoundingSphere(MultiPointSymbol3DResource resource)
        {
            BoundingSphere bsphere = new BoundingSphere(Vector3.Zero, -1);
            foreach (var symbolResource in resource.Symbols)
            {
                if (symbolResource.ScaleUnit == SizeUnit.Pixel)
                {
                    continue;
                }

                var tempSphere = symbolResource.BoundingSphere;
                if (bsphere.Radius < 0)
                {
                    bsphere = tempSphere;
                }
                else
                {
                    BoundingSphereEx.Merge(bsphere, tempSphere, out bsphere);
                }
            }
            return bsphere;
        }

        /// <summary>
        /// Counterpart of GetPreviewBoundingSphere that merges only pixel-sized symbols; it also
        /// returns a radius of -1 when there are none.
        /// </summary>
        public static BoundingSphere GetPreviewBoundingSpherePixel(MultiPointSymbol3DResource resource)
        {
            BoundingSphere bsphere = new BoundingSphere(Vector3.Zero, -1);
            foreach (var symbolResource in resource.Symbols)
            {
                if (symbolResource.ScaleUnit != SizeUnit.Pixel)
                {
                    continue;
                }

                var tempSphere = symbolResource.BoundingSphere;
                if (bsphere.Radius < 0)
                {
                    bsphere = tempSphere;
                }
                else
                {
                    BoundingSphereEx.Merge(bsphere, tempSphere, out bsphere);
                }
            }
            return bsphere;
        }

        public void RenderPreview(Vortice.Direct3D11.ID3D11DeviceContext context, MultiPointSymbol3DResource resource, bool showOrigin, bool showSky, PointSymbol3DResource? selectedSymbol)
        {
            // Camera framing uses only non-pixel symbols; when there are none, a unit sphere at
            // the origin is used.
            BoundingSphere sphere = GetPreviewBoundingSphere(resource);
            if (sphere.Radius <= 0)
            {
                sphere = new BoundingSphere(Vector3.Zero, 1);
            }
            if (scaleLargePixelSymbols)
            {
                var bSpherePixel = GetPreviewBoundingSpherePixel(resource);
                // Twice the distance from the origin to the far side of the pixel sphere. Example:
                // a center length of 20 and a radius of 80 give 200; with DpiScaling 1.5 and
                // previewSize 256, 300 exceeds 256, so the scaling becomes 256/200 = 1.28. With no
                // pixel symbols the value is 2*(0-1) = -2, so the original scaling is restored.
                var totalPixelSphereRadius = 2 * (bSpherePixel.Center.Length() + bSpherePixel.Radius);
                if (DpiScaling * totalPixelSphereRadius > previewSize)
                {
                    view.RenderOptions.DpiScaling = previewSize / (float)totalPixelSphereRadius;
                }
                else
                {
                    view.RenderOptions.DpiScaling = DpiScaling;
                }
            }
            // A cube with a half-size of three radii around the sphere; it serves as the scene
            // bounds and as the extent of the origin axes.
            var bb = new BoundingBox(sphere.Center + new Vector3(-3 * sphere.Radius), sphere.Center + new Vector3(3 * sphere.Radius));
            int previewAzimuth = resource.MultiPointSymbol.PreviewAzimuth;
            int previewElevation = resource.MultiPointSymbol.PreviewElevation;

            DBoundingBox dBB = new DBoundingBox(bb.Min.ToDVector(), bb.Max.ToDVector());

            view.Transform.SetSceneBBox(dBB, dBB, false, 1f);

            // Elevation about X is applied first and azimuth about Z second, under the row-vector
            // convention of System.Numerics; the three basis vectors below are turned by this
            // combined matrix.
            var additionalRotation = Matrix4x4.CreateRotationX(GeometryHelpers.DegreeToRadian(previewElevation)) * Matrix4x4.CreateRotationZ(GeometryHelpers.DegreeToRadian(-previewAzimuth));

            view.vLook = Vector3.TransformNormal(new Vector3(0, 1, 0), additionalRotation );
            view.vUp = Vector3.TransformNormal(new Vector3(0, 0, 1), additionalRotation );
            view.vRight = Vector3.TransformNormal(new Vector3(1, 0, 0), additionalRotation);
            // The eye sits 2.6 radii from the center along vLook, so the sphere spans 1.6 to 3.6
            // radii from the eye, inside the near plane at 0.1 and the far plane at 6 radii set
            // below.
            view.vEye = sphere.Center + (2.6f * sphere.Radius) * view.vLook;
            view.vHead = view.vEye;

            var renderTarget = renderOutput.BeginFrameDefault(context);
            view.SetRenderTarget(renderTarget);
            view.RenderTarget!.ClearRenderTarget(context, Color4Ex.Transparent4);
            view.RenderTarget.ClearDepthStencil(context, Vortice.Direct3D11.DepthStencilClearFlags.Depth | Vortice.Direct3D11.DepthStencilClearFlags.Stencil, 0, 0);

            view.RenderOptions.CheckSkySettings();
            // The outer finally unbinds the render target even when rendering throws.
            try
            {
                view.initViewport(ViewportMode.only3D, renderOutput.RenderTargetWidth, renderOutput.RenderTargetHeight,
                    0f, 0f, .1f * sphere.Radius, 6 * sphere.Radius, -1);

                view.setActive(context, null, null);

                content.SharedShaderParameters.PixelShaderSkyBoxTexture.SetResource(context, view.RenderOptions.SkyTextureView);

                // The sky dome is drawn with depth testing disabled, and the enabled depth state
                // is restored even if drawing fails.
                if (showSky)
                {
                    context.OMSetDepthStencilState(content.DisabledDepthState);
                    try
                    {
                        content.EffectSkyDome.DrawSkyBox(view, context);
                    }
                    finally
                    {
                        context.OMSetDepthStencilState(content.EnabledDepthState);
                    }
                }

                content.SharedShaderParameters.PixelShaderBrdfLutTexture.SetResource(context, content.BrdfLutTexture);

                // If drawing throws, the objects collected so far are cleared before rethrowing,
                // and the sky texture is unbound in every case.
                try
                {
                    if (showOrigin)
                    {
                        // Each axis line runs from min(0, box minimum) to max(0, box maximum) on
                        // its axis, so it passes through the origin and spans the framed box; blue
                        // is Z, lime is Y and red is X.
                        var vertexData = new VertexPositionColor[6];

                        vertexData[0].Position = new Vector3(0, 0, Math.Min(0, bb.Min.Z));
                        vertexData[1].Position = new Vector3(0, 0, Math.Max(0, bb.Max.Z));
                        vertexData[0].Color = vertexData[1].Color = Color4Ex.Blue4;

                        vertexData[2].Position = new Vector3(0, Math.Min(0, bb.Min.Y), 0);
                        vertexData[3].Position = new Vector3(0, Math.Max(0, bb.Max.Y), 0);
                        vertexData[2].Color = vertexData[3].Color = Color4Ex.Lime4;

                        vertexData[4].Position = new Vector3(Math.Min(0, bb.Min.X), 0, 0);
                        vertexData[5].Position = new Vector3(Math.Max(0, bb.Max.X), 0, 0);
                        vertexData[4].Color = vertexData[5].Color = Color4Ex.Red4;
                        var effect = content.EffectPositionColor;
                        var globalParams = content.SharedShaderParameters;
                        globalParams.SetWorldMatrixToIdentity(context);
                        globalParams.SetMaterialParametersToWhite(context);
                        effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList, view.EffectMode);

                        effect.DrawUserPrimitives(context, vertexData);
                    }

                    // Symbols are drawn once at the origin, unscaled and unrotated, with distance
                    // checks and bounding box collection switched off.
                    SymbolRenderOptions rOptions = new SymbolRenderOptions();
                    rOptions.DistanceCheck = false;
                    rOptions.LoadedLocalExtentMaxLenThousands = 1f;
                    rOptions.DetermineBBox = false;

                    rOptions.SetScale(Vector3.One);
                    rOptions.SetPosition(Vector3.Zero);
                    rOptions.SetRotation();

                    SymbolRenderData symbolRenderData = default;

                    resource.Render(view, context, view.EffectMode, rOptions,ref symbolRenderData,
                        out _);

                    // The box around the selected symbol is drawn only when hints are shown.
                    if (showOrigin)
                    {
                        if (selectedSymbol != null)
                        {
                            var additionalMatrix = selectedSymbol.GetRotationMatrix();
                            var bbOrig = selectedSymbol.BBoxBeforeRotation;
                            var globalParams = content.SharedShaderParameters;
                            globalParams.SetMaterialParametersToWhite(context);
                            // Scaling by the box extent and then translating to its minimum maps
                            // geometry spanning 0 to 1 onto the pre-rotation box; the symbol's
                            // rotation is applied last.
                            Matrix4x4 worldMatrix = Matrix4x4.CreateScale(bbOrig.Max - bbOrig.Min) *
                                Matrix4x4.CreateTranslation(bbOrig.Min) * additionalMatrix;

                            // Pixel-sized symbols also get the view's pixel factor at the origin,
                            // so the box matches their drawn size.
                            if (selectedSymbol.ScaleUnit == SizeUnit.Pixel)
                            {
                                worldMatrix *= Matrix4x4.CreateScale(view.GetToPixelFactor(Vector3.Zero));
                            }

                            InstanceMatrix.Create(in worldMatrix, out var instanceMatrix);
                            globalParams.WorldMatrix.SetValue(context, in instanceMatrix);

                            var effect = content.EffectPositionColor;
                            effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList,
                                view.EffectMode.NoShadowOrViewshed());
                            effect.Draw(context, content.VbBoxLines01Colored);
                        }
                    }

                    view.FinishRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, context);
                }
                catch
                {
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
                view.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// Reuses the passed bitmap when its size matches the render target; otherwise it disposes
        /// the bitmap and creates a new one, so the caller's reference ends up at the current size.
        /// </summary>
        public void SaveToBitmap(Vortice.Direct3D11.ID3D11DeviceContext context, ref Bitmap? bitmap)
        {
            if (bitmap == null ||
                bitmap.Width != renderOutput.RenderTargetWidth ||
                bitmap.Height != renderOutput.RenderTargetHeight)
            {
                bitmap = MiscHelpers.Dispose(ref bitmap);
                bitmap = renderOutput.CreateBitmap();
            }
            renderOutput.SaveRenderTargetToBitmap(context, bitmap);
        }

        /// <summary>
        /// Stores what Present will draw. Only when setSymbolSize is set and the selected symbol is
        /// found does it report offset and sizes; otherwise the outputs stay 0 and null.
        /// </summary>
        public void SetSymbol(MultiPointSymbol3D multiPointSymbol, PointSymbol3D? selectedSymbol,
            bool showOrigin, bool showSky, bool setSymbolSize, out float maxOffset,
            out string? sizeX, out string? sizeY, out string? sizeZ)
        {
            // The new usage is obtained before the old one is disposed.
            var symbolResourceUsage = content.GetSymbolResource(multiPointSymbol);

            multiPointSymbolResourceUsage = MiscHelpers.Dispose(ref multiPointSymbolResourceUsage);
            multiPointSymbolResourceUsage = symbolResourceUsage;
            var multiPointSymbolResource = symbolResourceUsage.Resource;

            selectedSymbolResource = null;
            if (selectedSymbol != null)
            {
                // The selected symbol is matched by reference, so an equal but distinct instance
                // yields no selection.
                selectedSymbolResource = multiPointSymbolResource.Symbols
                    .FirstOrDefault(s => ReferenceEquals(s.PointSymbol, selectedSymbol));
            }

            showHints = showOrigin;
            this.showSky = showSky;

            maxOffset = 0f;
            sizeX = null;
            sizeY = null;
            sizeZ = null;

            if (setSymbolSize && selectedSymbolResource != null)
            {
                // Unit suffix for the size strings, chosen from the symbol's scale unit.
                string helperShader = selectedSymbolResource.ScaleUnit switch
                {
                    SizeUnit.Scene => "‰",
                    SizeUnit.Pixel => "px",
                    _ => "m"
                };
                // maxOffset is the largest absolute coordinate of the original box corners; for
                // example, min (-2, 0, -1) and max (1, 3, 0.5) give 3.
                Vector3 helperVector = Vector3.Abs(selectedSymbolResource.BBoxOrig.Min);
                float largestDistance = helperVector.GetMaxComponent();
                helperVector = Vector3.Abs(selectedSymbolResource.BBoxOrig.Max);
                maxOffset = Math.Max(largestDistance, helperVector.GetMaxComponent());

                // Sizes come from the box before rotation, formatted with GetNiceNumber(…, 3)
                // followed by the unit suffix.
                var bb = selectedSymbolResource.BBoxBeforeRotation;
                var size = bb.Max - bb.Min;
                sizeX = MiscHelpers.GetNiceNumber(size.X, 3) + " " + helperShader;
                sizeY = MiscHelpers.GetNiceNumber(size.Y, 3) + " " + helperShader;
                sizeZ = MiscHelpers.GetNiceNumber(size.Z, 3) + " " + helperShader;
            }
        }

        /// <summary>
        /// Resizes the output when the size changed, renders the stored symbol state and presents
        /// with an interval of one; needs a swap chain and a prior SetSymbol.
        /// </summary>
        public void Present(int width, int height)
        {
            if (renderOutput.RenderTargetWidth != width || renderOutput.RenderTargetHeight != height)
            {
                previewSize = Math.Min(width, height);
                renderOutput.SetRenderOutput(width, height, sampleCount, SwapChainWrap!.RenderTargetFormat, StereoTechnique.Disabled, SwapChainWrap);
            }
            // When the immediate context is unavailable, the frame is not rendered but the swap
            // chain is still presented; the lock is disposed when the method ends.
            using var lck = content.TryGetImmediateContext();
            if (lck != null)
            {
                RenderPreview(lck.Context, multiPointSymbolResourceUsage!.Resource,
                    showHints, showSky, selectedSymbolResource);
                renderOutput.CopyToSwapChain(lck.Context);
            }
            SwapChainWrap!.Present(PresentInterval.One);
        }

        /// <summary>
        /// Content is released only when it came from a creator.
        /// </summary>
        public void Dispose()
        {
            renderOutput.DisposeResources();
            renderOptions.DisposeResources();
            SwapChainWrap?.Dispose();
            multiPointSymbolResourceUsage = MiscHelpers.Dispose(ref multiPointSymbolResourceUsage);

            creator?.ReleaseContent();
        }
    }
}
