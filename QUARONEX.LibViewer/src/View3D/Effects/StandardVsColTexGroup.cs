/*
 * Declares the StandardVsColTex vertex shader set for a Direct3D 11 device by passing the device,
 * the ResView3DEffects.StandardVsColTex entry and its mode entries to the VertexShaderGroup base,
 * which holds all the behaviour.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four EffectMode entries cover each mix of the ClipPlanes6 and FlipTexcY flags, and
        /// all of them carry 3916u.
        /// </summary>
        public StandardVsColTexGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTex,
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
