/*
 * A 24-byte vertex of position and normal, each three floats; packing to 4 bytes leaves no
 * padding, so NORMAL starts at byte 12 as VertexElements declares, and the explicit interface
 * properties expose both fields to generic vertex code.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPositionNormal : IVertexPosition, IVertexNormal
{
    public Vector3 Position;
    public Vector3 Normal;

    public VertexPositionNormal(Vector3 position, Vector3 normal)
    {
        Position = position;
        Normal = normal;
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }
    Vector3 IVertexNormal.Normal { get => Normal; set => Normal = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
        new("NORMAL", 0, Format.R32G32B32_Float, 12, 0),
    ];
}
