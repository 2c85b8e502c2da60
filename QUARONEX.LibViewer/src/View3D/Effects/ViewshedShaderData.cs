using System.Numerics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    [StructLayout(LayoutKind.Explicit, Size = 16 + 192 * 4 + ViewshedShaderData.MaxViewshedTextureCount * 16 * 4 + ViewshedShaderData.MaxViewshedTextureCount * 4)]
    public unsafe struct ViewshedShaderData
    {
        // DO NOT CHANGE THIS DEFINITION!
        // THIS PATTERN IS DEFINED BY DIRECTX SHADER CODE
        public const int MaxViewshedPointCount = 8;
        /// <summary>
        /// Size works out to 16 + 768 + 3072 + 192 = 4048 bytes. Raising either constant changes
        /// offsets and must match the shader.
        /// </summary>
        public const int MaxViewshedTextureCount = 48;

        [FieldOffset(0)]
        public Vector3 LocalToMetricScale;
        /// <summary>
        /// ViewshedCount fills the last 4 bytes of the first register after the 12-byte Vector3.
        /// </summary>
        [FieldOffset(12)]
        public int ViewshedCount;
        /// <summary>
        /// 192 floats = MaxViewshedPointCount (8) * 24 floats per point.
        /// </summary>
        [FieldOffset(16)]
        public fixed float ViewshedPoint[192]; // LocalPos with height offset, ShadowRay-Dir, View-Dir

        /// <summary>
        /// One 4x4 matrix (16 floats) per viewshed texture.
        /// </summary>
        [FieldOffset(16 + 192 * 4)]
        public fixed float ViewshedMatrix[MaxViewshedTextureCount * 16];
        [FieldOffset(16 + 192 * 4 + MaxViewshedTextureCount * 16 * 4)]
        public fixed float ViewshedTolerance[MaxViewshedTextureCount];
	};
}
