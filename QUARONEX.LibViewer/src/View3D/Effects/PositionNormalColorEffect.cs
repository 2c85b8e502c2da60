/*
 * Effect for vertices with position, normal and color that keeps both shader groups' full flag
 * masks, so no mode bits are filtered beyond what the groups allow.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalColorEffect : StandardEffect<VertexPositionNormalColor> {
      public PositionNormalColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVsVertColor, sharedParameters.ShaderGroups.StandardPs) {
      }
   }
}
