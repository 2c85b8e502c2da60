using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public partial class PolyBufferPart<TP> : IDisposable
    where TP : DGeometry
{
    // Worldcoordinates do not get rendered very well, so we need localcoords that point to the origin.
    // ReSharper disable once InconsistentNaming
    public TP Geometry;
    /// <summary>
    /// The local coordinates of the meshes are relative to this origin.
    /// </summary>
    public DVector3 Origin;
    public DBoundingBox WorldBBox;
    public PolyMeshBuffer PolyMesh;
    public ILineBuffer LineMesh;
    public PointSymbolBuffer PointSymbols;

    /// <summary>
    /// Takes the geometry and sets the origin and world box of this part: the origin is the centre
    /// of the geometry's extent at the buffer's base height (plus its offset), or, with vertex
    /// heights, at the middle of the vertex heights. The transforms give local coordinates
    /// relative to the origin; with vertex heights the offset height is added to each vertex.
    /// </summary>
    public void Init(PolyBuffer<TP> buffer, TP geometry, GlobalCoordTransform transform, out OffsetScaleTransform transform2D, out OffsetScaleTransform3D transform3D)
    {
        Geometry = geometry;
        var extent = geometry.Extent;
        double zMin, zMax;
        if (buffer.UseBaseHeight)
        {
            zMin = zMax = buffer.BaseHeight + buffer.OffsetHeight;
        }
        else
        {
            zMin = double.MaxValue;
            zMax = double.MinValue;
            foreach (var path in geometry.EnumeratePaths())
            {
                if (!path.IsZAware)
                    continue;
                foreach (var h in path.PointHeights)
                {
                    zMin = Math.Min(zMin, h);
                    zMax = Math.Max(zMax, h);
                }
            }
            if (zMin > zMax)
                zMin = zMax = 0;
            zMin += buffer.OffsetHeight;
            zMax += buffer.OffsetHeight;
        }

        var center = extent.Center;
        Origin = new DVector3(center.X, center.Y, buffer.UseBaseHeight ? zMin : (zMin + zMax) / 2);
        // A negative extrusion hangs below the base, as the walls are built.
        WorldBBox = new DBoundingBox(extent, Math.Min(zMin, zMin + buffer.ExtrusionHeight), Math.Max(zMax, zMax + buffer.ExtrusionHeight));

        transform2D = transform.GetLocalFromWorldTransform2D(new DVector2(Origin.X, Origin.Y));
        transform3D = transform.GetLocalFromWorldTransform(buffer.UseBaseHeight ? Origin : new DVector3(Origin.X, Origin.Y, Origin.Z - buffer.OffsetHeight));
    }

    /// <summary>
    /// PointSymbols is not disposed here, only cleared of the other two meshes.
    /// </summary>
    public void Dispose()
    {
        if (PolyMesh != null)
        {
            PolyMesh.Dispose();
            PolyMesh = null;
        }
        if (LineMesh != null)
        {
            LineMesh.Dispose();
            LineMesh = null;
        }
    }
}
