namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Streaming state of an <see cref="IDXResource"/> in the current frame.
/// </summary>
[Flags]
public enum ResourceState
{
    None = 0,
    RequestNotSend = 1,
    WillBeDrawn = 2,
    WillBeDeleted = 4,
}
