/*
 * A 12-byte position-only vertex: its sequential layout, packed to 4 bytes, matches the one
 * POSITION element at offset 0 in input slot 0, and VertexElements returns a new array on each
 * read.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPosition : IVertexPosition
{
    public Vector3 Position;

    public VertexPosition(Vector3 position)
    {
        Position = position;
    }

    public VertexPosition(float x, float y, float z)
    {
        Position = new Vector3(x, y, z);
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
    ];
}
