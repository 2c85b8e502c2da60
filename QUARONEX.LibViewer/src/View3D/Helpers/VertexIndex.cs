using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Vertex that carries only a grid position (column, row); the shader derives the rest from it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexIndex : IVertex
{
    public int X;
    public int Y;

    public VertexIndex(int x, int y)
    {
        X = x;
        Y = y;
    }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32_SInt, 0, 0),
    ];
}
