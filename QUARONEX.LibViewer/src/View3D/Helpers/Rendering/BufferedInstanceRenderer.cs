/*
 * Batches instance matrices for one instance renderer so that runs of instances sharing an effect
 * mode are drawn with a single instanced call. The first matrix buffered into an empty batch
 * registers the renderer in the view's BufferedInstanceRenderers collection, so the view can later
 * call DrawAndClearBufferedInstances or ClearBufferedInstances, which empty the batch and
 * unregister it. A change of effect mode or a full batch draws the pending batch immediately, and
 * the renderer stays registered.
 */
using QUARONEX.LibViewer.View3D.Effects;
using System.Diagnostics;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public sealed class BufferedInstanceRenderer : QUARONEX.LibGo.Helpers.IDisposableEx
{
    public readonly IInstanceRenderer Renderer;
    public readonly int MaxCount;

    public static bool CollectStackTrace = true;

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void trackInstance() => QUARONEX.LibGo.Helpers.UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? System.Environment.StackTrace : null);

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void stopTracking() => QUARONEX.LibGo.Helpers.UndisposedObjectTracker.StopTracking(this);
    bool QUARONEX.LibGo.Helpers.IDisposableEx.UsageWrapped { get; set; }

    private readonly List<Effects.InstanceMatrix> list = new();
    private EffectMode effectMode;

    #region Construction, Destruction

    public BufferedInstanceRenderer(IInstanceRenderer renderer, int maxCount = 1024)
    {
        this.Renderer = renderer;
        this.MaxCount = maxCount;
    }

    public void DrawInstanceBuffered(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context, EffectMode effectMode, in Effects.InstanceMatrix matrix)
    {
        if (this.list.Count > 0)
        {
            // The cap is checked before adding, so a batch never exceeds MaxCount: with the
            // default 1024, the 1025th call draws the 1024 pending matrices and then buffers the
            // new one.
            if (this.effectMode != effectMode || this.list.Count >= this.MaxCount)
            {
                drawAndClearBufferedInstances(view, context);
                // Updated only after the flush, because the flush draws the old batch with the
                // previous mode.
                this.effectMode = effectMode;
            }
            this.list.Add(matrix);
            return;
        }
        this.list.Add(matrix);
        this.effectMode = effectMode;
        // Registration happens only on the empty-to-nonempty transition, so an internal flush
        // followed by an add does not register the renderer a second time.
        view.BufferedInstanceRenderers.Add(this);
    }

    private void drawAndClearBufferedInstances(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
    {
        var arr = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(this.list);
        switch (arr.Length)
        {
            // A single instance is drawn directly, with no vertex buffer.
            case 1:
                this.Renderer.Draw(view, context, this.effectMode, in arr[0]);
                break;
            default:
                // The instance buffer lives only for this one DrawInstanced call.
                using (var buffer = VertexBuffer.New(view.Content.Device, arr))
                {
                    this.Renderer.DrawInstanced(view, context, this.effectMode, buffer);
                }
                break;
        }
        this.list.Clear();
    }

    public void DrawAndClearBufferedInstances(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
    {
        if (this.list.Count > 0)
        {
            drawAndClearBufferedInstances(view, context);
            view.BufferedInstanceRenderers.Remove(this);
        }
    }

    public void ClearBufferedInstances(ViewSettings view)
    {
        if (this.list.Count > 0)
        {
            this.list.Clear();
            view.BufferedInstanceRenderers.Remove(this);
        }
    }

    public void Dispose()
    {
        // A usage-wrapped instance only logs an error and returns, leaving its batch untouched.
        if (((QUARONEX.LibGo.Helpers.IDisposableEx)this).UsageWrapped)
        {
            QUARONEX.LibGo.Helpers.GlobalLog.LogError(LibGo.Helpers.LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
            return;
        }
        this.list.Clear();
    }
    #endregion
}
