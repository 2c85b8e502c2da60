/*
 * Instanced form of the position-only effect: vertices carry only positions, each instance adds an
 * InstanceMatrix, and the pixel flag mask is narrowed by NoLight().
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionInstancedEffect : StandardInstancedEffect<VertexPosition, InstanceMatrix> {
      public PositionInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.InstStandardVsUnlit, sharedParameters.ShaderGroups.StandardPs) {
         psValidMask = psValidMask.NoLight();
      }
   }
}
