/*
 * Provides three small helpers for the 3D view: a disposable handle that unlocks a DXContent's
 * Direct3D immediate context, a record of where a ray hit, and a controller that ties a set of
 * toolbar buttons to a View3DSession. The controller attaches click handlers and the form's
 * MainStatesChanged event in its constructor and detaches the same ones in Dispose. Each click
 * changes session state and then has the session or form announce it. MainStatesChanged runs
 * UpdateButtons, which copies session state back into button images, enabled flags and checked
 * marks.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Xml.Schema;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Forms;
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Helpers {
    /// <summary>
    /// Takes no lock itself; Dispose only releases one through Content.UnlockImmediateContext. So
    /// an instance should be built only once the context is already locked, and disposed exactly
    /// once, usually by a using block, since each extra Dispose unlocks again.
    /// </summary>
    public sealed class ImmediateContextLock : IDisposable {
        public readonly DXContent Content;
        public readonly ID3D11DeviceContext Context;

        public ImmediateContextLock(DXContent content, ID3D11DeviceContext context) {
            Content = content;
            Context = context;
        }

        public void Dispose() {
            Content.UnlockImmediateContext();
        }
    }

    /// <summary>
    /// Holds a hit point, its distance value and an optional object for the part that was hit. The
    /// ray constructor builds the point as Position + Direction * dist: a ray from (0,0,0) with
    /// direction (10,0,0) and dist 0.25 gives (2.5,0,0).
    /// </summary>
    public readonly struct IntersectInformation {
        public readonly DVector3 isec;
        public readonly double Dist;
        public readonly object pickedPart;

        public IntersectInformation(in DVector3 isec, double dist, object pickedPart = null) {
            this.isec = isec;
            this.Dist = dist;
            this.pickedPart = pickedPart;
        }

        /// <summary>
        /// The hit dist along the ray (0 at its start, 1 at its end).
        /// </summary>
        public IntersectInformation(in DRay ray, double dist, object pickedPart = null)
            : this(ray.Position + ray.Direction * new DVector3(dist, dist, dist), dist, pickedPart) {
        }

        /// <summary>
        /// Value for a miss: zero point, no picked part, and Dist 1.0, the end of the ray under the
        /// 0-to-1 convention, so it is never closer than a hit lying on the ray segment.
        /// </summary>
        public static readonly IntersectInformation NoIntersection = new IntersectInformation(DVector3.Zero, 1.0, null);
    }

    /// <summary>
    /// Of the ten buttons, the record, video and send-layers buttons may be null and are skipped
    /// throughout. The other seven must be non-null, because their handlers are attached, detached
    /// and updated without null checks.
    /// </summary>
    public sealed class MainToolstripHelper : IDisposable {
        readonly View3DSession session;
        readonly Action redrawAction;
        readonly ToolStripButton btnRecordCurrentPos, btnCreateVideo, btnStartAnimation, btnJumpFwd, btnJumpBwd, btnStopAnimation,
            toolStripButton_Shading, toolStripButton_Shadows, toolStripButton_Viewsheds, toolStripButton_SendLayers;

        /// <summary>
        /// The start/pause button shows imagePlay while the animation is paused and imagePause
        /// otherwise.
        /// </summary>
        readonly Image imagePlay = ResLibViewerImages.control_play;
        readonly Image imagePause = ResLibViewerImages.control_pause;

        public MainToolstripHelper(View3DSession session, Action redrawAction, ToolStripButton btnRecordCurrentPos, ToolStripButton btnCreateVideo, ToolStripButton btnStartAnimation, ToolStripButton btnJumpFwd, 
            ToolStripButton btnJumpBwd, ToolStripButton btnStopAnimation, ToolStripButton toolStripButton_Shading, ToolStripButton toolStripButton_Shadows, 
            ToolStripButton toolStripButton_Viewsheds, ToolStripButton toolStripButton_SendLayers) {
            this.session = session;
            this.redrawAction = redrawAction;
            this.btnRecordCurrentPos = btnRecordCurrentPos;
            this.btnCreateVideo = btnCreateVideo;
            this.btnStartAnimation = btnStartAnimation;
            this.btnJumpFwd = btnJumpFwd;
            this.btnJumpBwd = btnJumpBwd;
            this.btnStopAnimation = btnStopAnimation;
            this.toolStripButton_Shading = toolStripButton_Shading;
            this.toolStripButton_Shadows = toolStripButton_Shadows;
            this.toolStripButton_Viewsheds = toolStripButton_Viewsheds;
            this.toolStripButton_SendLayers = toolStripButton_SendLayers;
            // Every OnMainStatesChanged raised by the form, including those raised by the click
            // handlers below, re-runs UpdateButtons. Dispose must remove this subscription, or the
            // form's event keeps the helper reachable.
            session.View3DForm.MainStatesChanged += UpdateButtons;

            if (btnRecordCurrentPos != null)
                btnRecordCurrentPos.Click += BtnRecordCurrentPosOnClick;

            if (btnCreateVideo != null)
                btnCreateVideo.Click += BtnCreateVideoOnClick;

            btnStartAnimation.Click += BtnStartAnimationOnClick;
            btnJumpFwd.Click += BtnJumpFwdOnClick;
            btnJumpBwd.Click += BtnJumpBwdOnClick;
            btnStopAnimation.Click += BtnStopAnimationOnClick;
            toolStripButton_Shading.Click += ToolStripButtonShadingOnClick;
            toolStripButton_Shadows.Click += ToolStripButtonShadowsOnClick;
            toolStripButton_Viewsheds.Click += ToolStripButtonViewshedsOnClick;
            if (toolStripButton_SendLayers != null)
                toolStripButton_SendLayers.Click += ToolStripButtonSendLayersOnClick;

            // Initial sync, so the buttons match the session before any state-change event
            // arrives.
            UpdateButtons();
        }

        void BtnRecordCurrentPosOnClick(object sender, EventArgs e) {
            var viewer = session.Main;
            var layerName = ResLibViewerStrings.ViewPoint;
            // SuggestLayerName with true yields the name to use. A null or empty result ends the
            // click without adding a layer.
            layerName = viewer.SuggestLayerName(layerName, true);

            if (!string.IsNullOrEmpty(layerName)) {
                // Cockpit 0's position is reduced to 2D and tagged with the viewer's spatial
                // reference. Its height, pitch, yaw and field-of-view settings are copied onto the
                // new layer.
                var curPos = session.Viewer.GetCurrentCockpit(0);
                var viewPointLayer = new ViewPointLayer(viewer, layerName, new DPoint(curPos.Position.getVec2(), viewer.SpatialReference), null) {
                    Height = curPos.Height,
                    Pitch = curPos.Pitch,
                    Yaw = curPos.Yaw,
                    UsePixelFieldOfView = curPos.UsePixelFieldOfView,
                    FieldOfView = curPos.FieldOfView,
                    PixelFieldOfView = curPos.PixelFieldOfView
                };

                // After adding, the new layer is first selected and then made the current tree
                // node.
                viewer.AddLayers(viewPointLayer);
                session.Selection.SetSelectedLayer(viewPointLayer);
                session.Tree.SetCurrentNodeByTag(viewPointLayer);
            }
        }

        void ToolStripButtonShadowsOnClick(object sender, EventArgs e) {
            // Passes the inverted flag to SetShadows instead of writing the property directly.
            session.SetShadows(!session.Prop.Shadows);
        }

        void ToolStripButtonViewshedsOnClick(object sender, EventArgs e)
        {
            // The property is flipped first, so the invalidation, the scene notification and the
            // state-change event all see the new value. The state-change event refreshes the
            // checked mark through UpdateButtons; then the project is marked changed and a render
            // is requested.
            session.Prop.Viewshed = !session.Prop.Viewshed;
            session.Viewsheds.InvalidateViewsheds();
            session.Extension.OnScenePropsChanged();
            session.View3DForm.OnMainStatesChanged();
            session.Main.ProjectWasChanged();
            session.Viewer.RequestRender();
        }

        void ToolStripButtonSendLayersOnClick(object sender, EventArgs e) {
            session.SendSelectedLayers();
        }

        void ToolStripButtonShadingOnClick(object sender, EventArgs e) {
            // Same sequence as the viewshed toggle, but on the DEM properties. It also refreshes
            // the selected layers' property form, so that form shows the new shading value.
            session.Extension.DemProps.Shading = !session.Extension.DemProps.Shading;
            session.Extension.OnDemPropsChanged();
            session.View3DForm.OnMainStatesChanged();
            session.Main.RefreshSelectedLayersPropertiesForm();
            session.Main.ProjectWasChanged();
            session.Viewer.RequestRender();
        }

        void BtnStopAnimationOnClick(object sender, EventArgs e) {
            session.StopAnimation();
        }

        void BtnJumpBwdOnClick(object sender, EventArgs e) {
            if (session.Viewer.ActiveAnimator != null) {
                // Steps the active animation back by 2; the forward button passes +2.
                // ActiveAnimator is read again afterwards and tested for null, and a render is
                // requested only if no animator is left or it is paused.
                session.Viewer.ActiveAnimator.UpdateWorld(-2);

                if (session.Viewer.ActiveAnimator == null || session.Viewer.ActiveAnimator.Paused)
                    session.Viewer.RequestRender();
            }
        }

        void BtnJumpFwdOnClick(object sender, EventArgs e) {
            if (session.Viewer.ActiveAnimator != null) {
                session.Viewer.ActiveAnimator.UpdateWorld(+2);

                if (session.Viewer.ActiveAnimator == null || session.Viewer.ActiveAnimator.Paused)
                    session.Viewer.RequestRender();
            }
        }

        void BtnStartAnimationOnClick(object sender, EventArgs e) {
            session.StartPauseAnimation();
        }

        void BtnCreateVideoOnClick(object sender, EventArgs e) {
            // A video is offered only when exactly one layer is selected and GetAnimator(true)
            // returns an animator for it; otherwise the click does nothing. The dialog is modal
            // and owned by the 3D form.
            if (session.Selection.SelectedLayers.Count == 1) {
                var layer = session.Selection.GetFirstSelected();
                var a = layer.GetAnimator(true);

                if (a != null) {
                    new CreateVideoForm(session, a).ShowDialogEx(session.View3DForm);
                }
            }
        }

        void UpdateButtons() {
            var q = session.View3DForm;

            // The viewshed button is hidden, not just disabled, unless the ViewshedVisualization
            // extension is enabled in the app config.
            toolStripButton_Viewsheds.Available = session.Main.AppConfig.IsExtensionEnabled("ViewshedVisualization");

            btnStartAnimation.Image = q.animationPaused ? imagePlay : imagePause;

            if (btnCreateVideo != null)
                btnCreateVideo.Enabled = q.canCreateVideo;

            // Start/pause stays enabled while an animation is active so it can pause it, even when
            // no new animation could start. Jump and stop need an active animation.
            btnStartAnimation.Enabled = q.canStartAnimation | q.animationActive;
            btnJumpFwd.Enabled = q.animationActive;
            btnJumpBwd.Enabled = q.animationActive;
            btnStopAnimation.Enabled = q.animationActive;
            toolStripButton_Shading.Checked = session.Extension.DemProps.Shading;
            toolStripButton_Shadows.Checked = session.Prop.Shadows;
            toolStripButton_Viewsheds.Checked = session.Prop.Viewshed;

            // Sending needs a client and a non-empty selection whose layers are all sendable. All
            // returns true on an empty selection, so the count test is what rules that case out.
            if (toolStripButton_SendLayers != null)
                toolStripButton_SendLayers.Enabled = session.Client != null && session.Selection.SelectedLayers.Count > 0 && session.Selection.SelectedLayers.All(d => d.IsSendable);
            // The optional redraw callback runs at the end of every update.
            redrawAction?.Invoke();
        }

        /// <summary>
        /// Detaches exactly what the constructor attached, with the same null checks.
        /// </summary>
        public void Dispose() {
            session.View3DForm.MainStatesChanged -= UpdateButtons;

            if (btnRecordCurrentPos != null)
                btnRecordCurrentPos.Click -= BtnRecordCurrentPosOnClick;

            if (btnCreateVideo != null)
                btnCreateVideo.Click -= BtnCreateVideoOnClick;

            btnStartAnimation.Click -= BtnStartAnimationOnClick;
            btnJumpFwd.Click -= BtnJumpFwdOnClick;
            btnJumpBwd.Click -= BtnJumpBwdOnClick;
            btnStopAnimation.Click -= BtnStopAnimationOnClick;
            toolStripButton_Shading.Click -= ToolStripButtonShadingOnClick;
            toolStripButton_Shadows.Click -= ToolStripButtonShadowsOnClick;
            toolStripButton_Viewsheds.Click -= ToolStripButtonViewshedsOnClick;

            if (toolStripButton_SendLayers != null)
                toolStripButton_SendLayers.Click -= ToolStripButtonSendLayersOnClick;
        }
    }
}
