/*
 * Sets up drawing of iso-surface meshes whose vertices carry a position and a normal, shaded with
 * a 1D texture (texColTrans) at pixel shader slot 0. The constructor takes vertex and pixel shader
 * groups from the shared parameters and builds one input layout from the first vertex shader's
 * bytecode. SetShaders picks the mode's variant in each group and binds the constants to slot 5 of
 * both stages.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// Shading effect for iso-surfaces with normals
/// </summary>
public class IsoSurfaceEffect : EffectBase<VertexPositionNormal>
{
    public readonly ConstantBuffer<IsoSurfaceShaderData> Data;

    public readonly PixelShaderTexture<ID3D11Texture1D> texColTrans;

    private readonly VertexShaderGroup<EffectMode> vsGroup;
    private readonly ID3D11InputLayout inputLayout;

    private readonly PixelShaderGroup<EffectMode> psGroup;

    private readonly EffectMode vsValidMask;
    private readonly EffectMode psValidMask;


    public IsoSurfaceEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
    {
        Data = new ConstantBuffer<IsoSurfaceShaderData>(device);

        vsGroup = SharedParameters.ShaderGroups.IsoSurfaceVs;
        inputLayout = device.CreateInputLayout(
            InputElements, vsGroup.FirstShaderBytes);

        psGroup = SharedParameters.ShaderGroups.IsoSurfacePs;

        vsValidMask = vsGroup.ValidFlagsMask;
        psValidMask = psGroup.ValidFlagsMask;

        texColTrans = new PixelShaderTexture<ID3D11Texture1D>(0);
    }

    public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode)
    {
        SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

        // Masking with the group's valid flags drops the mode bits this group has no variant for.
        vsGroup.BindShader(context, mode & vsValidMask);
        context.IASetInputLayout(inputLayout);
        psGroup.BindShader(context, mode & psValidMask);

        context.VSSetConstantBuffer(5, Data);
        context.PSSetConstantBuffer(5, Data);
    }

    /// <summary>
    /// The shader groups come from the shared parameters and are not disposed here. Only the
    /// constant buffer and the input layout are released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            Data.Dispose();
            inputLayout.Dispose();
        }
    }
}
