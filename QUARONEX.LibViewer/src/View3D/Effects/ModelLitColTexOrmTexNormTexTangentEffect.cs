/*
 * Passes the Tangent variants of the StandardVs and InstStandardVs groups, but pairs them with
 * StandardPsColTexOrmTexNormTex, a group with no Tangent in its name.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexTangentEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexTangentEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexTangent,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexTangent,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTex)
    {
        //leave
    }
}
