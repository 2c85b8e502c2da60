/*
 * Binds the pipeline for borehole top geometry, which uses position-and-normal vertices. It pairs
 * the borehole top vertex shader group with the standard pixel shader group and builds the input
 * layout once in the constructor. SetShaders masks the mode separately for each stage and binds
 * the Data constant buffer to slot 5 of both stages.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class BoreholeTopEffect : EffectBase<VertexPositionNormal>
    {
        public readonly ConstantBuffer<BoreholeTopShaderData> Data;

        private readonly VertexShaderGroup<EffectMode> vsGroup;
        private readonly ID3D11InputLayout inputLayout;
        private readonly PixelShaderGroup<EffectMode> psGroup;
        private readonly EffectMode vsValidMask, psValidMask;

        public BoreholeTopEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
        {
            Data = new ConstantBuffer<BoreholeTopShaderData>(device);

            vsGroup = SharedParameters.ShaderGroups.BoreholeTopVs;
            inputLayout = device.CreateInputLayout(InputElements, vsGroup.FirstShaderBytes);

            // Only the vertex group is specific to borehole tops; the pixel stage uses the
            // standard group.
            psGroup = SharedParameters.ShaderGroups.StandardPs;

            vsValidMask = vsGroup.ValidFlagsMask;
            psValidMask = psGroup.ValidFlagsMask;

        }

        /// <summary>
        /// Sets the shaders with top.
        /// </summary>
        public void SetShaders(ID3D11DeviceContext context, Vortice.Direct3D.PrimitiveTopology primitiveTopology, EffectMode mode)
        {
            SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

            vsGroup.BindShader(context, mode & vsValidMask);
            context.IASetInputLayout(inputLayout);
            psGroup.BindShader(context, mode & psValidMask);

            context.VSSetConstantBuffer(5, Data);
            context.PSSetConstantBuffer(5, Data);
        }

        /// <summary>
        /// Only the buffer and layout made in the constructor are disposed; the shader groups
        /// remain with the shared parameters.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Data.Dispose();
                inputLayout.Dispose();
            }
        }
    }
}
