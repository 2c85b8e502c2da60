/*
 * Base for effects that draw one mesh many times, taking per-instance InstancePositionSizeColor
 * data from a second vertex buffer. The constructor builds a single input layout against the
 * vertex group's first shader bytecode and records each group's valid flag mask.
 * SetShadersInstanced binds rasterizer state, the masked shader variants, that layout and the size
 * constant buffer at slot 5, and it must run before either draw method. The draw methods upload a
 * base width, then for each batch of instance data choose a stride that skips instances by the
 * batch's step and enlarge the width as the step grows.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Vortice.Direct3D;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    [ExcludeFromCodeCoverage]
    public abstract class SimpleInstancedEffect<TV>: InstancedEffectBase<TV, InstancePositionSizeColor> where TV : unmanaged, IVertexPosition
    {
        public readonly SharedShaderParameters SharedParameters;
        /// <summary>
        /// Holds the width that both shader stages read; it is rewritten before and during each
        /// draw call.
        /// </summary>
        public readonly ConstantBuffer<SimpleInstancedSizeData> Data;

        private readonly VertexShaderGroup<EffectMode> vsGroup;
        private readonly ID3D11InputLayout inputLayout;

         private readonly PixelShaderGroup<EffectMode> psGroup;

        /// <summary>
        /// Masks of the mode flags each group can honour. Each mode is ANDed with them so that
        /// unsupported bits never reach the group lookup, and subclasses may narrow them in their
        /// constructors.
        /// </summary>
        protected EffectMode vsValidMask;
        protected EffectMode psValidMask;

        protected SimpleInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters, VertexShaderGroup<EffectMode> vsGroup, PixelShaderGroup<EffectMode> psGroup)
            : base(device)
        {
            SharedParameters = sharedParameters;
            Data = new ConstantBuffer<SimpleInstancedSizeData>(device);

            this.vsGroup = vsGroup;
            // InputElements comes from the base class. One layout serves every variant in vsGroup,
            // but it is created against only the group's first shader bytecode.
            inputLayout = device.CreateInputLayout(InputElements, this.vsGroup.FirstShaderBytes);

            this.psGroup = psGroup;

            vsValidMask = this.vsGroup.ValidFlagsMask;
            psValidMask = this.psGroup.ValidFlagsMask;
        }

        public void SetShadersInstanced(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode)
        {
            SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

            vsGroup.BindShader(context, mode & vsValidMask);
            context.IASetInputLayout(inputLayout);

            psGroup.BindShader(context, mode & psValidMask);

            context.VSSetConstantBuffer(5, Data);
            context.PSSetConstantBuffer(5, Data);
        }

        /// <summary>
        /// Slot 0 holds the mesh and slot 1 holds each batch's instances. stepSize remembers the
        /// step whose width is uploaded; it starts at 1 because the formula with p = 0 gives
        /// exactly baseSize.
        /// </summary>
        public void DrawIndexedInstanced(ID3D11DeviceContext context, IEnumerable<DrawInstancesInfo<InstancePositionSizeColor>> vibs, VertexBuffer<TV> vb, IndexBuffer ib, float baseSize, float instanceStepSizeFactor)
        {
            var data = new SimpleInstancedSizeData() { Width = baseSize };
            Data.SetValue(context, in data);

            int stepSize = 1;
            context.IASetVertexBuffer(0, vb, vb.ElementSize);
            context.IASetIndexBuffer(ib, ib.Format, 0);

            foreach (var c in vibs)
            {
                // The width grows geometrically with p = Log2(step): baseSize 2, factor 0.5 and p
                // = 2 give 2 × 1.5² = 4.5. A factor of 0 or less keeps baseSize for every batch,
                // and a batch whose step is unchanged skips the upload.
                if (c.InstanceStep != stepSize && instanceStepSizeFactor > 0)
                {
                    stepSize = c.InstanceStep;
                    int p = stepSize.Log2();
                    data.Width = baseSize * (float)Math.Pow(1f + instanceStepSizeFactor, p);
                    Data.SetValue(context, in data); //Use "pixel-like" size
                }


                int InstanceCount, InstanceSize;
                // Multiplying the stride by the step makes the GPU read every step-th instance.
                // For example, 10 elements with step 3 give 3 instances that read elements 0, 3
                // and 6, and the remainder is dropped. A step equal to or beyond the element count
                // draws the first element once.
                if (c.InstanceStep < c.Buffer.ElementCount)
                {
                    InstanceCount = c.Buffer.ElementCount / c.InstanceStep;
                    InstanceSize = c.Buffer.ElementSize * c.InstanceStep;
                }
                else
                {
                    InstanceCount = 1;
                    InstanceSize = c.Buffer.ElementSize;
                }

                context.IASetVertexBuffer(1, c.Buffer, InstanceSize);
                // Each instance draws all ib.ElementCount indices from the start of the index
                // buffer.
                context.DrawIndexedInstanced(ib.ElementCount, InstanceCount, 0, 0, 0);
            }
        }

        /// <summary>
        /// Uses the same batching and width steps as DrawIndexedInstanced but without an index
        /// buffer, so each instance draws vb.ElementCount vertices.
        /// </summary>
        public void DrawInstanced(ID3D11DeviceContext context, IEnumerable<DrawInstancesInfo<InstancePositionSizeColor>> vibs, VertexBuffer<TV> vb, float baseSize, float instanceStepSizeFactor)
        {
            var data = new SimpleInstancedSizeData() { Width = baseSize };
            Data.SetValue(context, in data);

            int stepSize = 1;
            context.IASetVertexBuffer(0, vb, vb.ElementSize);

            foreach (var c in vibs)
            {

                if (c.InstanceStep != stepSize && instanceStepSizeFactor > 0)
                {
                    stepSize = c.InstanceStep;
                    int p = stepSize.Log2();
                    data.Width = baseSize * (float)Math.Pow(1f + instanceStepSizeFactor, p);
                    Data.SetValue(context, in data); //Use "pixel-like" size
                }

                int InstanceCount, InstanceSize;
                if (c.InstanceStep < c.Buffer.ElementCount)
                {
                    InstanceCount = c.Buffer.ElementCount / c.InstanceStep;
                    InstanceSize = c.Buffer.ElementSize * c.InstanceStep;
                }
                else
                {
                    InstanceCount = 1;
                    InstanceSize = c.Buffer.ElementSize;
                }

                context.IASetVertexBuffer(1, c.Buffer, InstanceSize);
                context.DrawInstanced(vb.ElementCount, InstanceCount, 0, 0);
            }
        }

        /// <summary>
        /// Releases only what this effect created; the shader groups and shared parameters come
        /// from the caller and are left alone.
        /// </summary>
        protected  override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Data.Dispose();
                inputLayout.Dispose();
            }
        }
    }

    [ExcludeFromCodeCoverage]
    public class SimplePositionInstancedEffect : SimpleInstancedEffect<VertexPosition>
    {
        public SimplePositionInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
            : base(device, sharedParameters, sharedParameters.ShaderGroups.SimpleInstVs, sharedParameters.ShaderGroups.StandardPs)
        {
            // The pixel mask is narrowed with NoLight, so any bits it clears are dropped from
            // every mode before the StandardPs lookup. The vertex mask is untouched.
            psValidMask = psValidMask.NoLight();
        }
    }

    [ExcludeFromCodeCoverage]
    public class SimplePositionNormalInstancedEffect : SimpleInstancedEffect<VertexPositionNormal>
    {
        /// <summary>
        /// Both masks stay as the groups report them.
        /// </summary>
        public SimplePositionNormalInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
            : base(device, sharedParameters, sharedParameters.ShaderGroups.SimpleInstVsNormal, sharedParameters.ShaderGroups.StandardPs)
        {
        }
    }
}
