/*
 * Extension methods that sample a 3D span at a fractional position by trilinear interpolation,
 * with one overload per element type. Each overload truncates the position to a base cell (x, y,
 * z) and uses the fractional parts as weights. It then blends the eight surrounding corners
 * reached through the strides. Memory is read with no bounds checks, so indices x + 1, y + 1 and z
 * + 1 must also lie inside the span.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using static QUARONEX.LibGo.Helpers.MiscHelpers;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedSpan3D
{
    public static unsafe float GetTrilinearUnsafe(this in PinnedSpan3D<float> image, in Vector3 p)
    {
        // Casting truncates toward zero, which matches floor only for non-negative coordinates;
        // e.g. p.X = 2.25 gives x = 2 and tx = 0.25, so columns 2 and 3 weigh 0.75 and 0.25.
        int x = (int)p.X, y = (int)p.Y, z = (int)p.Z;
        float tx = p.X - x, ty = p.Y - y, tz = p.Z - z;
        float tx_1 = 1 - tx, ty_1 = 1 - ty, tz_1 = 1 - tz;
        
        // These four XY weights are shared by both Z layers and sum to 1, so a constant field
        // samples back as that constant.
        float tx_1_ty_1 = tx_1 * ty_1;
        float tx_ty_1 = tx * ty_1;
        float tx_1_ty = tx_1 * ty;
        float tx_ty = tx * ty;

        // Each neighbour is one stride away on its axis; p111 sits at p000 + Stride.X + Stride.Y +
        // Stride.Z.
        var p000 = image.Pointer + x * image.Stride.X + y * image.Stride.Y + z * image.Stride.Z;
        var p100 = p000 + image.Stride.X;
        var p010 = p000 + image.Stride.Y;
        var p110 = p010 + image.Stride.X;
        var p001 = p000 + image.Stride.Z;
        var p101 = p100 + image.Stride.Z;
        var p011 = p010 + image.Stride.Z;
        var p111 = p110 + image.Stride.Z;

        // Blends layer z with weight tz_1 and layer z + 1 with weight tz; at tx = ty = tz = 0 all
        // weight falls on *p000.
        return tz_1 * (*p000 * tx_1_ty_1 + *p100 * tx_ty_1 + *p010 * tx_1_ty + *p110 * tx_ty)
               +  tz * (*p001 * tx_1_ty_1 + *p101 * tx_ty_1 + *p011 * tx_1_ty + *p111 * tx_ty);
    }

    /// <summary>
    /// Same scheme for Vector2 values, with each float weight scaling both components.
    /// </summary>
    public static unsafe Vector2 GetTrilinearUnsafe(this in PinnedSpan3D<Vector2> image, in Vector3 p)
    {
        int x = (int)p.X, y = (int)p.Y, z = (int)p.Z;
        float tx = p.X - x, ty = p.Y - y, tz = p.Z - z;
        float tx_1 = 1 - tx, ty_1 = 1 - ty, tz_1 = 1 - tz;
        
        float tx_1_ty_1 = tx_1 * ty_1;
        float tx_ty_1 = tx * ty_1;
        float tx_1_ty = tx_1 * ty;
        float tx_ty = tx * ty;

        var p000 = image.Pointer + x * image.Stride.X + y * image.Stride.Y + z * image.Stride.Z;
        var p100 = p000 + image.Stride.X;
        var p010 = p000 + image.Stride.Y;
        var p110 = p010 + image.Stride.X;
        var p001 = p000 + image.Stride.Z;
        var p101 = p100 + image.Stride.Z;
        var p011 = p010 + image.Stride.Z;
        var p111 = p110 + image.Stride.Z;

        return tz_1 * (*p000 * tx_1_ty_1 + *p100 * tx_ty_1 + *p010 * tx_1_ty + *p110 * tx_ty)
               +  tz * (*p001 * tx_1_ty_1 + *p101 * tx_ty_1 + *p011 * tx_1_ty + *p111 * tx_ty);
    }

    /// <summary>
    /// Same scheme for Vector3 values, with each float weight scaling all three components.
    /// </summary>
    public static unsafe Vector3 GetTrilinearUnsafe(this in PinnedSpan3D<Vector3> image, in Vector3 p)
    {
        int x = (int)p.X, y = (int)p.Y, z = (int)p.Z;
        float tx = p.X - x, ty = p.Y - y, tz = p.Z - z;
        float tx_1 = 1 - tx, ty_1 = 1 - ty, tz_1 = 1 - tz;
        
        float tx_1_ty_1 = tx_1 * ty_1;
        float tx_ty_1 = tx * ty_1;
        float tx_1_ty = tx_1 * ty;
        float tx_ty = tx * ty;

        var p000 = image.Pointer + x * image.Stride.X + y * image.Stride.Y + z * image.Stride.Z;
        var p100 = p000 + image.Stride.X;
        var p010 = p000 + image.Stride.Y;
        var p110 = p010 + image.Stride.X;
        var p001 = p000 + image.Stride.Z;
        var p101 = p100 + image.Stride.Z;
        var p011 = p010 + image.Stride.Z;
        var p111 = p110 + image.Stride.Z;

        return tz_1 * (*p000 * tx_1_ty_1 + *p100 * tx_ty_1 + *p010 * tx_1_ty + *p110 * tx_ty)
               +  tz * (*p001 * tx_1_ty_1 + *p101 * tx_ty_1 + *p011 * tx_1_ty + *p111 * tx_ty);
    }
    
    /// <summary>
    /// Double version: the fractional weights are held as double and applied to double samples.
    /// </summary>
    public static unsafe double GetTrilinearUnsafe(this in PinnedSpan3D<double> image, in DVector3 p)
    {
        int x = (int)p.X, y = (int)p.Y, z = (int)p.Z;
        double tx = p.X - x, ty = p.Y - y, tz = p.Z - z;
        double tx_1 = 1 - tx, ty_1 = 1 - ty, tz_1 = 1 - tz;
        
        double tx_1_ty_1 = tx_1 * ty_1;
        double tx_ty_1 = tx * ty_1;
        double tx_1_ty = tx_1 * ty;
        double tx_ty = tx * ty;

        var p000 = image.Pointer + x * image.Stride.X + y * image.Stride.Y + z * image.Stride.Z;
        var p100 = p000 + image.Stride.X;
        var p010 = p000 + image.Stride.Y;
        var p110 = p010 + image.Stride.X;
        var p001 = p000 + image.Stride.Z;
        var p101 = p100 + image.Stride.Z;
        var p011 = p010 + image.Stride.Z;
        var p111 = p110 + image.Stride.Z;

        return tz_1 * (*p000 * tx_1_ty_1 + *p100 * tx_ty_1 + *p010 * tx_1_ty + *p110 * tx_ty)
               +  tz * (*p001 * tx_1_ty_1 + *p101 * tx_ty_1 + *p011 * tx_1_ty + *p111 * tx_ty);
    }
}
