/*
 * Uses the VertColor variants of the StandardVs and InstStandardVs ColTexOrmTex groups while
 * reusing StandardPsColTexOrmTex from the non-VertColor effect.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexVertColorEffect : ModelEffect
{
    public ModelLitColTexOrmTexVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexVertColor,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexVertColor,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTex)
    {
        //leave
    }
}
