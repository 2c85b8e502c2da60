using System.Numerics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    [StructLayout(LayoutKind.Explicit, Size = 384)]
    public unsafe struct SurfaceRpcInfo
    {
        // DO NOT CHANGE THIS DEFINITION!
        // THIS PATTERN IS DEFINED BY DIRECTX SHADER CODE
        // see for explanation:
        //   https://learn.microsoft.com/en-us/dotnet/fundamentals/runtime-libraries/system-runtime-compilerservices-unsafevalueattribute
        // Attention: Size 80 * 4 = 320
        [FieldOffset(0)]
        public fixed float COEFF[80]; // order is the same as in the .hlsl-shader

        /// <summary>
        /// 80 floats take 320 bytes, so the extra fields start at register 20. Each vector below
        /// gets its own 16-byte register, giving 384 = 24 * 16.
        /// </summary>
        [FieldOffset(320)]
        public Vector2 toWorldTransZ; // zFromCoord = texcoord.x * toWorldTransZ.x + toWorldTransZ.y;
        [FieldOffset(336)]
		public Vector3 toTexTransX; // texX = x * toTexTransX.x + y * toTexTransX.y + toTexTransX.z;
		[FieldOffset(352)]
		public Vector3 toTexTransY; //  texY = x * toTexTransY.x + y * toTexTransY.y + toTexTransY.z;

		[FieldOffset(368)]
		public Vector3 captureDir; // sum of: all camera directions used in createRpcTex
	};
}
