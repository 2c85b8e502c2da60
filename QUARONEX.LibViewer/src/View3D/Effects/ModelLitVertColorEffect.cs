/*
 * Uses the VertColor variants of StandardVs and InstStandardVs while sharing StandardPs with
 * ModelLitEffect; only the first two groups change.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitVertColorEffect : ModelEffect
{
    public ModelLitVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsVertColor,
        sharedParameters.ShaderGroups.InstStandardVsVertColor,
        sharedParameters.ShaderGroups.StandardPs)
    {
        //leave
    }
}
