/*
 * Passes ModelEffect the StandardVsColTexOrmTexNormTexTDD and InstStandardVsColTexOrmTexNormTexTDD
 * groups plus StandardPsColTexOrmTexNormTexTDD, and adds nothing else.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexNormTexTDDEffect : ModelEffect
{
    public ModelLitColTexOrmTexNormTexTDDEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTexNormTexTDD,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTexNormTexTDD,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTexNormTexTDD)
    {
        //leave
    }
}
