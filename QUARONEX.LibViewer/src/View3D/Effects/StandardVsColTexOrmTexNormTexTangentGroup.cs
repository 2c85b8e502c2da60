/*
 * Declares the StandardVsColTexOrmTexNormTexTangent vertex shader set for a Direct3D 11 device,
 * passing the device, the matching ResView3DEffects entry and its mode entries to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexTangentGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Every mix of the ClipPlanes6 and FlipTexcY flags has an entry, four in total, and all of
        /// them carry 3916u.
        /// </summary>
        public StandardVsColTexOrmTexNormTexTangentGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexTangent,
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
