/*
 * Passes ModelEffect the StandardVsColTexOrmTex and InstStandardVsColTexOrmTex groups plus the
 * StandardPsColTexOrmTex group, and adds nothing else.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexOrmTexEffect : ModelEffect
{
    public ModelLitColTexOrmTexEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTexOrmTex,
        sharedParameters.ShaderGroups.InstStandardVsColTexOrmTex,
        sharedParameters.ShaderGroups.StandardPsColTexOrmTex)
    {
        //leave
    }
}
