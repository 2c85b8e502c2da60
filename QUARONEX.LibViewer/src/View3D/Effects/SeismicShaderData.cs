/*
 * Mirrors a shader constant buffer as an explicit 80-byte layout, so the bytes copied to the GPU
 * match the shader's offsets. Bytes 24–31 are left unused so that topColor, origin and diag each
 * start on a 16-byte boundary, at 32, 48 and 64.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using SharpGen.Runtime;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    // used for DXContent SeismicShaderCB
    // used for shader bin/Eff.hlsl/seismicData
    [StructLayout(LayoutKind.Explicit, Size = 80)]
    public struct SeismicShaderData
    {
        [FieldOffset(0)]
        public float tScaleY;
        [FieldOffset(4)]
        public RawBool flipCM;
        [FieldOffset(8)]
        public float stretchCM;
        [FieldOffset(12)]
        public float colTransPow;
        [FieldOffset(16)]
        public RawBool useTransfer;
        [FieldOffset(20)]
        public RawBool drawTop;

        [FieldOffset(32)]
        public Color4 topColor;
		[FieldOffset(48)]
		public Vector4 origin;
		[FieldOffset(64)]
		public Vector4 diag;
	};
}
