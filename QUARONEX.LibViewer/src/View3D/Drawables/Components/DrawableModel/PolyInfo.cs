/*
 * Records per-polygon vertex counts and their fan-triangulated total, or signals that the data is
 * already a plain triangle list. For example, counts [3, 4] give TriangleCount 3 and PolyList,
 * while [3, 3] or an empty array give TriangleList and a null PolyInfo.
 */
namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public class PolyInfo
{
    public readonly int TriangleCount;
    public readonly int[] VertCountPerPoly;

    public static PolyInfo CreatePolyInfo(
        int[] vertCountPerPoly,
        out PrimitiveType primitiveType)
    {
        bool allTriangles = true;
        int triangleCount = 0;
        foreach (int vertCount in vertCountPerPoly)
        {
            allTriangles &= vertCount == 3;
            triangleCount += vertCount - 2;
        }
        if (allTriangles)
        {
            primitiveType = PrimitiveType.TriangleList;
            return null;
        }
        primitiveType = PrimitiveType.PolyList;
        return new PolyInfo(triangleCount, vertCountPerPoly);
    }

    private PolyInfo(int triangleCount, int[] vertCountPerPoly)
    {
        TriangleCount = triangleCount;
        VertCountPerPoly = vertCountPerPoly;
    }
}
