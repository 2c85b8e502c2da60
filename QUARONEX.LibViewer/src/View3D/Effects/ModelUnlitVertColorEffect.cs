/*
 * Passes the UnlitVertColor variants of the StandardVs and InstStandardVs groups with the shared
 * StandardPs group. After the base constructor sets psValidMask, this constructor reassigns it
 * through EffectModeHelpers.NoLight.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelUnlitVertColorEffect : ModelEffect
{
    public ModelUnlitVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsUnlitVertColor,
        sharedParameters.ShaderGroups.InstStandardVsUnlitVertColor,
        sharedParameters.ShaderGroups.StandardPs )
    {
        //remove lighting bit
        psValidMask = EffectModeHelpers.NoLight(psValidMask);
    }
}
