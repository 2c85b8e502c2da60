/*
 * Textured effect for position, normal and texture-coordinate vertices: it pairs the textured
 * standard vertex and pixel shaders with their full flag masks and exposes separate albedo and
 * emissive texture-and-sampler bindings.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalTextureEffect : StandardEffect<VertexPositionNormalTexture> {
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> AlbedoTexture;
      public readonly PixelShaderTextureAndSampler<ID3D11Texture2D> EmissiveTexture;

      public PositionNormalTextureEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVsColTex, sharedParameters.ShaderGroups.StandardPsColTex) {
         AlbedoTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(0, 5);
         EmissiveTexture = new PixelShaderTextureAndSampler<ID3D11Texture2D>(1, 6);
      }
   }
}
