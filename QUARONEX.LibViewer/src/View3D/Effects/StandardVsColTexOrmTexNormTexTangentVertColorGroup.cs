/*
 * Declares the StandardVsColTexOrmTexNormTexTangentVertColor vertex shader set for a Direct3D 11
 * device by giving the VertexShaderGroup base the device, the matching ResView3DEffects entry and
 * one entry per EffectMode.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexTangentVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four entries cover None, ClipPlanes6, FlipTexcY and both flags together, each with
        /// 4008u rather than the 3916u of the non-VertColor set.
        /// </summary>
        public StandardVsColTexOrmTexNormTexTangentVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexTangentVertColor,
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
