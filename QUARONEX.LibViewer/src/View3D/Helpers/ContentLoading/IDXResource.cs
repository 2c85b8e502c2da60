using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// A resource (tile) whose GPU data is streamed in and out by the view: its priority and
/// visibility decide whether it is loaded, its state tells whether it is drawn or dropped.
/// </summary>
public interface IDXResource
{
    bool IsScheduled { get; set; }

    bool IsLoaded { get; set; }

    bool IsReady { get; set; }

    bool WasRefined { get; }

    bool CanBeDrawn { get; }

    bool AllowParallelStreaming { get; }

    int TotalBytesRequired { get; }

    int CurrentBytesLoaded { get; }

    int PrimitiveCount { get; }

    ResourceState State { get; set; }

    IDXResource? Parent { get; }

    IEnumerable<IDXResource>? EnumerateSubTiles();

    bool IsVisible(in DVector3 origin, in BoundingFrustumEx frustum);

    DXResourcePriority ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus);

    /// <summary>Adds this resource and the ones it needs to be drawn; false when the list is full.</summary>
    bool AddRequiredResources(UniqueResourceList list);

    void CreateStreamedResources();

    void DisposeStreamedResources();

    void ResetCanBeDrawn();
}
