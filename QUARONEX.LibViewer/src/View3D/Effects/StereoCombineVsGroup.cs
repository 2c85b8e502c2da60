/*
 * Declares the stereo combine vertex shader for a Direct3D 11 device with a single EffectMode.None
 * entry of 1164u, taken from ResView3DEffects.StereoCombineVs and handed with the device to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StereoCombineVsGroup : VertexShaderGroup<EffectMode>
    {
        public StereoCombineVsGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StereoCombineVs,
                ShaderInfo.Create(EffectMode.None,
                    1164u
                )
                )
        {
        }
    }
}
