/*
 * Declares the stereo combine pixel shader set for a Direct3D 11 device by giving the
 * PixelShaderGroup base the device, the ResView3DEffects.StereoCombinePs entry and one entry for
 * each listed StereoColorMode. These entries are keyed by StereoColorMode, not by EffectMode.
 */
using QUARONEX.LibViewer.View3D.Enums;
using System.Resources;
using System.IO;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Four StereoColorMode values are registered, in the order SideBySide, UnchangedColors,
    /// AdjustedColors and GrayScale.
    /// </summary>
    public class StereoCombinePsGroup : PixelShaderGroup<StereoColorMode>
    {
        /// <summary>
        /// Each number is tied to its StereoColorMode. GrayScale and AdjustedColors are
        /// close but not interchangeable.
        /// </summary>
        public StereoCombinePsGroup(ID3D11Device device)
            : base(
                device,
                ResView3DEffects.StereoCombinePs,
                ShaderInfo.Create(StereoColorMode.SideBySide,
                    496u
                ),
                ShaderInfo.Create(StereoColorMode.UnchangedColors,
                    496u
                ),
                ShaderInfo.Create(StereoColorMode.AdjustedColors,
                    496u
                ),
                ShaderInfo.Create(StereoColorMode.GrayScale,
                    496u
                )
                )
        {
        }
    }
}
