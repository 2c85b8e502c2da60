using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Corner of a copy quad: a position in unit viewport space (0..1; the shader maps it to clip
/// space) and the texture coordinate sampled there. For a full-screen copy both are the same.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexCopyTexture : IVertex
{
    public Vector2 Position;
    public Vector2 TextureCoordinate;

    public VertexCopyTexture(float u, float v)
    {
        Position = new Vector2(u, v);
        TextureCoordinate = new Vector2(u, v);
    }

    public VertexCopyTexture(Vector2 position, Vector2 textureCoordinate)
    {
        Position = position;
        TextureCoordinate = textureCoordinate;
    }

    public static InputElementDescription[] VertexElements =>
    [
        new("POSITION", 0, Format.R32G32_Float, 0, 0),
        new("TEXCOORD", 0, Format.R32G32_Float, 8, 0),
    ];
}
