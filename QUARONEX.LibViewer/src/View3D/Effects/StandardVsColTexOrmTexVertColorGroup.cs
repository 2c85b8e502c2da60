/*
 * Declares the StandardVsColTexOrmTexVertColor vertex shader set for a Direct3D 11 device, handing
 * the device, the ResView3DEffects.StandardVsColTexOrmTexVertColor entry and its mode entries to
 * the VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// All four combinations of ClipPlanes6 and FlipTexcY are listed, each with 4008u, the
        /// value the other VertColor sets also use.
        /// </summary>
        public StandardVsColTexOrmTexVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexVertColor,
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
