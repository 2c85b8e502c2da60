using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    // used for shader bin/Line3DEff.hlsl/simpleSizeData
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct SimpleInstancedSizeData
    {
        /// <summary>
        /// Size is 16 although only 4 bytes are used, because constant-buffer sizes must be
        /// multiples of 16.
        /// </summary>
        [FieldOffset(0)]
        public float Width;
    };
}
