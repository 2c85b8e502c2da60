/*
 * Passes the StandardVsUnlit and InstStandardVsUnlit groups with the same StandardPs group the lit
 * effect uses. The mask the base constructor set is then replaced by EffectModeHelpers.NoLight of
 * itself.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public class ModelUnlitEffect : ModelEffect
{
    public ModelUnlitEffect(ID3D11Device device, SharedShaderParameters sharedParameters) : base(device,
        sharedParameters, 
        sharedParameters.ShaderGroups.StandardVsUnlit,
        sharedParameters.ShaderGroups.InstStandardVsUnlit,
        sharedParameters.ShaderGroups.StandardPs )
    {
        //remove lighting bit
        psValidMask = EffectModeHelpers.NoLight(psValidMask);
    }
}
