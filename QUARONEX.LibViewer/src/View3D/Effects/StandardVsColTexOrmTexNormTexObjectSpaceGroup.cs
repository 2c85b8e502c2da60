/*
 * Declares the StandardVsColTexOrmTexNormTexObjectSpace vertex shader set for a Direct3D 11
 * device, handing the device, the matching ResView3DEffects entry and its mode entries to the
 * VertexShaderGroup base.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardVsColTexOrmTexNormTexObjectSpaceGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Each combination of the ClipPlanes6 and FlipTexcY flags gets its own entry, and all four
        /// use 3916u, so a new flag mix needs its own ShaderInfo.Create line.
        /// </summary>
        public StandardVsColTexOrmTexNormTexObjectSpaceGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StandardVsColTexOrmTexNormTexObjectSpace,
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
