/*
 * Binds the shaders, input layout and constants for drawing a volume that is held as a 3D data
 * texture, together with a 1D texture (texColTrans). The constructor takes a vertex shader group
 * and a pixel shader group from the shared parameters. It builds one input layout from the first
 * vertex shader's bytecode. SetShaders then picks, in each group, the variant that matches the
 * requested mode.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// Normal data shading effect for volumes stored directly as a 3D texture
/// </summary>
public class DirectVolumeEffect : EffectBase<VertexPosition>
{
    public readonly ConstantBuffer<DirectVolumeShaderData> Data;

    public readonly PixelShaderTexture<ID3D11Texture1D> texColTrans;
    public readonly PixelShaderTexture<ID3D11Texture3D> texData;

    private readonly VertexShaderGroup<EffectMode> vsGroup;
    private readonly ID3D11InputLayout inputLayout;

    private readonly PixelShaderGroup<EffectMode> psGroup;

    /// <summary>
    /// These are the flags each shader group supports. ANDing the mode with them drops the mode
    /// bits a group has no variant for, before the variant is looked up.
    /// </summary>
    private readonly EffectMode vsValidMask;
    private readonly EffectMode psValidMask;


    public DirectVolumeEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device, sharedParameters)
    {
        Data = new ConstantBuffer<DirectVolumeShaderData>(device);

        vsGroup = SharedParameters.ShaderGroups.DirectVolumeVs;
        inputLayout = device.CreateInputLayout(
            InputElements, vsGroup.FirstShaderBytes);

        psGroup = SharedParameters.ShaderGroups.DirectVolumePs;

        vsValidMask = vsGroup.ValidFlagsMask;
        psValidMask = psGroup.ValidFlagsMask;

        texColTrans = new PixelShaderTexture<ID3D11Texture1D>(0);
        texData = new PixelShaderTexture<ID3D11Texture3D>(1);
    }

    public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode)
    {
        SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

        vsGroup.BindShader(context, mode & vsValidMask);
        context.IASetInputLayout(inputLayout);
        psGroup.BindShader(context, mode & psValidMask);

        // The same constant buffer feeds both the vertex and the pixel stage at register slot 5.
        context.VSSetConstantBuffer(5, Data);
        context.PSSetConstantBuffer(5, Data);
    }

    /// <summary>
    /// Only the constant buffer and the input layout are released here. The shader groups come from
    /// the shared parameters and are not disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            Data.Dispose();
            inputLayout.Dispose();
        }
    }
}
