/*
 * Passes the UnlitColTexVertColor variants of the StandardVs and InstStandardVs groups with the
 * shared StandardPsColTex group. The base constructor must run first, because the psValidMask it
 * sets is then passed through EffectModeHelpers.NoLight.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelUnlitColTexVertColorEffect : ModelEffect
{
    public ModelUnlitColTexVertColorEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters,
        sharedParameters.ShaderGroups.StandardVsUnlitColTexVertColor,
        sharedParameters.ShaderGroups.InstStandardVsUnlitColTexVertColor,
        sharedParameters.ShaderGroups.StandardPsColTex)
    {
        //remove lighting bit
        psValidMask = EffectModeHelpers.NoLight(psValidMask);
    }
}
