using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation
{
    /// <summary>
    /// Something outside the layer tree (e.g. other users of a multi-user session) whose world box
    /// widens the total scene box.
    /// </summary>
    public interface IAdditionalWorldObject
    {
        DBoundingBox BoundingBox { get; }
    }
}
