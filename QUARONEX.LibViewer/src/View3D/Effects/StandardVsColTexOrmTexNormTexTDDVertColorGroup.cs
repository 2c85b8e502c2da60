/*
 * Declares the StandardVsColTexOrmTexNormTexTDDVertColor vertex shader set for a Direct3D 11
 * device by handing the device, the matching ResView3DEffects entry and its mode entries to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexTDDVertColorGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The four entries span None, ClipPlanes6, FlipTexcY and both flags combined, and every
        /// one uses 4008u, as the other VertColor sets do.
        /// </summary>
        public StandardVsColTexOrmTexNormTexTDDVertColorGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexTDDVertColor,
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
