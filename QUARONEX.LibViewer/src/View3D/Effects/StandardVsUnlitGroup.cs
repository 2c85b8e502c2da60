/*
 * Declares the StandardVsUnlit vertex shader set for a Direct3D 11 device, passing the device and
 * the ResView3DEffects.StandardVsUnlit entry to the VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsUnlitGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Just two modes are listed, None and ClipPlanes6, both with 3880u, and FlipTexcY has no
        /// entry here.
        /// </summary>
        public StandardVsUnlitGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsUnlit,
                ShaderInfo.Create(EffectMode.None,
                    3880u
                ),
                ShaderInfo.Create(EffectMode.ClipPlanes6,
                    3880u
                )
                )
        {
        }
    }
}
