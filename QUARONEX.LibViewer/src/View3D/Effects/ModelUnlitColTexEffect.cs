/*
 * Passes the StandardVsUnlitColTex and InstStandardVsUnlitColTex groups and shares
 * StandardPsColTex with the lit variant. It then replaces the psValidMask set by the base
 * constructor with the result of EffectModeHelpers.NoLight.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelUnlitColTexEffect : ModelEffect
{
    public ModelUnlitColTexEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsUnlitColTex,
        sharedParameters.ShaderGroups.InstStandardVsUnlitColTex,
        sharedParameters.ShaderGroups.StandardPsColTex)
    {
        //remove lighting bit
        psValidMask = EffectModeHelpers.NoLight(psValidMask);
    }
}
