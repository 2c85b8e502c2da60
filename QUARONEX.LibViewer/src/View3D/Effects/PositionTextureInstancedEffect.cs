/*
 * Instanced unlit textured effect: vertices carry position and texture coordinates, each instance
 * adds an InstanceMatrix, the pixel flag mask is narrowed with NoLight() so the bits it removes
 * never select a pixel variant, and the albedo and emissive bindings mirror the other textured
 * effects.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionTextureInstancedEffect : StandardInstancedEffect<VertexPositionTexture, InstanceMatrix> {
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;

      public PositionTextureInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.InstStandardVsUnlitColTex, sharedParameters.ShaderGroups.StandardPsColTex) {
         psValidMask = psValidMask.NoLight();
         AlbedoTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(0, 5);
         EmissiveTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(1, 6);
      }
   }
}
