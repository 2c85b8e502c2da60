using System.Numerics;
using System.Runtime.InteropServices;
using SharpGen.Runtime;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code

    // used for shader SurfaceExtTexShaderCB
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct SurfaceExtTexShaderData
    {
        [FieldOffset(0)]
		public Vector2 texOffset;
		[FieldOffset(8)]
		public RawBool useTexExt;

        /// <summary>
        /// texScale begins at 16, not 12: at 12 the Vector2 would cross the first 16-byte boundary,
        /// which HLSL packing does not allow.
        /// </summary>
        [FieldOffset(16)]
		public Vector2 texScale;
	};
}
