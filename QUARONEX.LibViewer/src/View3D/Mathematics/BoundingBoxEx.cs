using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Mathematics;

public static class BoundingBoxEx
{
    /// <summary>An inverted box (Min = +max, Max = -max) that contains nothing and grows from the first point merged in.</summary>
    public static readonly BoundingBox Empty = new(new Vector3(float.MaxValue), new Vector3(float.MinValue));

    /// <summary>
    /// The axis-aligned box around the eight transformed corners, so it stays exact for any
    /// (also non-uniform or projective) matrix.
    /// </summary>
    public static void TransformNonUniform(in BoundingBox box, in Matrix4x4 transform, out BoundingBox result)
    {
        var min = new Vector3(float.MaxValue);
        var max = new Vector3(float.MinValue);
        for (int i = 0; i < 8; i++)
        {
            var corner = new Vector3((i & 1) == 0 ? box.Min.X : box.Max.X, (i & 2) == 0 ? box.Min.Y : box.Max.Y, (i & 4) == 0 ? box.Min.Z : box.Max.Z);
            var v = Vector4.Transform(corner, transform);
            var p = new Vector3(v.X, v.Y, v.Z) / v.W;
            min = Vector3.Min(min, p);
            max = Vector3.Max(max, p);
        }

        result = new BoundingBox(min, max);
    }

    /// <summary>The box grown by size on every side.</summary>
    public static BoundingBox Expanded(this BoundingBox box, in Vector3 size) => new(box.Min - size, box.Max + size);

    /// <summary>The box moved by translation.</summary>
    public static BoundingBox Added(this BoundingBox box, in Vector3 translation) => new(box.Min + translation, box.Max + translation);

    public static Vector3 GetCenter(this BoundingBox box) => 0.5f * (box.Min + box.Max);

    /// <summary>True for a box with a maximum below its minimum on any axis, such as <see cref="Empty"/>.</summary>
    public static bool IsEmpty(this BoundingBox box) => box.Max.X < box.Min.X || box.Max.Y < box.Min.Y || box.Max.Z < box.Min.Z;
}
