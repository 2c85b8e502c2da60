/*
 * A 40-byte vertex with position at byte 0, normal at 12 and a four-float color at 24, the offsets
 * VertexElements declares; with sequential 4-byte packing, reordering or adding a field means
 * updating those offsets. The interface properties expose all three fields to generic vertex code.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPositionNormalColor : IVertexPosition, IVertexNormal, IVertexColor
{
    public Vector3 Position;
    public Vector3 Normal;
    public Color4 Color;

    public VertexPositionNormalColor(Vector3 position, Vector3 normal, Color4 color)
    {
        Position = position;
        Normal = normal;
        Color = color;
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }
    Vector3 IVertexNormal.Normal { get => Normal; set => Normal = value; }
    Color4 IVertexColor.Color { get => Color; set => Color = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
        new("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
        new("COLOR", 0, Format.R32G32B32A32_Float, 24, 0),
    ];
}
