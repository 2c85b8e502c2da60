/*
 * Declares the StandardVsColTexOrmTexNormTexObjectSpaceVertColor vertex shader set for a Direct3D
 * 11 device by passing the device, the matching ResView3DEffects entry and its mode entries to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four entries cover None, ClipPlanes6, FlipTexcY and both flags together, each with
        /// 4008u instead of the 3916u used by the set without VertColor.
        /// </summary>
        public StandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexObjectSpaceVertColor,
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
