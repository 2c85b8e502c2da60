/*
 * Instanced effect for position, normal and color vertices plus an InstanceMatrix per instance,
 * leaving both shader groups' full flag masks unchanged.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class PositionNormalColorInstancedEffect : StandardInstancedEffect<VertexPositionNormalColor, InstanceMatrix> {
      public PositionNormalColorInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters, sharedParameters.ShaderGroups.InstStandardVsVertColor, sharedParameters.ShaderGroups.StandardPs) {
      }
   }
}
