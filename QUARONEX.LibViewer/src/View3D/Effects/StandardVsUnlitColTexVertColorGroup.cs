/*
 * Declares the StandardVsUnlitColTexVertColor vertex shader set for a Direct3D 11 device, handing
 * the device, the matching ResView3DEffects entry and its mode entries to the VertexShaderGroup
 * base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsUnlitColTexVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Each combination of the ClipPlanes6 and FlipTexcY flags gets one entry, four in total,
        /// and all of them use 4008u.
        /// </summary>
        public StandardVsUnlitColTexVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsUnlitColTexVertColor,
                ShaderInfo.Create(EffectMode.None,
                    4008u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6,
                    4008u
                ),
                ShaderInfo.Create(EffectMode.FlipTexcY,
                    4008u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6 | EffectMode.FlipTexcY,
                    4008u
                )
                )
        {
        }
    }
}
