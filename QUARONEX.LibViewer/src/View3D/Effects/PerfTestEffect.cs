/*
 * Declares an effect for VertexPositionNormalTexture geometry that hands the PerfTest vertex and
 * pixel shader groups to StandardEffect and adds one pixel-shader texture-and-sampler slot for
 * albedo.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class PerfTestEffect: StandardEffect<VertexPositionNormalTexture>
{
  public readonly PixelShaderTextureAndSampler<Vortice.Direct3D11.ID3D11Texture2D> AlbedoTexture;

  public PerfTestEffect(Vortice.Direct3D11.ID3D11Device device, SharedShaderParameters sharedParameters)
    : base(device, sharedParameters, sharedParameters.ShaderGroups.PerfTestVs, sharedParameters.ShaderGroups.PerfTestPs)
  {
    this.AlbedoTexture = new PixelShaderTextureAndSampler<Vortice.Direct3D11.ID3D11Texture2D>(0, SharedShaderParameters.CustomConstBufStartIndex + 0);
  }
}
