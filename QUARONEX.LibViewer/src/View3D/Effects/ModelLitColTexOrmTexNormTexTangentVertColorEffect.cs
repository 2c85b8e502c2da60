/*
 * Uses the TangentVertColor variants of the StandardVs and InstStandardVs groups and shares
 * StandardPsColTexOrmTexNormTex with the non-VertColor Tangent effect.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexTangentVertColorEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexTangentVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexTangentVertColor,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexTangentVertColor,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTex)
    {
        //leave
    }
}
