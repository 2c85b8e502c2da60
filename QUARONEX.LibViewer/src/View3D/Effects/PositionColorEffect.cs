/*
 * Unlit effect for position-and-color vertices, pairing the unlit vertex-color vertex shader with
 * the standard pixel shader and narrowing the pixel flag mask with NoLight().
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionColorEffect : StandardEffect<VertexPositionColor> {
      public PositionColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.StandardVsUnlitVertColor, sharedParameters.ShaderGroups.StandardPs) {
         psValidMask = psValidMask.NoLight();
      }
   }
}
