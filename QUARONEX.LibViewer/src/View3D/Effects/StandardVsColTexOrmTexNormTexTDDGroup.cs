/*
 * Declares the StandardVsColTexOrmTexNormTexTDD vertex shader set for a Direct3D 11 device, giving
 * the VertexShaderGroup base the device, the ResView3DEffects.StandardVsColTexOrmTexNormTexTDD
 * entry and one entry per EffectMode.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexTDDGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// All four combinations of ClipPlanes6 and FlipTexcY are listed, and each is paired with
        /// the same value, 3916u.
        /// </summary>
        public StandardVsColTexOrmTexNormTexTDDGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexTDD,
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
