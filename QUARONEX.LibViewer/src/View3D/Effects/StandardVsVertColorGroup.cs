/*
 * Declares the StandardVsVertColor vertex shader set for a Direct3D 11 device, handing the device
 * and the ResView3DEffects.StandardVsVertColor entry to the VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Two modes are listed, None and ClipPlanes6, both paired with 3972u, and FlipTexcY has no
        /// entry.
        /// </summary>
        public StandardVsVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsVertColor,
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
