/*
 * Collects vertices in a list and turns them into GPU vertex buffers of up to MaxVertexCount each;
 * GetBuffers must be called last to flush the remainder. Add skips the size check, so a later
 * Check flushes every pending vertex into one buffer, even beyond the limit.
 */
using System.Runtime.InteropServices;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class VertexBuffersCreator<TV>(ID3D11Device device, int startCapacity, int maxVertexCount = 20000) where TV : unmanaged, IVertexData
{
    private readonly int MaxVertexCount = maxVertexCount;
    private readonly ID3D11Device device = device;
    /// <summary>
    /// Capacity is clamped to at least 1 and at most max + 2: a start of 50000 with the default
    /// limit gives 20002.
    /// </summary>
    private readonly List<TV> list = new (Math.Max(1, Math.Min(maxVertexCount + 2, startCapacity)));
    private readonly List<VertexBuffer<TV>> createdBuffers = new (1);

    public void AddAndCheck(in TV vertex)
    {
        list.Add(vertex);
        if (list.Count >= MaxVertexCount)
        {
            createBuffer();
        }
    }
    public void Add(in TV vertex)
    {
        list.Add(vertex);
    }
    public void Check()
    {
        if (list.Count >= MaxVertexCount)
        {
            createBuffer();
        }
    }
    private void createBuffer()
    {
        // The span reads the list's storage directly, so the buffer is built before Clear, after
        // which Add reuses that storage.
        var nb = VertexBuffer.New(device, CollectionsMarshal.AsSpan(list));
        createdBuffers.Add(nb);
        list.Clear();
    }
    public VertexBuffer<TV>[] GetBuffers()
    {
        if (list.Count > 0)
        {
            createBuffer();
        }
        // Earlier buffers are kept, so a second call returns them again along with any new ones.
        return createdBuffers.ToArray();
    }
}
