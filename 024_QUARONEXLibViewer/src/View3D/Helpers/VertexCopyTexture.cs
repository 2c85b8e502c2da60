using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Full-screen quad corner given as texture coordinate (0..1); the shader maps it to clip space.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexCopyTexture : IVertex
{
    public Vector2 TextureCoordinate;

    public VertexCopyTexture(float u, float v)
    {
        TextureCoordinate = new Vector2(u, v);
    }

    public static InputElementDescription[] VertexElements =>
    [
        new("TEXCOORD", 0, Format.R32G32_Float, 0, 0),
    ];
}
