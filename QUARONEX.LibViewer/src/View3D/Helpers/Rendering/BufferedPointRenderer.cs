/*
 * Accumulates point instances (position, size, color) and draws them through the view content's
 * DrawPoints, using the point type, base size and effect mode fixed at construction. Points are
 * flushed whenever MaxBufferedInstanceCount is reached, and End flushes the remainder, so End must
 * be called after the last RenderPoint. Each flush builds a temporary vertex buffer from the list
 * and disposes of it after drawing.
 */
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Effects;

using PointType = QUARONEX.LibGo.Drawing.Vector.PointType;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public sealed class BufferedPointRenderer
{
    public const int MaxBufferedInstanceCount = 20_000;

    private readonly ViewSettings view;
    private readonly ID3D11DeviceContext context;
    private readonly PointType pointType;
    private readonly float baseSize;
    private readonly EffectMode effectMode;
    private readonly List<InstancePositionSizeColor> list;
    /// <summary>
    /// A one-slot array handed to DrawPoints; each flush overwrites slot 0 with the new buffer.
    /// </summary>
    private VertexBuffer<InstancePositionSizeColor>[] arr = new VertexBuffer<InstancePositionSizeColor>[1];

    public BufferedPointRenderer(ViewSettings view, ID3D11DeviceContext context, PointType pointType, float baseSize, EffectMode effectMode, int startCapacity = 1)
    {
        this.view = view;
        this.context = context;
        this.pointType = pointType;
        this.baseSize = baseSize;
        this.effectMode = effectMode;
        // The start capacity is clamped to the flush threshold, since the list never holds more
        // than that.
        this.list = new List<InstancePositionSizeColor>(Math.Min(startCapacity, MaxBufferedInstanceCount));
    }

    public void Begin()
    {
    }

    public void RenderPoint(in Vector3 lpos, in Color4 pointColor, float pointSize)
    {
        this.list.Add(new InstancePositionSizeColor(lpos, pointSize, pointColor));
        // The 20,000th point triggers a draw and clears the list, so no buffer exceeds 20,000
        // points.
        if (this.list.Count >= MaxBufferedInstanceCount)
        {
            this.renderPoints();
        }
    }

    private void renderPoints()
    {
        Span<InstancePositionSizeColor> span = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(this.list);
        var buffer = this.arr[0] = VertexBuffer.New(this.view.Content.Device, span);
        try
        {
            this.view.Content.DrawPoints(this.view, this.context, this.pointType, this.effectMode, this.baseSize, this.arr);
        }
        finally
        {
            // The buffer is released whether or not DrawPoints throws. The list is cleared only
            // after a successful draw.
            buffer?.Dispose();
        }
        this.list.Clear();
    }

    public void End()
    {
        if (this.list.Count > 0)
        {
            this.renderPoints();
        }
    }
}
