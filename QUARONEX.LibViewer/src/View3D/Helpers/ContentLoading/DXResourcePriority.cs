namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// A resource with its streaming priority (lower loads first) and whether it is drawn this frame.
/// </summary>
public readonly struct DXResourcePriority
{
    public readonly IDXResource Resource;

    public readonly bool IsDrawn;

    /// <summary>Set for resources scheduled whatever their priority (e.g. root tiles).</summary>
    public readonly bool IsAlwaysScheduled;

    public readonly float Priority;

    public DXResourcePriority(IDXResource resource, bool isDrawn, bool isAlwaysScheduled, float priority)
    {
        Resource = resource;
        IsDrawn = isDrawn;
        IsAlwaysScheduled = isAlwaysScheduled;
        Priority = priority;
    }
}
