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
