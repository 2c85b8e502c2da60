/*
 * Passes ModelEffect the StandardVsColTex and InstStandardVsColTex groups plus the
 * StandardPsColTex group, and adds no behaviour of its own.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitColTexEffect : ModelEffect
{
    public ModelLitColTexEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsColTex,
        sharedParameters.ShaderGroups.InstStandardVsColTex,
        sharedParameters.ShaderGroups.StandardPsColTex)
    {
        //leave
    }
}
