/*
 * Unlit effect for position-only vertices, using the unlit standard vertex shader and the standard
 * pixel shader, with the pixel flag mask narrowed by NoLight().
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionEffect : StandardEffect<VertexPosition> {
      public PositionEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVsUnlit, sharedParameters.ShaderGroups.StandardPs) {
         psValidMask = psValidMask.NoLight();
      }
   }
}
