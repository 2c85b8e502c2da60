/*
 * A 20-byte vertex of a three-float position and a two-float texture coordinate at byte 12,
 * matching VertexElements under sequential 4-byte packing; the interface properties, with Texcoord
 * mapped to TextureCoordinate, let generic vertex code fill either field.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPositionTexture : IVertexPosition, IVertexTexcoord
{
    public Vector3 Position;
    public Vector2 TextureCoordinate;

    public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
    {
        Position = position;
        TextureCoordinate = textureCoordinate;
    }

    Vector3 IVertexPosition.Position { get => Position; set => Position = value; }
    Vector2 IVertexTexcoord.Texcoord { get => TextureCoordinate; set => TextureCoordinate = value; }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32B32_Float, 0, 0),
        new("TEXCOORD", 0, Format.R32G32_Float, 12, 0),
    ];
}
