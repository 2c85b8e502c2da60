/*
 * Declares the StandardVsUnlitVertColor vertex shader set for a Direct3D 11 device, giving the
 * VertexShaderGroup base the device and the ResView3DEffects.StandardVsUnlitVertColor entry.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsUnlitVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Only None and ClipPlanes6 are listed, each with 3972u, and no FlipTexcY entry is
        /// declared.
        /// </summary>
        public StandardVsUnlitVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsUnlitVertColor,
                ShaderInfo.Create(EffectMode.None,
                    3972u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6,
                    3972u
                )
                )
        {
        }
    }
}
