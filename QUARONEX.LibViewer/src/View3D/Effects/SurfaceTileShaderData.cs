/*
 * Packs tile parameters into 80 bytes, five 16-byte rows, with each field at an explicit offset.
 * cellSize, Nstretch and step fill the third row. The four 4-byte RawBool flags are split between
 * the fourth and fifth rows, and the two normal steps close the fifth row at 72 and 76.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using SharpGen.Runtime;

namespace QUARONEX.LibViewer.View3D.Effects
{
    // C# code from converted FXC code
    [StructLayout(LayoutKind.Explicit, Size = 16 * 5)]
    public struct SurfaceTileShaderData
    {
        [FieldOffset(0)]
        public Vector4 diag;
        [FieldOffset(16)]
        public Vector4 origin;
        [FieldOffset(32)]
        public Vector2 cellSize;
        [FieldOffset(40)]
		public float Nstretch;
		[FieldOffset(44)]
		public int step;

        [FieldOffset(48)]
        public int stepOffsetX;
        [FieldOffset(52)]
		public int stepOffsetY;

		[FieldOffset(56)]
		public RawBool morphX0;
		[FieldOffset(60)]
		public RawBool morphX240;
		[FieldOffset(64)]
		public RawBool morphY0;
		[FieldOffset(68)]
		public RawBool morphY240;
		[FieldOffset(72)]
		public float normalStepX;
		[FieldOffset(76)]
		public float normalStepY;
	}
}
