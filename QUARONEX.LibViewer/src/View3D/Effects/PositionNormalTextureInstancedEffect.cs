/*
 * Instanced form of the textured position-normal effect: each instance adds an InstanceMatrix, and
 * the albedo and emissive bindings are created with the same numbers as in the non-instanced
 * version, since both use the same textured pixel shader group.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalTextureInstancedEffect : StandardInstancedEffect<VertexPositionNormalTexture, InstanceMatrix> {
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;

      public PositionNormalTextureInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, 
                sharedParameters.ShaderGroups.InstStandardVsColTex, sharedParameters.ShaderGroups.StandardPsColTex) {
         AlbedoTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(0, 5);
         EmissiveTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(1, 6);
      }
   }
}
