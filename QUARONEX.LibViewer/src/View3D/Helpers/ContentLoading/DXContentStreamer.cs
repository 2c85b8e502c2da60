using System.Threading;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
    /// <summary>
    /// Decides per frame which streamed resources (tiles of the layers that are
    /// <see cref="IDXResourceContainer"/>s) are drawn, loaded or dropped, within the graphics cache
    /// budget, and loads them on a worker thread (or in the render thread when asked to).
    /// </summary>
    public sealed class DXContentStreamer : IDisposable
    {
        private readonly View3DSession session;

        /// <summary>Held while resources are scheduled or drawn, so their state does not change meanwhile.</summary>
        public readonly object SchedulingLock = new();

        /// <summary>The resources of the last schedule: drawn ones by priority first, the ones to delete last.</summary>
        public List<IDXResource> SortedResources { get; private set; } = new();

        private readonly Queue<IDXResource> loadQueue = new();
        private readonly Queue<Label3D> labelQueue = new();
        private readonly AutoResetEvent workAvailable = new(false);
        private readonly Thread worker;
        private volatile bool disposed;
        private int pauseCount;
        private bool loading;
        private bool resourcesChanged;
        private bool resourcesRequested;
        private long loadedBytes;

        public DXContentStreamer(View3DSession session)
        {
            this.session = session;
            worker = new Thread(workerLoop) { IsBackground = true, Name = "DXContentStreamer" };
            worker.Start();
        }

        /// <summary>True while resources wait to be loaded or one is being loaded.</summary>
        public bool IsStreaming
        {
            get
            {
                lock (loadQueue)
                    return loading || loadQueue.Count > 0 || labelQueue.Count > 0;
            }
        }

        /// <summary>True while the render thread loads the resources itself (no worker).</summary>
        public bool IsStreamingSameThread { get; private set; }

        public long LoadedBytes => Interlocked.Read(ref loadedBytes);

        public void AddResourceLoadedBytes(long bytes) => Interlocked.Add(ref loadedBytes, bytes);

        public void SubtractResourceLoadedBytes(long bytes) => Interlocked.Add(ref loadedBytes, -bytes);

        /// <summary>Asks for a new schedule (and a redraw) after the current frame.</summary>
        public void RequestResources()
        {
            resourcesRequested = true;
        }

        public void SetScheduledOrStreamedResourcesChanged()
        {
            resourcesChanged = true;
        }

        /// <summary>A label whose texture is made by the worker instead of the render thread.</summary>
        public void AddRenderedLabel(Label3D label)
        {
            lock (loadQueue)
            {
                if (!labelQueue.Contains(label))
                    labelQueue.Enqueue(label);
            }
            workAvailable.Set();
        }

        public void ResetResourceCanBeDrawnIfChanged()
        {
            if (!resourcesChanged)
                return;
            resourcesChanged = false;
            foreach (var r in SortedResources)
                r.ResetCanBeDrawn();
        }

        public void FrameRenderStarted()
        {
            ResetResourceCanBeDrawnIfChanged();
        }

        /// <summary>Drops what the schedule marked for deletion; returns whether new resources were asked for.</summary>
        public bool FrameRenderEnded()
        {
            lock (SchedulingLock)
            {
                foreach (var r in SortedResources)
                {
                    if (r.State != ResourceState.WillBeDeleted || !r.IsLoaded)
                        continue;
                    r.DisposeStreamedResources();
                    r.IsLoaded = false;
                    r.IsReady = false;
                    resourcesChanged = true;
                }
            }
            bool requested = resourcesRequested;
            resourcesRequested = false;
            return requested;
        }

        /// <summary>Schedules the resources for the view and loads the missing ones (here or on the worker).</summary>
        public void CheckStreamedResources(ViewSettings view, in BoundingFrustumEx frustum, bool streamInSameThread)
        {
            IsStreamingSameThread = streamInSameThread;
            lock (SchedulingLock)
            {
                ComputeResourcesToBeRendered(view.vOrigin, frustum, frustum);
            }
            if (streamInSameThread)
            {
                while (loadNext()) { }
            }
            else
            {
                workAvailable.Set();
            }
        }

        /// <summary>
        /// Lists the priorities of all streamed resources for the two frusta (e.g. both eyes), keeps
        /// the most urgent per resource and fills the budget with the drawn ones in that order.
        /// </summary>
        public void ComputeResourcesToBeRendered(in DVector3 origin, in BoundingFrustumEx frustum1, in BoundingFrustumEx frustum2)
        {
            var priorities = new List<DXResourcePriority>();
            var containers = session.HiddenRoot.NodeAndSubNodesRecursive.OfType<IDXResourceContainer>().Append(session.DemMosaic).ToList();
            foreach (var c in containers)
                c.ComputePriorities(priorities, origin, frustum1);
            if (!frustum1.Equals(frustum2))
            {
                foreach (var c in containers)
                    c.ComputePriorities(priorities, origin, frustum2);
            }

            var best = new Dictionary<IDXResource, DXResourcePriority>();
            foreach (var p in priorities)
            {
                if (!best.TryGetValue(p.Resource, out var old))
                    best[p.Resource] = p;
                else
                    best[p.Resource] = new DXResourcePriority(p.Resource, p.IsDrawn || old.IsDrawn,
                        p.IsAlwaysScheduled || old.IsAlwaysScheduled, Math.Min(p.Priority, old.Priority));
            }

            var list = new UniqueResourceList((long) session.Config.MaxGraCacheMB * 1024 * 1024);
            foreach (var p in best.Values.Where(p => p.IsDrawn || p.IsAlwaysScheduled).OrderBy(p => p.Priority))
            {
                if (!p.Resource.AddRequiredResources(list) && !p.IsAlwaysScheduled)
                    break;
            }

            var sorted = new List<IDXResource>(list.Items.Count);
            var toLoad = new List<IDXResource>();
            foreach (var r in list.Items)
            {
                r.IsScheduled = true;
                r.State = r.IsLoaded ? ResourceState.WillBeDrawn : ResourceState.RequestNotSend;
                sorted.Add(r);
                if (!r.IsLoaded)
                    toLoad.Add(r);
            }
            foreach (var r in best.Keys.Concat(SortedResources))
            {
                if (list.Contains(r) || !r.IsLoaded || sorted.Contains(r))
                    continue;
                r.IsScheduled = false;
                r.State = ResourceState.WillBeDeleted;
                sorted.Add(r);
            }
            SortedResources = sorted;
            resourcesChanged = true;

            lock (loadQueue)
            {
                loadQueue.Clear();
                foreach (var r in toLoad)
                    loadQueue.Enqueue(r);
            }
        }

        /// <summary>Drops the resources that wait to be loaded.</summary>
        public void CancelLoading()
        {
            lock (loadQueue)
            {
                loadQueue.Clear();
                labelQueue.Clear();
            }
        }

        /// <summary>Stops loading (and waits for the resource being loaded) until <see cref="ResumeLoading"/>.</summary>
        public void TerminateLoading()
        {
            lock (loadQueue)
            {
                pauseCount++;
                while (loading)
                    Monitor.Wait(loadQueue);
            }
        }

        public void ResumeLoading()
        {
            lock (loadQueue)
            {
                if (pauseCount > 0)
                    pauseCount--;
            }
            workAvailable.Set();
        }

        public void DisposeStreamedResources()
        {
            TerminateLoading();
            try
            {
                CancelLoading();
                lock (SchedulingLock)
                {
                    foreach (var c in session.HiddenRoot.NodeAndSubNodesRecursive.OfType<IDXResourceContainer>().Append(session.DemMosaic))
                        c.DisposeStreamedResources();
                    SortedResources = new();
                }
            }
            finally
            {
                ResumeLoading();
            }
        }

        private void workerLoop()
        {
            while (!disposed)
            {
                workAvailable.WaitOne();
                while (!disposed && loadNext()) { }
            }
        }

        /// <summary>Loads one label texture or resource; false when nothing is left or loading is paused.</summary>
        private bool loadNext()
        {
            Label3D? label = null;
            IDXResource? resource = null;
            lock (loadQueue)
            {
                if (pauseCount > 0)
                    return false;
                if (labelQueue.Count > 0)
                    label = labelQueue.Dequeue();
                else if (loadQueue.Count > 0)
                    resource = loadQueue.Dequeue();
                else
                    return false;
                loading = true;
            }
            try
            {
                if (label != null)
                {
                    label.LoadTexture(SymbolCacheInstance.DefaultSymbolCacheInstance, out _);
                }
                else if (resource != null && resource.IsScheduled && !resource.IsLoaded)
                {
                    resource.CreateStreamedResources();
                    resource.IsLoaded = true;
                    resourcesChanged = true;
                    resourcesRequested = true;
                }
            }
            finally
            {
                lock (loadQueue)
                {
                    loading = false;
                    Monitor.PulseAll(loadQueue);
                }
            }
            return true;
        }

        public void Dispose()
        {
            disposed = true;
            CancelLoading();
            workAvailable.Set();
            worker.Join();
            workAvailable.Dispose();
        }
    }
}
