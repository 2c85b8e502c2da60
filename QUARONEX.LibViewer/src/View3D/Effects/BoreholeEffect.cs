/*
 * Binds the borehole rendering pipeline on a Direct3D 11 context. The constructor takes the
 * borehole vertex and pixel shader groups from the shared parameters and builds a matching input
 * layout once. SetShaders then picks shader variants from the requested mode on every call. The
 * constant buffer Data goes to slot 5 of both stages, and two 1D pixel shader textures are
 * declared at slots 0 and 1.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class BoreholeEffect : EffectBase<VertexBorehole>
    {
        public readonly ConstantBuffer<BoreholeShaderData> Data;
        public readonly PixelShaderTexture<ID3D11Texture1D> texColTrans;
        public readonly PixelShaderTexture<ID3D11Texture1D> texData;

        private readonly VertexShaderGroup<EffectMode> vsGroup;
        private readonly ID3D11InputLayout inputLayout;
        private readonly PixelShaderGroup<EffectMode> psGroup;
        private readonly EffectMode vsValidMask, psValidMask;
        public BoreholeEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
        {
            Data = new ConstantBuffer<BoreholeShaderData>(device);

            vsGroup = SharedParameters.ShaderGroups.BoreholeMainVs;
            // The input layout is validated against the group's first shader bytecode, then built
            // once and reused for every variant bound from the group.
            inputLayout = device.CreateInputLayout(InputElements, vsGroup.FirstShaderBytes);

            psGroup = SharedParameters.ShaderGroups.BoreholeMainPs;

            vsValidMask = vsGroup.ValidFlagsMask;
            psValidMask = psGroup.ValidFlagsMask;

            // Texture
            texColTrans = new PixelShaderTexture<ID3D11Texture1D>(0);
            texData = new PixelShaderTexture<ID3D11Texture1D>(1);
        }

        /// <summary>
        /// Sets the shaders with bridge.
        /// </summary>
        public void SetShaders(ID3D11DeviceContext context, Vortice.Direct3D.PrimitiveTopology primitiveTopology, EffectMode mode)
        {
            SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

            // Masking keeps only the flags in each group's valid mask, while the rasterizer state
            // above is chosen from the full, unmasked mode.
            vsGroup.BindShader(context, mode & vsValidMask);
            context.IASetInputLayout(inputLayout);
            psGroup.BindShader(context, mode & psValidMask);

            context.VSSetConstantBuffer(5, Data);
            context.PSSetConstantBuffer(5, Data);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the buffer and layout created here are released; the shader groups are taken
            // from the shared parameters and stay with them.
            if (disposing)
            {
                Data.Dispose();
                inputLayout.Dispose();
            }
        }
    }
}
