/*
 * Turns SteamVR render models from CVRRenderModels into Direct3D 11 meshes and textures, caching
 * models by name and textures by id. GetRenderModel first lists a model's components and recurses
 * for each one that has its own render model. The results are wrapped in
 * SteamVRRenderModelComponent entries inside a SteamVRMultiRenderModels. If no component yields a
 * model, it spins until the async load finishes, then copies vertices, indices and the diffuse
 * texture into GPU resources. Each component's transform and visibility come from
 * GetComponentState in UpdateComponentState and are used by Draw. Disposing the loader disposes
 * every cached model and texture.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Valve.VR;
using Vortice.DXGI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Effects = QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibGo.Data.DirectXTex;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;

public sealed class SteamVRRenderModelLoader : IDisposable
{
    private readonly View3DSession session;
    private readonly CVRRenderModels api;
    /// <summary>
    /// Lookups ignore case, so model names differing only in case share one entry, and a null entry
    /// records a failed load.
    /// </summary>
    private readonly Dictionary<string, SteamVRRenderModel> renderModels = new(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Keyed by the runtime's texture id; null marks a texture that failed to load, so it is not
    /// retried.
    /// </summary>
    private readonly Dictionary<int, ShaderResourceView<ID3D11Texture2D>?> renderModelTextures = new();

    public SteamVRRenderModelLoader(View3DSession session, CVRRenderModels api)
    {
        this.session = session;
        this.api = api;
    }
    public IVRControllerModel? GetRenderModel(string parentPath, string renderModelName)
    {
        // A cached null returns at once, so a name that failed once is never loaded again.
        if (renderModels.TryGetValue(renderModelName, out var model))
            return model;

        var count = api.GetComponentCount(renderModelName);
        if (count > 0)
        {
            // One 2048-char buffer is reused for every name query, and its capacity is passed as
            // the size limit.
            var nameBuilder = new System.Text.StringBuilder(2048);
            var components = new List<SteamVRRenderModelComponent>((int)count);
            for (uint i = 0; i < count; ++i)
            {
                nameBuilder.Clear();
                _ = api.GetComponentName(renderModelName, i, nameBuilder, (uint)nameBuilder.Capacity);
                var componentName = nameBuilder.ToString();

                nameBuilder.Clear();
                _ = api.GetComponentRenderModelName(renderModelName, componentName, nameBuilder, (uint)nameBuilder.Capacity);
                var componentModelName = nameBuilder.ToString();

                if (!string.IsNullOrEmpty(componentModelName))
                {
                    // The recursion extends parentPath with this model's name and an underscore;
                    // the child's model lands in the cache through that call.
                    var renderModel = GetRenderModel(parentPath + renderModelName + "_", componentModelName);
                    if (renderModel != null)
                        components.Add(new SteamVRRenderModelComponent(api, renderModelName, componentName, renderModel));
                }
            }

            // Returned before the cache step below, so a later lookup of this name repeats the
            // component queries, while the child models come from the cache.
            if (components.Count > 0)
                return new SteamVRMultiRenderModels(renderModelName, components);
        }

        IntPtr p = IntPtr.Zero;
        EVRRenderModelError error;
        // Blocks the calling thread, polling until the runtime reports anything other than
        // Loading.
        while ((error = api.LoadRenderModel_Async(renderModelName, ref p)) == EVRRenderModelError.Loading)
            Thread.SpinWait(1000000);

        // On any error, model is still the null from the failed TryGetValue, and that null is
        // cached below.
        if (error == EVRRenderModelError.None)
        {
            unsafe
            {
                RenderModel_t* pModel = (RenderModel_t*)p.ToPointer();

                var vertexBuffer = new VertexBuffer<VertexPositionNormalTexture>(session.D3dDevice, pModel->rVertexData, (int)pModel->unVertexCount);
                // Each triangle has three ushort indices, e.g. 120 triangles give 360 indices.
                var indexBuffer = new IndexBuffer<ushort>(session.D3dDevice, pModel->rIndexData, (int)pModel->unTriangleCount * 3);
                var mesh = new StandardEffectIndexedDrawableMesh<VertexPositionNormalTexture, ushort>(session.Content.EffectPositionNormalTexture, PrimitiveTopology.TriangleList, EffectMode.OneSided, vertexBuffer, indexBuffer);

                var material = new Effects.MaterialShaderData(Color3Ex.White3);

                // Every read through pModel, including this texture id, happens before
                // FreeRenderModel releases the runtime's buffer.
                var texture = GetRenderModelTexture(pModel->diffuseTextureId);
                api.FreeRenderModel(p);

                model = new SteamVRRenderModel(renderModelName, mesh, material, texture);
            }
        }

        renderModels.Add(renderModelName, model);
        return model;
    }

    /// <summary>
    /// Loads and caches a diffuse texture with the same blocking poll, returning null when loading
    /// fails.
    /// </summary>
    public ShaderResourceView<ID3D11Texture2D>? GetRenderModelTexture(int textureId)
    {
        if (renderModelTextures.TryGetValue(textureId, out var texture))
            return texture;

        IntPtr p = IntPtr.Zero;
        EVRRenderModelError error;
        while ((error = api.LoadTexture_Async(textureId, ref p)) == EVRRenderModelError.Loading)
            Thread.SpinWait(1000000);

        if (error == EVRRenderModelError.None)
        {
            unsafe
            {
                RenderModel_TextureMap_t* pTexture = (RenderModel_TextureMap_t*)p.ToPointer();
                // The runtime supplies RGBA8 pixel data. When the config setting is enabled, BC
                // compression is requested.
                texture = TextureHelpers.createTexture2D(session.D3dDevice, pTexture->rubTextureMapData, pTexture->unWidth, pTexture->unHeight, Format.R8G8B8A8_UNorm, -1,
                    new TextureOptions(0, TextureFlags.Nothing | (session.Config.CompressModelTextures ? TextureFlags.CompressionAllowed | TextureFlags.Uniform : 0), 0.0f), out var _);
                // Called only after the texture is created from the pixel pointer.
                api.FreeTexture(p);
            }
        }
        else
        {
            texture = null;
        }

        renderModelTextures.Add(textureId, texture);
        return texture;
    }

    /// <summary>
    /// Both caches may hold null entries, hence the null-conditional calls.
    /// </summary>
    public void Dispose()
    {
        foreach (var entry in renderModels.Values)
        {
            entry?.Dispose();
        }
        renderModels.Clear();

        foreach (var entry in renderModelTextures.Values)
        {
            entry?.Dispose();
        }
        renderModelTextures.Clear();
    }
}

/// <summary>
/// Places one child model using the transform and visibility reported by the runtime for a named
/// component of its parent model.
/// </summary>
public class SteamVRRenderModelComponent
{
    private readonly CVRRenderModels api;
    private IVRControllerModel model;
    /// <summary>
    /// Passed by ref to GetComponentState with no further setup here, so it keeps its default
    /// value.
    /// </summary>
    private RenderModel_ControllerMode_State_t controllerMode;
    /// <summary>
    /// Starts zeroed, so until an update succeeds the visibility bit is clear and Draw renders
    /// nothing.
    /// </summary>
    private RenderModel_ComponentState_t componentState;
    private EffectMode matrixIsMirror;
    private Effects.InstanceMatrix matrix = Effects.InstanceMatrix.Identity;

    public SteamVRRenderModelComponent(CVRRenderModels api, string parentName, string componentName, IVRControllerModel model)
    {
        this.api = api;
        this.model = model;

        ParentName = parentName;
        ComponentName = componentName;
    }

    public string Name => model.Name;


    public string ParentName { get; }
    public string ComponentName { get; }

    public void UpdateComponentState(ref VRControllerState_t controllerState)
    {
        // When ParentName is empty or the query fails, the previous matrix and state stay in
        // place.
        if (!string.IsNullOrEmpty(ParentName) && api.GetComponentState(ParentName, ComponentName, ref controllerState, ref controllerMode, ref componentState))
        {
            matrix.Matrix = SteamVRHelper.ConvertSteamVRMatrixToMatrix4(componentState.mTrackingToComponentRenderModel);
            // Transposed after conversion to put the SteamVR matrix into the row layout used with
            // InstanceMatrix.
            matrix.Matrix = System.Numerics.Matrix4x4.Transpose(matrix.Matrix);
            matrix.ComputeInverseTranspose();
            // Recorded so Draw can flip the effect mode when this transform mirrors geometry.
            this.matrixIsMirror = DXHelpers.MatrixIsMirror(this.matrix.Matrix);
        }
    }

    public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix world)
    {
        // Value 2 is OpenVR's IsVisible component property bit; hidden components are skipped.
        if ((componentState.uProperties & 2u) == 2u)
        {
            effectMode = effectMode.Inverse(matrixIsMirror);
            // Combines the component transform with the caller's world matrix, in that order.
            Effects.InstanceMatrix.MultiplyUnsafe(matrix, world, out var wm);
            model.Draw(view, context, effectMode, wm);
        }
    }
}


public sealed class SteamVRMultiRenderModels : IVRControllerModel
{
    /// <summary>
    /// Child models reached through these components are cached by the loader, which disposes them.
    /// </summary>
    private List<SteamVRRenderModelComponent> components;

    public SteamVRMultiRenderModels(string renderModelName, List<SteamVRRenderModelComponent> components)
    {
        Name = renderModelName;
        this.components = components;
    }

    public string Name { get; }
    public bool IsReady => true;

    /// <summary>
    /// Nothing is owned here; the child models are disposed by the loader's cache.
    /// </summary>
    public void Dispose()
    {
    }

    public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix world)
    {
        foreach (var component in components)
        {
            component.Draw(view, context, effectMode, world);
        }
    }

    /// <summary>
    /// Must run before Draw for components to show, since visibility and transforms come only from
    /// this update.
    /// </summary>
    public void UpdateComponentState(ref VRControllerState_t controllerState)
    {
        foreach (var component in components)
        {
            component.UpdateComponentState(ref controllerState);
        }
    }

    void IVRControllerModel.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix world) => Draw(view, context, effectMode, world);
}

/// <summary>
/// One indexed mesh with a white material and an optional diffuse texture; the texture view belongs
/// to the loader's cache.
/// </summary>
public sealed class SteamVRRenderModel : IVRControllerModel
{
    private StandardEffectIndexedDrawableMesh<VertexPositionNormalTexture, ushort>? mesh;
    private Effects.MaterialShaderData materialShaderData;
    private ShaderResourceView<ID3D11Texture2D>? textureView;

    public readonly Effects.PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
    public readonly Effects.PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;

    public string Name { get; }
    public bool IsReady => true;

    public SteamVRRenderModel(string name, StandardEffectIndexedDrawableMesh<VertexPositionNormalTexture, ushort> mesh, Effects.MaterialShaderData materialShaderData, ShaderResourceView<ID3D11Texture2D>? textureView)
    {
        this.Name = name;
        this.mesh = mesh;
        this.materialShaderData = materialShaderData;
        this.textureView = textureView;

        AlbedoTexture = new(0, 5);
        EmissiveTexture = new(1, 6);
    }

    public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix world)
    {
        var sharedResources = view.Content.SharedShaderParameters;
        sharedResources.WorldMatrix.SetValue(context, world);
        var material = sharedResources.Material;
        // Shared shader parameters are overwritten on every draw, so each model sets its own world
        // matrix and material first.
        material.SetValue(context, in this.materialShaderData);

        AlbedoTexture.SetResource(context, this.textureView, sharedResources.SamplerStateAnisotropicWrap);
        // Unbinds the emissive slot so a texture bound by an earlier draw does not carry over to
        // this model.
        EmissiveTexture.SetResource(context, null, null);

        this.mesh!.SetShaders(context, effectMode);
        this.mesh!.Draw(context);
    }

    public void Dispose()
    {
        // Only the mesh is released; the texture view is disposed by the loader.
        MiscHelpers.Dispose(ref this.mesh);
    }

    void IVRControllerModel.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix world) => Draw(view, context, effectMode, world);
}
