/*
 * Lays out three Vector4 values back to back at offsets 0, 16 and 32, filling exactly 48 bytes
 * with no padding.
 */
using System.Numerics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct SurfaceRpcTileInfo
    {
        [FieldOffset(0)]
        public Vector4 texTrans;
        [FieldOffset(16)]
		public Vector4 toWorldTransX;
		[FieldOffset(32)]
		public Vector4 toWorldTransY;
	}
}
