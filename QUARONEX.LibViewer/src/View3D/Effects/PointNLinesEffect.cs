/*
 * Pairs the point-and-line vertex shader group with the standard pixel shader group for
 * VertexPositionNormal geometry, and owns one PointNLinesShaderData constant buffer plus an input
 * layout. SetShaders first applies the shared rasterizer, blend and topology state for the mode,
 * then binds one shader variant per stage chosen from the masked mode, then binds Data to register
 * 5 for both stages.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class PointNLinesEffect : EffectBase<VertexPositionNormal>, IStandardEffect
{
  public readonly ConstantBuffer<PointNLinesShaderData> Data;

  private readonly VertexShaderGroup<EffectMode> vsGroup;
  private readonly ID3D11InputLayout inputLayout;

  private readonly PixelShaderGroup<EffectMode> psGroup;

  private readonly EffectMode vsValidMask;
  private readonly EffectMode psValidMask;

  public PointNLinesEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
    : base(device, sharedParameters)
  {
    this.Data = new ConstantBuffer<PointNLinesShaderData>(device);
    this.vsGroup = SharedParameters.ShaderGroups.PointNLinesVs;
    // The layout is checked against the bytecode of the group's first shader and is reused for
    // whichever variant BindShader later selects.
    this.inputLayout = device.CreateInputLayout(InputElements, vsGroup.FirstShaderBytes);
    this.psGroup = SharedParameters.ShaderGroups.StandardPs;
    this.vsValidMask = vsGroup.ValidFlagsMask;
    this.psValidMask = psGroup.ValidFlagsMask;
  }

  public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode)
  {
    SharedParameters.SetRasterizerState(context, primitiveTopology, mode);
    // Masking clears mode flags that the group declares invalid, so the same mode value can index
    // the vertex and pixel groups even though their valid flags differ.
    this.vsGroup.BindShader(context, mode & this.vsValidMask);
    context.IASetInputLayout(this.inputLayout);
    this.psGroup.BindShader(context, mode & psValidMask);
    context.VSSetConstantBuffer(SharedShaderParameters.CustomConstBufStartIndex + 0, Data);
    context.PSSetConstantBuffer(SharedShaderParameters.CustomConstBufStartIndex + 0, Data);
  }

  /// <summary>
  /// Only Data and the input layout are released here; the shader groups belong to
  /// SharedParameters.ShaderGroups, which SharedShaderParameters.Dispose releases.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (!disposing)
      return;

    this.Data.Dispose();
    this.inputLayout.Dispose();
  }
}
