/*
 * Instanced effect for position-and-normal vertices with an InstanceMatrix per instance, using the
 * instanced standard vertex shader and the groups' full flag masks.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalInstancedEffect : StandardInstancedEffect<VertexPositionNormal, InstanceMatrix> {
      public PositionNormalInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.InstStandardVs, sharedParameters.ShaderGroups.StandardPs) {
      }
   }
}
