/*
 * Instanced form of the position-and-color effect: each instance adds an InstanceMatrix, the
 * instanced unlit vertex-color shader is used, and the pixel flag mask is narrowed with NoLight().
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionColorInstancedEffect : StandardInstancedEffect<VertexPositionColor, InstanceMatrix> {
      public PositionColorInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.InstStandardVsUnlitVertColor, sharedParameters.ShaderGroups.StandardPs) {
         psValidMask = psValidMask.NoLight();
      }
   }
}
