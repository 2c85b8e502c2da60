/*
 * Uses the VertColor variants of the StandardVs and InstStandardVs TDD groups while sharing
 * StandardPsColTexOrmTexNormTexTDD with the non-VertColor TDD effect.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexTDDVertColorEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexTDDVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexTDDVertColor,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexTDDVertColor,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTexTDD)
    {
        //leave
    }
}
