/*
 * Passes ModelEffect the StandardVsColTexOrmTexNormTexObjectSpace and
 * InstStandardVsColTexOrmTexNormTexObjectSpace groups with the matching
 * StandardPsColTexOrmTexNormTexObjectSpace group; it has no other logic.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexObjectSpaceEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexObjectSpaceEffect(ID3D11Device device,
        SharedShaderParameters sharedParameters) : base(
        device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexObjectSpace,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexObjectSpace,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTexObjectSpace)
    {
        //leave
    }
}
