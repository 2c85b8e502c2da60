/*
 * Effect for position-and-normal vertices using the standard vertex and pixel shaders, with their
 * full flag masks left unchanged.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalEffect : StandardEffect<VertexPositionNormal> {
      public PositionNormalEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVs, sharedParameters.ShaderGroups.StandardPs) {
      }
   }
}
