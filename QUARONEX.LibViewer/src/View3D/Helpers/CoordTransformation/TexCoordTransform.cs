/*
 * Maps world coordinates into a normalized texture space and back. On each axis the box's Min
 * becomes 0 and its Max becomes 1. The constructor caches the origin and diagonal once, and every
 * conversion is tex = (world - origin) / diagonal or its inverse.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using Vortice.Mathematics;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

public partial class TexCoordTransform
{
    private readonly DVector3 wOrigin;
    private readonly DVector3 wDiagonal;

    public TexCoordTransform(DBoundingBox wbbox)
    {
        wOrigin = wbbox.Min;
        wDiagonal = wbbox.getDiag();
        // A flat or inverted box gives a diagonal of zero or less, and replacing it with 1 keeps
        // the divisions finite. For example, a box with both Z values at 100 maps height 101 to
        // tex Z 1.
        if (wDiagonal.X <= 0)
            wDiagonal.X = 1;
        if (wDiagonal.Y <= 0)
            wDiagonal.Y = 1;
        if (wDiagonal.Z <= 0)
            wDiagonal.Z = 1;
    }

    /// <summary>
    /// Cache. Precalculated result of WorldBBox.Min.
    /// </summary>
    public DVector3 WorldOrigin => wOrigin;

    /// <summary>
    /// Cache. Precalculated result of WorldBBox.getDiag().
    /// </summary>
    public DVector3 WorldDiagonal => wDiagonal;

    public DBoundingBox getWorldFromTex(in BoundingBox bbox)
    {
        var minWorld = getWorldFromTex(bbox.Min);
        var maxWorld = getWorldFromTex(bbox.Max);
        return new DBoundingBox(ref minWorld, ref maxWorld);
    }

    public DVector3 getWorldFromTex(in Vector3 tpos) => new DVector3(tpos.X * wDiagonal.X + wOrigin.X, tpos.Y * wDiagonal.Y + wOrigin.Y, tpos.Z * wDiagonal.Z + wOrigin.Z);

    public Vector3 getTexFromWorld(in DVector3 wpos) => new Vector3((float)((wpos.X - wOrigin.X) / wDiagonal.X), (float)((wpos.Y - wOrigin.Y) / wDiagonal.Y), (float)((wpos.Z - wOrigin.Z) / wDiagonal.Z));

    public double getWorldFromTexZ(float texz) => texz * wDiagonal.Z + wOrigin.Z;

    /// <summary>
    /// Same mapping as getTexFromWorld, expressed as an offset of -origin followed by a scale of
    /// 1/diagonal.
    /// </summary>
    public OffsetScaleTransform3D GetTexFromWorldTransform() => new OffsetScaleTransform3D(-wOrigin, wDiagonal.Inversed());

    public Vector2 getTexFromWorld(DVector2 wpos) => new Vector2((float)((wpos.X - wOrigin.X) / wDiagonal.X), (float)((wpos.Y - wOrigin.Y) / wDiagonal.Y));

    public float getTexFromWorldZ(double wHeight) => (float)((wHeight - wOrigin.Z) / wDiagonal.Z);

    public float getTexFromWorldZLen(double wZLen) => (float)(wZLen / wDiagonal.Z);

}
