using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers;

/// <summary>
/// A height profile along a line: Geometry runs from distance 0 to the line's length (X) over the
/// height there (Y); VertexX and VertexY give the distance and height of each vertex of the line.
/// </summary>
public sealed class ProfileLine
{
	public readonly DLine Geometry;
	public readonly double[] VertexX;
	public readonly double[] VertexY;

	public ProfileLine(DLine geometry, double[] vertexX, double[] vertexY)
	{
		Geometry = geometry;
		VertexX = vertexX;
		VertexY = vertexY;
	}
}
