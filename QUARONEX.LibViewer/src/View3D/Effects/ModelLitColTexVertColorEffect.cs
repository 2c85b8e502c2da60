/*
 * Passes the StandardVsColTexVertColor and InstStandardVsColTexVertColor groups, and reuses
 * StandardPsColTex, the same group ModelLitColTexEffect uses.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexVertColorEffect : ModelEffect
{
    public ModelLitColTexVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexVertColor,
        sharedParameters.ShaderGroups.InstStandardVsColTexVertColor,
        sharedParameters.ShaderGroups.StandardPsColTex)
    {
        //leave
    }
}
