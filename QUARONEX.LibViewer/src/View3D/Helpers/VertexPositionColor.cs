/*
 * A 28-byte position-and-color vertex: the packed sequential layout puts the Vector3 at offset 0
 * and the four-float color at 12, as VertexElements declares, and the interface properties give
 * generic vertex code access to both fields.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPositionColor : IVertexPosition, IVertexColor
{
    public Vector3 Position;
    public Color4 Color;

    public VertexPositionColor(Vector3 position, Color4 color)
    {
        Position = position;
        Color = color;
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }
    Color4 IVertexColor.Color { get => Color; set => Color = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
        new("COLOR", 0, Format.R32G32B32A32_Float, 12, 0),
    ];
}
