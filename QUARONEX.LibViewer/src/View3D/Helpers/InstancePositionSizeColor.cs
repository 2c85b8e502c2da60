/*
 * Per-instance vertex layout for instanced point drawing: the struct fields and InstanceElements
 * must agree byte for byte.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Per-instance data of a point: local position, size and colour, read from vertex buffer slot 1.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct InstancePositionSizeColor : IInstance
{
    public Vector3 Position;
    public float Size;
    public Color4 Color;

    public InstancePositionSizeColor(Vector3 position, float size, Color4 color)
    {
        Position = position;
        Size = size;
        Color = color;
    }

    /// <summary>
    /// Offsets follow the packed fields: position is 12 bytes at 0, size 4 bytes at 12 and colour
    /// 16 bytes at 16, so the instance stride is 32. All three are read from slot 1 and advance
    /// once per instance.
    /// </summary>
    public static InputElementDescription[] InstanceElements =>
    [
        new("INSTANCEPOSITION", 0, Format.R32G32B32_Float, 0, 1, InputClassification.PerInstanceData, 1),
        new("INSTANCESIZE", 0, Format.R32_Float, 12, 1, InputClassification.PerInstanceData, 1),
        new("INSTANCECOLOR", 0, Format.R32G32B32A32_Float, 16, 1, InputClassification.PerInstanceData, 1),
    ];
}
