/*
 * Unlit textured effect for position and texture-coordinate vertices: it uses the unlit textured
 * vertex shader with the textured pixel shader, narrows the pixel flag mask with NoLight(), and
 * exposes albedo and emissive bindings like the lit textured effect.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionTextureEffect : StandardEffect<VertexPositionTexture> {
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;

      public PositionTextureEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVsUnlitColTex, sharedParameters.ShaderGroups.StandardPsColTex) {
         psValidMask = psValidMask.NoLight();
         AlbedoTexture  = new PixelShaderTextureAndSampler<ID3D11Texture2D>(0, 5);
         EmissiveTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(1, 6);
      }
   }
}
