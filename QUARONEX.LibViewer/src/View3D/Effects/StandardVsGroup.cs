/*
 * Declares the StandardVs vertex shader set for a Direct3D 11 device, passing the device and the
 * ResView3DEffects.StandardVs entry to the VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Only None and ClipPlanes6 are listed, both with 3880u, and no FlipTexcY entry is
        /// declared.
        /// </summary>
        public StandardVsGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVs,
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
