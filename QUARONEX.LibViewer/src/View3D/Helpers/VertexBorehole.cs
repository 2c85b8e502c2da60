using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Borehole band vertex: the bore point position and, in Normal, the sample value (X), the side of
/// the band (Y: 0 left, 1 right) and the relative depth (Z, 0 at the top, 1 at the bottom).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexBorehole : IVertexPosition, IVertexNormal
{
    public Vector3 Position;
    public Vector3 Normal;

    public VertexBorehole(Vector3 position, float depth, float side, float value)
    {
        Position = position;
        Normal = new Vector3(value, side, depth);
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }
    Vector3 IVertexNormal.Normal { get => Normal; set => Normal = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
        new("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
    ];
}
