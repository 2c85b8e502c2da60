namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// The resources needed for a frame, each once, within a byte budget: Add refuses a resource
/// that would exceed it, which stops the caller's walk.
/// </summary>
public sealed class UniqueResourceList
{
    private readonly HashSet<IDXResource> set = new();
    private readonly List<IDXResource> list = new();
    private readonly long maxBytes;
    private long bytes;

    public UniqueResourceList(long maxBytes)
    {
        this.maxBytes = maxBytes;
    }

    public IReadOnlyList<IDXResource> Items => list;

    public bool Contains(IDXResource resource) => set.Contains(resource);

    public bool Add(IDXResource resource)
    {
        if (set.Contains(resource))
        {
            return true;
        }

        if (bytes + resource.TotalBytesRequired > maxBytes)
        {
            return false;
        }

        set.Add(resource);
        list.Add(resource);
        bytes += resource.TotalBytesRequired;
        return true;
    }
}
