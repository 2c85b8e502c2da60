using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Holds streamed resources: lists them with their priorities for a view and drops their GPU data.
/// </summary>
public interface IDXResourceContainer
{
    void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum);

    void DisposeStreamedResources();
}
