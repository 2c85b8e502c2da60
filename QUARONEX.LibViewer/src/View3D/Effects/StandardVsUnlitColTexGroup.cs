/*
 * Declares the StandardVsUnlitColTex vertex shader set for a Direct3D 11 device by giving the
 * VertexShaderGroup base the device, the ResView3DEffects.StandardVsUnlitColTex entry and one
 * entry per EffectMode.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsUnlitColTexGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four entries cover None, ClipPlanes6, FlipTexcY and both flags together, each with
        /// 3916u.
        /// </summary>
        public StandardVsUnlitColTexGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsUnlitColTex,
                ShaderInfo.Create(EffectMode.None,
                    3916u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6,
                    3916u
                ),
                ShaderInfo.Create(EffectMode.FlipTexcY,
                    3916u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6 | EffectMode.FlipTexcY,
                    3916u
                )
                )
        {
        }
    }
}
