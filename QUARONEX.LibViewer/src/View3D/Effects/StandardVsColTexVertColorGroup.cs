/*
 * Declares the StandardVsColTexVertColor vertex shader set for a Direct3D 11 device by passing the
 * device, the ResView3DEffects.StandardVsColTexVertColor entry and its mode entries to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four entries span each mix of the ClipPlanes6 and FlipTexcY flags, and every one is
        /// paired with 4008u.
        /// </summary>
        public StandardVsColTexVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexVertColor,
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
