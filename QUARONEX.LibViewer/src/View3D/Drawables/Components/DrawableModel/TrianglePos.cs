/*
 * Holds the three corner positions of one triangle as plain mutable fields.
 */
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public struct TrianglePos
{
    public Vector3 A;
    public Vector3 B;
    public Vector3 C;

    public TrianglePos(Vector3 a, Vector3 b, Vector3 c)
    {
        A = a;
        B = b;
        C = c;
    }
}
