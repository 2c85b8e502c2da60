/*
 * Holds six 4-byte values at offsets 0 to 20 in a 32-byte struct. The last 8 bytes are padding
 * that keeps the size a multiple of 16, as Direct3D 11 constant buffers require.
 */
using System.Runtime.InteropServices;
using SharpGen.Runtime;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    // used for SurfaceBaseShaderCB
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct SurfaceBaseShaderData
    {
        [FieldOffset(0)]
        public float tStart;
        [FieldOffset(4)]
        public float tScale;
        [FieldOffset(8)]
        public RawBool combineColorFromTex;
        [FieldOffset(12)]
        public float rpcTopThresh;
        [FieldOffset(16)]
        public float hOffset;
		[FieldOffset(20)]
		public float hScale;
	};
}
