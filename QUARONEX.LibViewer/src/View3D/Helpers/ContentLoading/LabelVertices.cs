/*
 * InlineArray(9) gives Buffer nine VertexPositionTexture slots stored inside the struct, next to
 * an int count.
 */
using System.Runtime.CompilerServices;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
	public struct LabelVertices
	{
		public int VertexCount;
		public LabelVerticesBuffer Buffer;
	}

    [InlineArray(9)]
    public struct LabelVerticesBuffer { private VertexPositionTexture _element0; }
}
