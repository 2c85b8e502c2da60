/*
 * Renders a flat plane carrying a 3D material into a render output, either offscreen or tied to a
 * window, for previewing or saving as a bitmap. The constructor builds the same lighting options,
 * 3D view, render output and optional swap chain as the line symbol previewer. CreatePreviewModel
 * turns a material resource into a one-mesh model whose size comes from the texture's aspect ratio
 * and the material's scale units; RenderPreview frames that model's box and draws it. SetMaterial
 * keeps a model and a shared usage of the material resource for Present, which needs a window
 * handle and a prior SetMaterial call. Content taken from a creator is released in Dispose, or
 * when the constructor throws.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.DXGI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols;

public sealed partial class Material3DPreviewer : IMaterial3DPreviewer, IDisposable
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
    private Material3D material;
    /// <summary>
    /// The kept model draws from this shared resource usage, so the usage lives as long as the
    /// model and is disposed when the material is replaced or in Dispose.
    /// </summary>
    private SharedUsage<MaterialResource> materialResourceUsage;
    private Model model;
    private bool showSky;
    public readonly SwapChainWrap SwapChainWrap;
    private int previewSize;
    private readonly int sampleCount;
    public readonly float DpiScaling;

    public Material3DPreviewer(DeviceCreator creator, DXContent content, int width, int height, int sampleCount, float dpiScaling, nint outputHandle)
    {
        // Content taken from the creator is handed back in Dispose; content passed in directly is
        // never released by this class.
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

            // With a window handle the target matches the swap chain; without one, an sRGB BGRA
            // format is used offscreen.
            Format renderTargetFormat = (outputHandle != nint.Zero) ? SwapChainWrap.RenderTargetFormat : Format.B8G8R8A8_UNorm_SRgb;

            renderOutput.SetRenderOutput(width, height, sampleCount, renderTargetFormat, StereoTechnique.Disabled, SwapChainWrap);
            renderOptions.IsVR = false;
        }
        catch
        {
            // Dispose never runs after a failed constructor, so the creator's content is handed
            // back here before rethrowing.
            creator?.ReleaseContent();
            throw;
        }
    }

    public void RenderPreview(ID3D11DeviceContext context, MaterialResource material, bool showSky)
    {
        // The logger collects problems from resource creation; this path reports them as warnings,
        // while SetMaterial uses the error variant.
        var logger = new ImportErrorLogger();

        using Model model = CreatePreviewModel(material);
        
        // GPU resources are created through the normal resource cache before drawing;
        // DisposeResources below frees them, and the using then disposes the model itself.
        model.CreateResources(content.NormalResourceCache, logger);
        
        logger.GlobalLogWarningIfAny();

        // The Material3D stored on the resource supplies the preview angles.
        RenderPreview(context, material.Material3D, model, showSky);

        model.DisposeResources();
    }

    /// <summary>
    /// Draws the preview model of the material into the render output, seen from the material's
    /// preview azimuth and elevation at one diagonal of the model's box from its center.
    /// </summary>
    public void RenderPreview(ID3D11DeviceContext context, Material3D material, Model model, bool showSky)
    {
        // For a plane box from (0,0,0) to (100,50,0), diag is about 111.8, so the eye sits that
        // far from the centre (50,25,0) and the clip planes fall at about 5.6 and 335.4.
        DBoundingBox dBox = model.BBox;
        Vortice.Mathematics.BoundingBox bBox = dBox.ToFloat();
        float diag = (bBox.Max - bBox.Min).Length();

        view.Transform.SetSceneBBox(dBox, dBox, false, 1f);

        // Elevation tilts about X first, then azimuth turns about Z, as in the line previewer.
        Matrix4x4 matrix = Matrix4x4.CreateRotationX(GeometryHelpers.DegreeToRadian(material.PreviewElevation)) * Matrix4x4.CreateRotationZ(GeometryHelpers.DegreeToRadian(-material.PreviewAzimuth));

        view.vLook = Vector3.TransformNormal(new Vector3(0.0f, 1.0f, 0.0f), matrix);
        view.vUp = Vector3.TransformNormal(new Vector3(0.0f, 0.0f, 1.0f), matrix);
        view.vRight = Vector3.TransformNormal(new Vector3(1.0f, 0.0f, 0.0f), matrix);
        // The eye's distance scales with the model's own box, unlike the line previewer's fixed
        // box.
        view.vEye = QUARONEX.LibViewer.View3D.Mathematics.BoundingBoxEx.GetCenter(bBox) + (diag * view.vLook);
        view.vHead = view.vEye;

        CombinedRenderTarget frameRenderTarget = renderOutput.BeginFrameDefault(context);

        view.SetRenderTarget(frameRenderTarget);
        // Clearing to transparent leaves no background wherever neither the sky nor the plane is
        // drawn.
        view.RenderTarget.ClearRenderTarget(context, Color4Ex.Transparent4);
        // Reversed depth: cleared to 0.
        view.RenderTarget.ClearDepthStencil(context, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 0, 0);
        view.RenderOptions.CheckSkySettings();

        try
        {
            // The near and far planes are 0.05 and 3 diagonals, which bracket the eye's distance
            // of one diagonal.
            view.initViewport(ViewportMode.only3D, renderOutput.RenderTargetWidth, renderOutput.RenderTargetHeight, 0, 0, 0.05f * diag, 3 * diag, -1);
            view.setActive(context, null, null);

            content.SharedShaderParameters.PixelShaderSkyBoxTexture.SetResource(context, view.RenderOptions.SkyTextureView);

            if (showSky)
            {
                // The sky is drawn without depth testing; the finally turns depth testing back on
                // even if drawing fails, so later draws on this context still test depth.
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
                // The model is drawn once with the identity instance matrix, so the plane stays
                // where CreatePreviewModel placed it.
                model.Draw(view, context, view.EffectMode, in QUARONEX.LibViewer.View3D.Effects.InstanceMatrix.Identity);
                view.FinishRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, context);
            }
            catch
            {
                // FinishRendering was not reached, so the objects gathered during this frame are
                // cleared before rethrowing.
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
        // The bitmap is reused only when its size matches the render target; otherwise it is
        // disposed and replaced through the ref.
        if (bitmap == null || bitmap.Width != renderOutput.RenderTargetWidth || bitmap.Height != renderOutput.RenderTargetHeight)
        {
            QUARONEX.LibGo.Helpers.MiscHelpers.Dispose(ref bitmap);
            bitmap = renderOutput.CreateBitmap();
        }
        renderOutput.SaveRenderTargetToBitmap(context, bitmap);
    }

    public void SetMaterial(Material3D material, bool showSky)
    {
        var logger = new ImportErrorLogger();

        // The new usage and model are fully built before the old ones are released, so a failed
        // build leaves the previous material in place.
        var materialResourceUsage = content.GetMaterialResource(material);
        Model model = CreatePreviewModel(materialResourceUsage.Resource);
        model.CreateResources(content.NormalResourceCache, logger);

        logger.GlobalLogErrorIfAny(null);

        if (this.model != null)
        {
            // Resources are freed before the model itself, in the same order Dispose uses.
            this.model.DisposeResources();
            this.model.Dispose();
            this.model = null;
        }

        QUARONEX.LibGo.Helpers.MiscHelpers.Dispose(ref this.materialResourceUsage);

        this.materialResourceUsage = materialResourceUsage;
        this.model = model;
        this.material = material;
        this.showSky = showSky;
    }

    public Model CreatePreviewModel(MaterialResource materialResource)
    {
        List<ModelPrimitives> parts = [];

        ModelData modelData = new();

        ModelMaterial modelMaterial = materialResource.ModelMaterial;
        Material3D materialSettings = materialResource.Material3D;

        int imageWidth = materialResource.Width;
        int imageHeight = materialResource.Height;

        // These defaults apply when the resource reports no image size: a 100 by 100 plane with
        // ratio 1, whatever the scale units.
        float planeWidth = 100;
        float planeHeight = 100;
        float imgRatio = 1;

        if (imageWidth > 0 && imageHeight > 0)
        {
            // The ratio is width over height, so a 200 by 100 image gives 2.
            imgRatio = (float)imageWidth / imageHeight;

            // Meter X fixes the width. Y then comes from meters, or from ScaleObjectY times that
            // width divided by the ratio, or from the ratio alone; for example width 5 with ratio
            // 2 and KeepAspectRatio Y gives height 2.5, and any other Y unit leaves the height at
            // 100.
            if (materialSettings.ScaleUnitX == TextureScaleUnit.Meter)
            {
                planeWidth = materialSettings.ScaleMeterX;

                if (materialSettings.ScaleUnitY == TextureScaleUnit.Meter)
                {
                    planeHeight = materialSettings.ScaleMeterY;
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.Object)
                {
                    planeHeight = (materialSettings.ScaleObjectY * planeWidth) / imgRatio;
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.KeepAspectRatio)
                {
                    planeHeight = planeWidth / imgRatio;
                }
            }
            else if (materialSettings.ScaleUnitX == TextureScaleUnit.Object)
            {
                // With Object X, Meter Y fixes the height and the width becomes ScaleObjectX times
                // height times ratio; Object Y scales both from 100, so ScaleObjectX 1,
                // ScaleObjectY 1 and ratio 2 give 100 by 50; KeepAspectRatio Y sets the width to
                // 100.
                if (materialSettings.ScaleUnitY == TextureScaleUnit.Meter)
                {
                    planeHeight = materialSettings.ScaleMeterY;
                    planeWidth = (materialSettings.ScaleObjectX * planeHeight) * (imgRatio);
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.Object)
                {
                    planeWidth = (materialSettings.ScaleObjectX * 100);
                    planeHeight = (materialSettings.ScaleObjectY * 100) / imgRatio;
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.KeepAspectRatio)
                {
                    planeWidth = 100;
                    planeHeight = planeWidth / imgRatio;
                }
            }
            else if (materialSettings.ScaleUnitX == TextureScaleUnit.KeepAspectRatio)
            {
                // With KeepAspectRatio X the width is always the height times the ratio, and only
                // Meter Y sets a height other than 100; for example height 3 with ratio 2 gives
                // width 6. An X unit matching none of the three branches leaves the plane at 100
                // by 100.
                if (materialSettings.ScaleUnitY == TextureScaleUnit.Meter)
                {
                    planeHeight = materialSettings.ScaleMeterY;
                    planeWidth = planeHeight * imgRatio;
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.Object)
                {
                    planeHeight = 100;
                    planeWidth = planeHeight * imgRatio;
                }
                else if (materialSettings.ScaleUnitY == TextureScaleUnit.KeepAspectRatio)
                {
                    planeHeight = 100;
                    planeWidth = planeHeight * imgRatio;
                }
            }
        }

        // The corners lie in the Z=0 plane from the origin, ordered so the triangle strip's two
        // triangles, on vertices 0,1,2 and 1,2,3, cover the rectangle.
        Vector3[] vertices = [
            new Vector3(0, 0, 0),
            new Vector3(planeWidth, 0, 0),
            new Vector3(0, planeHeight, 0),
            new Vector3(planeWidth, planeHeight, 0)
        ];
        
        // Every normal faces +Z, which is the up axis the model is given below.
        Vector3[] normals = [
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1)
        ];

        var upVec = Vector3.UnitY;

        float planeRotationRad = GeometryHelpers.DegreeToRadian(materialSettings.Rotation);

        // The corners are turned about the origin, with the array serving as both source and
        // target; a zero angle skips the transform.
        if (planeRotationRad != 0)
        {
            Matrix4x4 rotMat = Matrix4x4.CreateRotationZ(planeRotationRad);
            Vector3Ex.TransformCoordinates(vertices, ref rotMat, vertices);
        }

        // Tangents are always computed from the normals, Y as the up vector and the rotation, but
        // they are attached only when a normal texture exists.
        var tangents = new Vector4[vertices.Length];

        materialSettings.ComputeTangents(normals, upVec, planeRotationRad, tangents);

        var positionAttr = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(modelData, vertices, Format.R32G32B32_Float), ModelSemantic.Position);

        var normalAttr = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(modelData, normals, Format.R32G32B32_Float), ModelSemantic.Normal);

        ModelPrimitivesAttribute textureCoordinates = null;

        // Texture coordinates are made only when some texture would sample them, from each
        // corner's X and Y, the rotation and the image ratio.
        if (modelMaterial.AlbedoTexture != null || modelMaterial.EmissiveTexture != null || modelMaterial.OcRoMeTexture != null || modelMaterial.NormalTexture != null)
        {
            var texCoords = new Vector2[vertices.Length];

            materialSettings.ComputeTexCoords(vertices, v => v.ToVector2(), planeRotationRad, imgRatio, texCoords);

            textureCoordinates = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(modelData, texCoords, Format.R32G32_Float), ModelSemantic.TexCoord);
        }

        ModelPrimitivesAttribute tangentsAttr = null;

        if (modelMaterial.NormalTexture is not null)
        {
            tangentsAttr = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(modelData, tangents, Format.R32G32B32A32_Float), ModelSemantic.Tangent);
        }

        // One coordinate set feeds every texture slot that has a texture; albedo and emissive
        // share a slot, and slots with no texture get null.
        var meshPart = new ModelPrimitives(PrimitiveType.TriangleStrip,
            null,
            positionAttr,
            (modelMaterial.AlbedoTexture!=null || modelMaterial.EmissiveTexture!=null)  ? textureCoordinates : null,
            modelMaterial.OcRoMeTexture != null ? textureCoordinates : null,
            modelMaterial.NormalTexture != null ? textureCoordinates : null,
            null,
            normalAttr,
            tangentsAttr,
            true,
            modelMaterial);

        parts.Add(meshPart);

        // The model has a single node and mesh with Z as its up axis, matching the +Z normals, at
        // scale 1.
        return new Model(modelData, new ModelNode(new ModelMesh(parts)), ModelUpAxis.Z, 1, "MaterialPreview");
    }

    public void Present(int width, int height)
    {
        // A size change rebuilds the render output with the swap chain's format, so Present needs
        // a previewer built with a window handle.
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
                // SetMaterial must have run before this, because the kept material and model are
                // read here.
                RenderPreview(imm.Context, material, model, showSky);
                renderOutput.CopyToSwapChain(imm.Context);
            }
        }

        SwapChainWrap.Present(PresentInterval.One);
    }

    public void Dispose()
    {
        // The kept model's resources and the shared material usage are released before the
        // creator's content they were built from.
        renderOutput.DisposeResources();
        renderOptions.DisposeResources();
        SwapChainWrap?.Dispose();

        if (model != null)
        {
            model.DisposeResources();
            model.Dispose();
            model = null;
        }

        MiscHelpers.Dispose(ref materialResourceUsage);

        creator?.ReleaseContent();
    }
}
