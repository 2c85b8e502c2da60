/*
 * Passes ModelEffect the plain StandardVs, InstStandardVs and StandardPs groups, with no other
 * logic in the class.
 */
namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelLitEffect : ModelEffect
{
    public ModelLitEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVs,
        sharedParameters.ShaderGroups.InstStandardVs,
        sharedParameters.ShaderGroups.StandardPs )
    {
        //leave
    }
}
