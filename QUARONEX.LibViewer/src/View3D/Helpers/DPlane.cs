/*
 * A plane stored as Normal·p + D = 0. The point-and-normal constructor sets D = -Normal·point so
 * that the point lies on the plane, and it does not normalize the normal.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers;

public readonly struct DPlane
{
    public readonly DVector3 Normal;

    public readonly double D;

    public DPlane(DVector3 point, DVector3 normal)
    {
        Normal = normal;
        D = -DVector3.Dot(ref normal, ref point);
    }

    public DPlane(DVector3 value, double d)
    {
        Normal = value;
        D = d;
    }
}
