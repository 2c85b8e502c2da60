/*
 * Binds shaders, material, textures and vertex buffers to a Direct3D 11 context and issues the
 * draw call for one model primitive resource, either as a single draw or instanced. The
 * constructor builds one input layout cache from the plain vertex shader group and one from the
 * instanced group, and records which effect mode flags the vertex and pixel groups accept. Draw
 * and DrawInstanced mask the requested mode with those flags to choose shaders, then share
 * initShaders for rasterizer state, material, textures and per-attribute vertex buffers. Disposal
 * releases both layout caches and the pixel shader group.
 */
using System;
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public abstract class ModelEffect : IDisposable
    {
        private readonly SharedShaderParameters sharedParameters;
        private readonly VertexShaderGroup<EffectMode> vsGroup;
        private readonly InputLayoutCache vsInputLayoutCache;
        private readonly VertexShaderGroup<EffectMode> vsInstGroup;
        private readonly InputLayoutCache vsInstInputLayoutCache;
        private readonly PixelShaderGroup<EffectMode> psGroup;

        public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
        public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;
        public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> OcRoMeTexture;
        public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> NormalTexture;
        /// <summary>
        /// Flag masks taken from the vertex and pixel shader groups; the draw methods AND the
        /// requested mode with them before BindShader, so bits outside a mask never reach that
        /// group.
        /// </summary>
        protected EffectMode vsValidMask;
        protected EffectMode psValidMask;

        protected ModelEffect(ID3D11Device device, SharedShaderParameters sharedParameters,
            VertexShaderGroup<EffectMode> vsGroup, VertexShaderGroup<EffectMode> vsInstGroup,
            PixelShaderGroup<EffectMode> psGroup)
        {
            this.sharedParameters = sharedParameters;
            this.vsGroup = vsGroup;
            this.vsInstGroup = vsInstGroup;
            this.psGroup = psGroup;

            // Both caches are built from the first shader's bytes of their group, the instanced
            // one with the flag set to true; GetInputLayout asks both caches for the same
            // primitives and returns the pair.
            vsInputLayoutCache = new InputLayoutCache(this.vsGroup.FirstShaderBytes, false);
            vsInstInputLayoutCache = new InputLayoutCache(this.vsInstGroup.FirstShaderBytes, true);

            vsValidMask = this.vsGroup.ValidFlagsMask;
            psValidMask = this.psGroup.ValidFlagsMask;

            AlbedoTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(0, 5);
            EmissiveTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(1, 6);
            OcRoMeTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(2, 7);
            NormalTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(3, 8);
        }

        public void GetInputLayout(ID3D11Device device, DrawableModel.ModelPrimitives primitives, out ID3D11InputLayout inputLayout, out ID3D11InputLayout inputLayoutInstanced)
        {
            inputLayout = vsInputLayoutCache.GetInputLayout(device, primitives);
            inputLayoutInstanced = vsInstInputLayoutCache.GetInputLayout(device, primitives);
        }

        /// <summary>
        /// Sets rasterizer state using the resource's topology and sidedness, then the material and
        /// the four textures, then packs the seven attribute bindings into consecutive vertex
        /// buffer slots. numVbSlots returns how many slots were filled, which DrawInstanced uses as
        /// the next free slot.
        /// </summary>
        private void initShaders(ID3D11DeviceContext context, DrawableModel.ModelPrimitivesResource resource, EffectMode effectMode, out int numVbSlots)
        {
            sharedParameters.SetRasterizerState(context, resource.PrimitiveTopology, effectMode.SetSidedness(resource.DoubleSided));

            sharedParameters.Material.SetValue(context, resource.Material);
            AlbedoTexture.SetResource(context, resource.AlbedoTextureView, resource.AlbedoSamplerState);
            EmissiveTexture.SetResource(context, resource.EmissiveTextureView, resource.EmissiveSamplerState);
            OcRoMeTexture.SetResource(context, resource.OcRoMeTextureView, resource.OcRoMeSamplerState);
            NormalTexture.SetResource(context, resource.NormalTextureView, resource.NormalSamplerState);

            // Seven entries, one per SetBinding call below; each call receives the running slot
            // count by reference and writes into these arrays at that position.
            ID3D11Buffer[] vertexBufs = new ID3D11Buffer[7];
            Span<int> strides = stackalloc int[7];
            Span<int> offsets = stackalloc int[7];
            numVbSlots = 0;

            resource.PositionsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.ColorsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.NormalsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.TangentsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.ColorTexCoordsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.OcRoMeTexCoordsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            resource.NormalTexCoordsBinding.SetBinding(ref numVbSlots, vertexBufs, strides, offsets);
            // Only the first numVbSlots entries are bound, starting at slot 0; MemoryMarshal.Cast
            // reinterprets the int spans as uint without copying.
            context.IASetVertexBuffers(0, (uint)numVbSlots, vertexBufs, System.Runtime.InteropServices.MemoryMarshal.Cast<int, uint>(strides), System.Runtime.InteropServices.MemoryMarshal.Cast<int, uint>(offsets));
        }

        /// <summary>
        /// Uses indexed drawing when the resource has indices and otherwise draws VertexCount
        /// vertices; the slot count from initShaders is not needed here and is discarded.
        /// </summary>
        public void Draw(ViewSettings view, ID3D11DeviceContext context, DrawableModel.ModelPrimitivesResource resource, EffectMode effectMode)
        {
            // Set shaders
            vsGroup.BindShader(context, effectMode & vsValidMask);
            psGroup.BindShader(context, effectMode & psValidMask);

            // Set buffers
            context.IASetInputLayout(resource.InputLayout);

            // Set textures
            initShaders(context, resource, effectMode, out int _);

            // Draw
            if (resource.IndexCount > 0)
            {
                // The index buffer's byte offset is applied here, so DrawIndexed can start at
                // index 0 with base vertex 0.
                context.IASetIndexBuffer(resource.IndexBinding.Buffer, resource.IndexBinding.Format, (uint)resource.IndexBinding.ByteOffset);
                context.DrawIndexed(resource.IndexCount, 0, 0);
            }
            else
            {
                context.Draw(resource.VertexCount, 0);
            }
        }

        /// <summary>
        /// Same path as Draw, except the instanced vertex shader and input layout are used and the
        /// instance matrix buffer is bound in the slot just after the attribute buffers. For
        /// example, if initShaders fills slots 0 to 2, instMatrixSlot is 3 and the matrices go
        /// there. The instance count is vib.ElementCount.
        /// </summary>
        public void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, DrawableModel.ModelPrimitivesResource resource, EffectMode effectMode,
            VertexBuffer<InstanceMatrix> vib)
        {
            vsInstGroup.BindShader(context, effectMode & vsValidMask);
            psGroup.BindShader(context, effectMode & psValidMask);

            context.IASetInputLayout(resource.InputLayoutInstanced);
            initShaders(context, resource, effectMode, out int instMatrixSlot);
            context.IASetVertexBuffer(instMatrixSlot, vib, vib.ElementSize, 0);

            // Draw
            if (resource.IndexCount > 0)
            {
                context.IASetIndexBuffer(resource.IndexBinding.Buffer, resource.IndexBinding.Format, (uint)resource.IndexBinding.ByteOffset);
                context.DrawIndexedInstanced(resource.IndexCount, vib.ElementCount, 0, 0, 0);
            }
            else
            {
                context.DrawInstanced(resource.VertexCount, vib.ElementCount, 0, 0);
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases owned resources, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed resources are released only when disposing is true; with false nothing is done
        /// here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                vsInputLayoutCache.Dispose();
                vsInstInputLayoutCache.Dispose();
                psGroup.Dispose();
            }
        }
    }
}
