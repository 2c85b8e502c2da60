/*
 * Vertex-shader form of BaseShaderGroup that also keeps the bytecode of the first shader it
 * creates, which SimpleInstancedEffect uses to build its input layout.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects
{
    [ExcludeFromCodeCoverage]
    public class VertexShaderGroup<TE>: BaseShaderGroup<TE, ID3D11VertexShader> where TE : unmanaged, Enum
    {
        public byte[] FirstShaderBytes { get; private set; }

        public VertexShaderGroup(ID3D11Device device, byte[] bytes, params ShaderInfo<TE>[] list) : base(device, bytes, list) { }

        /// <summary>
        /// Only the first call records its bytes, so FirstShaderBytes stays null until a shader has
        /// been created and never changes after that.
        /// </summary>
        protected override ID3D11VertexShader CreateShader(ID3D11Device device, byte[] sb)
        {
            if(FirstShaderBytes == null)
                FirstShaderBytes = sb;
            return device.CreateVertexShader(sb);
        }

        public void BindShader(ID3D11DeviceContext context, TE mode)
        {
            context.VSSetShader(this[mode]);
        }
    }
}
