/*
 * Binds the seismic rendering pipeline on a device context. The constructor takes a vertex and a
 * pixel shader group from the shared parameters and builds one input layout and one constant
 * buffer. SetShaders then binds the rasterizer state, the variants picked by the masked mode, the
 * layout and the buffer.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects;

public class SeismicEffect : EffectBase<Helpers.VertexPositionNormalTexture>
{
    public readonly QUARONEX.LibViewer.View3D.Helpers.ConstantBuffer<SeismicShaderData> SeismicData;
    public readonly PixelShaderTexture<ID3D11Texture1D> texColTrans;
    public readonly PixelShaderTexture<ID3D11Texture2D> texData;

    private readonly VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode> vsGroup;
    private readonly ID3D11InputLayout inputLayout;
    private readonly PixelShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode> psGroup;

    // Validation masks
    private readonly QUARONEX.LibViewer.View3D.Helpers.EffectMode vsValidMask;
    private readonly QUARONEX.LibViewer.View3D.Helpers.EffectMode psValidMask;

    public SeismicEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
    {
        SeismicData = new QUARONEX.LibViewer.View3D.Helpers.ConstantBuffer<SeismicShaderData>(device);
        texColTrans = new PixelShaderTexture<ID3D11Texture1D>(0);
        texData = new PixelShaderTexture<ID3D11Texture2D>(1);

        vsGroup = SharedParameters.ShaderGroups.SeismicVs;
        // Direct3D checks this layout against the input signature of the group's first bytecode.
        // SetShaders reuses it for every variant it binds, so all variants in the group must share
        // that signature.
        inputLayout = device.CreateInputLayout(InputElements, vsGroup.FirstShaderBytes);

        psGroup = SharedParameters.ShaderGroups.SeismicPs;

        vsValidMask = vsGroup.ValidFlagsMask;
        psValidMask = psGroup.ValidFlagsMask;
    }

    public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, QUARONEX.LibViewer.View3D.Helpers.EffectMode mode)
    {
        SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

        // Bind only valid vertex shader
        vsGroup.BindShader(context, mode & vsValidMask);
        context.IASetInputLayout(inputLayout);

        // Bind only valid pixel shader
        psGroup.BindShader(context, mode & psValidMask);

        // Both stages read SeismicData from constant buffer slot 5.
        context.VSSetConstantBuffer(5, SeismicData);
        context.PSSetConstantBuffer(5, SeismicData);
    }

    protected override void Dispose(bool disposing)
    {
        // Only the buffer and the layout created in the constructor are released here; the shader
        // groups come from SharedParameters and are not disposed.
        if (disposing)
        {
            SeismicData.Dispose();
            inputLayout.Dispose();
        }
    }
}
