using System.Diagnostics;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Video.VideoRecording;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Controls
{
    /// <summary>
    /// The 3D map control: the window the session's swap chain presents to. It draws a frame of
    /// the session's viewports whenever a render is requested (streaming, shadow maps, the checked
    /// layers), drives the active flight animation, and answers the map control questions of the 2D
    /// side (checked and expanded layers, graphic elements) from the 3D layer states.
    /// </summary>
    public class ViewerControl : UserControl, IMapControl
    {
        private readonly Stopwatch frameClock = Stopwatch.StartNew();
        private double lastFrameTime;
        private bool renderRequested;

        /// <summary>Text shown instead of a frame while drawing is suspended (e.g. while the swap chain is recreated); null while drawing.</summary>
        public string? paintSuspended = "";

        /// <summary>Set while the docking window resizes, so no swap chain resize happens meanwhile.</summary>
        public bool IgnoreResizing;

        public bool showCursor { get; private set; } = true;

        public ViewerControl(MapViewerManager main, TreeViewAdv treeViewAdv)
        {
            Main = main;
            TreeViewAdv = treeViewAdv;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            UpdateMapVierName();
        }

        public MapViewerManager Main { get; }

        public TreeViewAdv TreeViewAdv { get; }

        public View3DSession Session => Main.View3dExtension.Session;

        public LayerNodeStates LayerNodeStates => Main.View3dExtension.Layer3DNodeStates;

        public OrderedUniqueLinkedList<BaseElement> GraphicElements { get; } = new OrderedUniqueLinkedList<BaseElement>();

        public bool CanBeClosed => true;

        public string MapViewerName { get; private set; } = "";

        public int MapControlIndex => 0;

        public bool IsInitialized => Session != null;

        public IAnimator? ActiveAnimator { get; set; }

        public bool IsAnimating => ActiveAnimator != null && !ActiveAnimator.Paused;

        /// <summary>No video is being recorded by this control.</summary>
        public bool IsRecording => false;

        public void UpdateMapVierName()
        {
            MapViewerName = "3D";
        }

        public void OnSpatRefChanged()
        {
            RequestRender();
        }

        public void RefreshMap(MapRefresh mapRefresh)
        {
            if (mapRefresh != MapRefresh.Nothing)
                RequestRender();
        }

        public void RefreshMapIfNeeded(BaseLayer layer, MapRefresh mapRefresh)
        {
            if (layer.IsRendered(LayerNodeStates))
                RefreshMap(mapRefresh);
        }

        public void UnLoadInternal()
        {
            ActiveAnimator?.StopAnimation();
            GraphicElements.Clear();
        }

        public bool IsExpanded(INode layer) => LayerNodeStates.IsExpanded(layer);

        public void SetExpanded(INode layer, bool setExpanded)
        {
            if (layer.IsLeaf)
                return;
            var treeNode = TreeViewAdv?.FindNodeByTag(layer);
            if (treeNode == null)
                LayerNodeStates.SetExpanded(layer, setExpanded);
            else if (setExpanded)
                treeNode.Expand();
            else
                treeNode.Collapse();
        }

        public bool IsChecked(BaseLayer layer) => LayerNodeStates.IsChecked(layer);

        public void SetChecked(BaseLayer layer, bool setChecked)
        {
            if (LayerNodeStates.SetChecked(layer, setChecked))
            {
                TreeViewAdv?.UpdateView();
                RequestRender();
            }
        }

        /// <summary>Shows or hides the layer as a texture draped on the surfaces.</summary>
        public void SetCheckedTexture(BaseLayer layer, bool setChecked)
        {
            if (Main.View3dExtension.LayerTextureStates.SetChecked(layer, setChecked))
            {
                TreeViewAdv?.UpdateView();
                RequestRender();
            }
        }

        public void HideCursor()
        {
            if (showCursor)
            {
                Cursor.Hide();
                showCursor = false;
            }
        }

        public void ShowCursor()
        {
            if (!showCursor)
            {
                Cursor.Show();
                showCursor = true;
            }
        }

        /// <summary>Draws a new frame as soon as the window gets to paint.</summary>
        public void RequestRender()
        {
            renderRequested = true;
            Invalidate();
        }

        public void RequestRenderFromOtherThread()
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(RequestRender);
        }

        /// <summary>Switches the 3D viewports between filled and wireframe drawing.</summary>
        public void changeFillMode()
        {
            Session.Prop.Wireframe = !Session.Prop.Wireframe;
            RequestRender();
        }

        /// <summary>The camera of the perspective view as a flight point at the given flight time.</summary>
        public FlightPoint GetCurrentCockpit(double time)
        {
            var view = Session.Views[3];
            return GetFlightPoint(time, view.GetWorldEyePosition(), view.vLook, view.vUp, false, view.FieldOfView,
                view.TargetHeight > 0 ? view.FieldOfView / view.TargetHeight : ViewSettings.DefaultPixelFieldOfView);
        }

        /// <summary>A flight point at a world position with a view's local look (the camera looks along -vLook) and up directions.</summary>
        public FlightPoint GetFlightPoint(double time, DVector3 wpos, Vector3 vLook, Vector3 vUp, bool usePixelFieldOfView, double fieldOfView, double pixelFieldOfView)
        {
            var transform = Session.Transform;
            Vector3 vRight = Vector3.Cross(vUp, vLook);
            return FlightPoint.CreateFlightPoint(time, wpos, -transform.getWorldFromLocalVector(vLook), transform.getWorldFromLocalVector(vRight),
                usePixelFieldOfView, fieldOfView, pixelFieldOfView);
        }

        /// <summary>Draws the session's DEM surface and the checked layers into the view.</summary>
        public void RenderObjects(ViewSettings view, ID3D11DeviceContext context)
        {
            var session = Session;
            session.DemMosaic.TryRender(view, context);
            tryRenderNodes(session.HiddenRoot.SubNodes, view, context);
            view.DrawAndClearBufferedInstances(view, context);
        }

        /// <summary>Draws the layers for a shadow map or viewshed depth map (no labels or transparencies are collected there).</summary>
        public void RenderObjectsEx(ViewSettings view, ID3D11DeviceContext context)
        {
            RenderObjects(view, context);
            view.ClearCollectedObjects();
        }

        /// <summary>Draws each of the nodes that is rendered with the 3D layer states.</summary>
        public void tryRenderNodes(IEnumerable<BaseLayer> nodes, ViewSettings view, ID3D11DeviceContext? context)
        {
            var states = LayerNodeStates;
            foreach (var node in nodes)
            {
                if (node.IsRendered(states))
                    node.tryRenderLayer(view, context!);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The swap chain covers the whole window.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var session = Session;
            if (session == null || paintSuspended != null)
            {
                e.Graphics.Clear(BackColor);
                if (!string.IsNullOrEmpty(paintSuspended))
                    TextRenderer.DrawText(e.Graphics, paintSuspended, Font, ClientRectangle, ForeColor);
                return;
            }
            if (!renderRequested)
                return;
            renderRequested = false;
            renderFrame(session);
        }

        private void renderFrame(View3DSession session)
        {
            double now = frameClock.Elapsed.TotalSeconds;
            double elapsed = now - lastFrameTime;
            lastFrameTime = now;
            if (IsAnimating)
                ActiveAnimator!.UpdateWorld(elapsed);

            using var contextLock = session.Content.TryGetImmediateContext();
            if (contextLock == null)
            {
                // The context is busy (e.g. symbol previews); try again on the next paint.
                RequestRenderFromOtherThread();
                return;
            }
            bool resourcesRequested = drawFrame(session, contextLock.Context, true);
            session.SwapChainWrap.Present(PresentInterval.One);

            if (resourcesRequested || IsAnimating || session.Streaming.IsStreaming)
                RequestRender();
        }

        /// <summary>
        /// Draws the viewports of the session into its render output (and with toSwapChain on to
        /// the swap chain); returns whether resources were requested for a later frame.
        /// </summary>
        private bool drawFrame(View3DSession session, ID3D11DeviceContext context, bool toSwapChain)
        {
            var main3DView = session.Views[3];

            bool resourcesRequested;
            lock (session.Streaming.SchedulingLock)
            {
                session.Streaming.FrameRenderStarted();
                session.PrepareRender();
                main3DView.updateViewmatrix();
            }
            session.Streaming.CheckStreamedResources(main3DView, in main3DView.Frustum, false);
            lock (session.Streaming.SchedulingLock)
            {
                if (session.Prop.Shadows || session.Prop.Viewshed)
                    session.CheckShadowMapsAndViewsheds(context, main3DView);

                session.GetUpdateLabelPlan(out bool processAllLabels, out bool makeLabelOverlapPlan);
                var target = session.RenderOutput.BeginFrameDefault(context);
                var bg = session.Prop.BgColor3DVp;
                var background = new Vortice.Mathematics.Color4(bg.R / 255f, bg.G / 255f, bg.B / 255f, 1f);
                for (int i = 0; i < 4; i++)
                {
                    var view = session.Views[i];
                    if (!view.isRendered(session.Views.ViewportMode))
                        continue;
                    view.SetRenderTarget(target);
                    view.UpdateRenderingOptions(session.Prop, session.ShadowMaps, processAllLabels, makeLabelOverlapPlan);
                    view.setActive(context, session.ShadowMaps, session.Viewsheds);
                    // Reversed depth: far is 0.
                    view.ClearViewport(context, background, 0f, session.ShadowMaps);
                    RenderObjects(view, context);
                    view.FinishRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, context);
                }
                if (toSwapChain)
                    session.RenderOutput.CopyToSwapChain(context);
                resourcesRequested = session.Streaming.FrameRenderEnded();
            }
            return resourcesRequested;
        }

        /// <summary>
        /// Records the animation from its start into a video file of width x height at frameRate
        /// frames per second (bit rates in bit/s): the render output is set to the video size,
        /// each frame is drawn (again while streamed resources still arrive, at most 50 times),
        /// read back and appended, and the animation is stepped by one frame period. The session
        /// draws with performanceRating meanwhile; window size, rating and drawing are restored
        /// afterwards.
        /// </summary>
        public void CreateVideo(string fileName, int width, int height, int frameRate, VideoRecording.VideoFormat format, bool mp4Vbr, int mp4Quality, int mp4Bitrate,
            bool wmvVbr, int wmvQuality, int wmvMaxBitrate, bool aviCompress, IAnimator animation, int performanceRating)
        {
            var session = Session;
            IVideoRecorder recorder = format switch
            {
                VideoRecording.VideoFormat.MP4 => new MFVideoRecorder(fileName, width, height, VideoInputPixelFormat.Format32bppArgb, frameRate, mp4Vbr, mp4Quality, mp4Bitrate),
                VideoRecording.VideoFormat.WMF => WmvVideoRecorder.Create(fileName, width, height, VideoInputPixelFormat.Format32bppArgb, frameRate, wmvVbr, wmvQuality, wmvMaxBitrate),
                _ => new AviWriter(fileName, width, height, frameRate, aviCompress),
            };
            paintSuspended = "";
            session.SetUsedPerformanceRating(performanceRating);
            try
            {
                session.ResizeRenderTarget(width, height, session.SwapChainWrap.RenderTargetFormat, false, false);
                animation.StartAnimation();
                int frameCount = (int)Math.Ceiling(animation.GetTotalAnimationTime() * frameRate) + 1;
                for (int i = 0; i < frameCount; i++)
                {
                    ImmediateContextLock? contextLock;
                    while ((contextLock = session.Content.TryGetImmediateContext()) == null)
                        Thread.Sleep(10);
                    using (contextLock)
                    {
                        var context = contextLock.Context;
                        for (int pass = 0; drawFrame(session, context, false) || session.Streaming.IsStreaming; pass++)
                        {
                            if (pass == 50)
                                break;
                            Thread.Sleep(20);
                        }
                        using var data = session.RenderOutput.GetRenderTargetData(context);
                        recorder.AppendNewFrame(i * 1000L / frameRate, 1000 / frameRate, data.Box.DataPointer, (int)data.Box.RowPitch);
                    }
                    animation.UpdateWorld(1.0 / frameRate);
                }
            }
            finally
            {
                recorder.Close();
                if (ActiveAnimator == animation)
                    animation.StopAnimation();
                paintSuspended = null;
                session.ResetUsedPerformanceRating();
                session.ResizeRenderTarget(true);
                RequestRender();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!IgnoreResizing && Session != null && ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                Session.ResizeRenderTarget(true);
                RequestRender();
            }
        }
    }
}
