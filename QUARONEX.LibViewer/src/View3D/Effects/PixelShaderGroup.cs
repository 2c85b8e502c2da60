/*
 * Pixel-shader form of BaseShaderGroup: the base supplies the lookup by mode, and this type
 * creates pixel shaders and binds the one a mode selects.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    [ExcludeFromCodeCoverage]
    public class PixelShaderGroup<TE> : BaseShaderGroup<TE, ID3D11PixelShader> where TE : unmanaged, Enum
    {
        public PixelShaderGroup(ID3D11Device device, byte[] bytes, params ShaderInfo<TE>[] list) : base(device, bytes, list) { }

        protected override ID3D11PixelShader CreateShader(ID3D11Device device, byte[] sb)
        {
            return device.CreatePixelShader(sb);
        }

        /// <summary>
        /// SimpleInstancedEffect masks the mode with ValidFlagsMask before calling this.
        /// </summary>
        public void BindShader(ID3D11DeviceContext context, TE mode)
        {
            context.PSSetShader(this[mode]);
        }
    }


}
