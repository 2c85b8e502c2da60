/*
 * Uses the VertColor variants of the StandardVs and InstStandardVs ObjectSpace groups but reuses
 * the plain StandardPsColTexOrmTexNormTexObjectSpace group, so only the first two groups differ
 * from the non-VertColor effect.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexObjectSpaceVertColorEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexObjectSpaceVertColorEffect(ID3D11Device device,
        SharedShaderParameters sharedParameters) : base(
        device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexObjectSpaceVertColor,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTexObjectSpace)
    {
        //leave
    }
}
