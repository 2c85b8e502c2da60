using System;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using TreeViewAdv = QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv;

namespace QUARONEX.LibViewer.View3D.Forms
{
    /// <summary>
    /// The 3D viewer panel hosted by DockableView3DForm: the toolbar, the layer tree beside the
    /// viewer control (or in its own dock window when the tree is separate) and a message line.
    /// </summary>
    public partial class View3DForm : UserControl
    {
        private readonly DockableView3DForm dockableForm;
        private View3DSession session;
        private MainToolstripHelper toolstripHelper;
        private string currentMessage;

        /// <summary>The control the session's swap chain presents to.</summary>
        public readonly ViewerControl viewer;

        /// <summary>Animation states read by the toolbar helper; updated by OnMainStatesChanged.</summary>
        public bool animationActive, animationPaused = true, canStartAnimation, canCreateVideo;

        /// <summary>Raised by OnMainStatesChanged after the animation states are updated.</summary>
        public event Action MainStatesChanged;

        /// <summary>The area-of-interest layer the loaded extent was taken from (null for a plain extent).</summary>
        public AoiLayer LoadedAoiLayer { get; private set; }

        public View3DForm(DockableView3DForm dockableForm)
        {
            this.dockableForm = dockableForm;
            InitializeComponent();
            viewer = new ViewerControl(dockableForm.Main, view3DTreeControl.Tree) { Dock = DockStyle.Fill };
            splitContainer.Panel2.Controls.Add(viewer);
            foreach (StereoTechnique technique in Enum.GetValues(typeof(StereoTechnique)))
            {
#pragma warning disable CS0612
                if (technique == StereoTechnique.NVIDIA3dVision)
                    continue;
#pragma warning restore CS0612
                var item = new ToolStripMenuItem(technique.ToString()) { Tag = technique };
                item.Click += StereoItemOnClick;
                toolStripDropDownButton_Stereo.DropDownItems.Add(item);
            }
        }

        public View3DTreeControl View3DTreeControl => view3DTreeControl;

        public TreeViewAdv TreeViewAdv => view3DTreeControl.Tree;

        public ViewerControl GetViewer() => viewer;

        /// <summary>
        /// Applies the viewer settings that shape this window: the selected-features count column
        /// of the tree is shown when the setting includes 3D views (as MapViewerForm.UpdateGui for 2D).
        /// </summary>
        public void UpdateGui()
        {
            var setting = dockableForm.Main.OtherSettings.SelectedFeaturesCountColumn;
            view3DTreeControl.SetFeatureCountColumnVisible(setting is LibViewer.Helpers.ViewerSettingEnum.Only3D or LibViewer.Helpers.ViewerSettingEnum.Both);
        }

        /// <summary>Connects the toolbar to the session; called once the session is built.</summary>
        public void Init(View3DSession session)
        {
            this.session = session;
            toolstripHelper = new MainToolstripHelper(session, toolStrip.Invalidate, btnRecordCurrentPos, btnCreateVideo, btnStartAnimation, btnJumpFwd,
                btnJumpBwd, btnStopAnimation, toolStripButton_Shading, toolStripButton_Shadows, toolStripButton_Viewsheds, toolStripButton_SendLayers);
            UpdateMultiUserButtons();
        }

        /// <summary>Disposes the session; the session disposes this control (and reads the last camera position from it first).</summary>
        public void DisposeSession()
        {
            var s = session;
            s?.Dispose();
            session = null;
        }

        #region Layer tree

        public bool TOCVisible
        {
            get => !splitContainer.Panel1Collapsed;
            set
            {
                splitContainer.Panel1Collapsed = !value || TOCIsSeparate;
                toolStripButton_TOC.Checked = value;
            }
        }

        public int TOCSize
        {
            get => splitContainer.SplitterDistance;
            set
            {
                if (value > 0 && value < splitContainer.Width)
                    splitContainer.SplitterDistance = value;
            }
        }

        private bool tocIsSeparate;

        /// <summary>
        /// True while the layer tree is shown in its own dock window; setting false takes the tree
        /// back into this panel.
        /// </summary>
        public bool TOCIsSeparate
        {
            get => tocIsSeparate;
            set
            {
                tocIsSeparate = value;
                if (!value && view3DTreeControl.Parent != splitContainer.Panel1)
                {
                    view3DTreeControl.Parent?.Controls.Remove(view3DTreeControl);
                    view3DTreeControl.Dock = DockStyle.Fill;
                    splitContainer.Panel1.Controls.Add(view3DTreeControl);
                }
                splitContainer.Panel1Collapsed = value || !toolStripButton_TOC.Checked;
            }
        }

        private void toolStripButton_TOC_Click(object sender, EventArgs e)
        {
            if (TOCIsSeparate)
            {
                dockableForm.DockableView3DTreeForm.Hide();
                TOCIsSeparate = false;
                TOCVisible = true;
            }
            else
                TOCVisible = !TOCVisible;
        }

        #endregion

        #region Button states

        /// <summary>
        /// Updates the animation states from the active animator and the selection, then raises
        /// MainStatesChanged.
        /// </summary>
        public void OnMainStatesChanged()
        {
            if (session == null)
                return;
            var animator = viewer.ActiveAnimator;
            animationActive = animator != null;
            animationPaused = animator == null || animator.Paused;
            var selected = session.Selection.SelectedLayers.Count == 1 ? session.Selection.GetFirstSelected() : null;
            canStartAnimation = selected != null && selected.HasAnimator;
            canCreateVideo = canStartAnimation && !animationActive;
            MainStatesChanged?.Invoke();
        }

        /// <summary>A layer was checked or unchecked outside the tree; refresh the states and the view.</summary>
        public void OnDrawableChecked()
        {
            OnMainStatesChanged();
            viewer.RequestRender();
        }

        public void PauseResumeActiveAnimator()
        {
            var animator = viewer.ActiveAnimator;
            if (animator != null)
            {
                animator.Paused = !animator.Paused;
                OnMainStatesChanged();
                viewer.RequestRender();
            }
        }

        public void SetStereoButtons()
        {
            var current = session?.Prop.StereoTechnique ?? StereoTechnique.Disabled;
            foreach (ToolStripMenuItem item in toolStripDropDownButton_Stereo.DropDownItems)
                item.Checked = (StereoTechnique)item.Tag == current;
        }

        public void SetFirstPersonButton()
        {
            toolStripButton_FirstPerson.Checked = session != null && session.Config.FirstPersonMode;
        }

        public void FullScreenChanged()
        {
            toolStripButton_Fullscreen.Checked = session != null && session.Prop.Fullscreen;
        }

        public void UpdateMultiUserButtons()
        {
            bool connected = session?.Client != null;
            toolStripButton_MultiUser.Checked = connected;
            toolStripButton_SendLayers.Visible = connected;
            OnMainStatesChanged();
        }

        public void setNextViewButton(bool enabled)
        {
            btnNextView.Enabled = enabled;
        }

        public void setPrevViewButton(bool enabled)
        {
            btnPrevView.Enabled = enabled;
        }

        #endregion

        #region Messages

        /// <summary>
        /// Shows a message on the message line for the given time; an important message is
        /// highlighted.
        /// </summary>
        public void ShowMessage(string message, bool important, int durationMs)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowMessage(message, important, durationMs)));
                return;
            }
            currentMessage = message;
            labelMessage.Text = message;
            labelMessage.ForeColor = important ? Color.DarkRed : SystemColors.ControlText;
            labelMessage.Visible = true;
            messageTimer.Stop();
            messageTimer.Interval = Math.Max(1, durationMs);
            messageTimer.Start();
        }

        /// <summary>The message now shown, or null.</summary>
        public string GetCurrentMessage() => currentMessage;

        public void LogException(Exception e, string message)
        {
            GlobalLog.LogWarning(e, message);
            ShowMessage(message, true, 3000);
        }

        private void messageTimer_Tick(object sender, EventArgs e)
        {
            messageTimer.Stop();
            currentMessage = null;
            labelMessage.Text = string.Empty;
            labelMessage.Visible = false;
        }

        #endregion

        #region Extent and position

        /// <summary>
        /// Sets the extent the scene is loaded for; a new session (or a session whose extent is
        /// unchanged) returns to the stored position, else the view is reset to the full extent.
        /// </summary>
        public void Set3DViewerExtent(AoiLayer aoiLayer, Extent extent, bool clipWithLoadedExtent, Stored3DViewerExtentAndPosition lastExtentAndPosition, bool isNewSession)
        {
            LoadedAoiLayer = aoiLayer;
            var transform = session.Transform;
            var box = new DBoundingBox(ref extent, transform.LoadedWorldBBox.Min.Z, transform.LoadedWorldBBox.Max.Z);
            session.HandleGlobalTransformChanges(transform.SetSceneBBox(box, box, clipWithLoadedExtent, transform.Exaggeration, session.Main.SpatialReference));
            // The layers work out their 3D extent and resources for the new scene (Dispose stops them again).
            DrawNodes.View3DStarted(session.HiddenRoot.SubNodes, session);
            transform.InvalidateWorldBBox();
            session.InvalidateShadowMapsAndViewsheds();

            if (lastExtentAndPosition != null && (isNewSession || lastExtentAndPosition.Extent.Equals(extent)))
                Set3DViewerPosition(lastExtentAndPosition.Position);
            else
                session.Views.ResetView(true);
        }

        public Stored3DViewerExtentAndPosition Get3DViewerExtentAndPosition()
        {
            return new Stored3DViewerExtentAndPosition(Get3DViewerPosition(), session.Transform.LoadedWorldExtent);
        }

        /// <summary>Eye position, world look direction and move speed of the perspective view.</summary>
        public Stored3DViewerPosition Get3DViewerPosition()
        {
            var view = session.Views[3];
            var direction = -session.Transform.getWorldFromLocalVector(view.vLook);
            return new Stored3DViewerPosition(view.GetWorldEyePosition(), direction, session.Transform.SpatialReference, session.UserInput.MoveSpeed);
        }

        /// <summary>Puts the perspective camera at the stored position, looking along the stored direction.</summary>
        public void Set3DViewerPosition(Stored3DViewerPosition position)
        {
            var view = session.Views[3];
            var look = -session.Transform.getLocalFromWorldVector(position.Direction);
            if (look == Vector3.Zero)
                look = Vector3.UnitY;
            look = Vector3.Normalize(look);
            var right = Vector3.Cross(Vector3.UnitZ, look);
            right = right.LengthSquared() < 1e-12f ? Vector3.UnitX : Vector3.Normalize(right);
            view.vOrigin = position.Location.Vec3;
            view.vLook = look;
            view.vRight = right;
            view.vUp = Vector3.Cross(look, right);
            view.updateViewmatrix();
            session.UserInput.MoveSpeed = position.MoveSpeed;
            session.Views.saveCurrentView();
            viewer.RequestRender();
        }

        public void ZoomToFullExtent()
        {
            session?.Views.ResetView(true);
        }

        #endregion

        #region Toolbar

        private void btnPrevView_Click(object sender, EventArgs e) => session?.Views.prevSavedView();

        private void btnNextView_Click(object sender, EventArgs e) => session?.Views.nextSavedView();

        private void btnFullExtent_Click(object sender, EventArgs e) => ZoomToFullExtent();

        private void StereoItemOnClick(object sender, EventArgs e)
        {
            if (session != null)
                session.Prop.StereoTechnique = (StereoTechnique)((ToolStripItem)sender).Tag;
        }

        private void toolStripButton_FirstPerson_Click(object sender, EventArgs e)
        {
            if (session != null)
            {
                session.Config.FirstPersonMode = !session.Config.FirstPersonMode;
                SetFirstPersonButton();
            }
        }

        private void toolStripButton_Fullscreen_Click(object sender, EventArgs e)
        {
            if (session != null)
                session.Prop.Fullscreen = !session.Prop.Fullscreen;
        }

        private void toolStripButton_InputConfig_Click(object sender, EventArgs e)
        {
            if (session != null)
                new InputConfigurationForm(session.Config, session.UserInput).ShowDialogEx(this);
        }

        private void toolStripButton_MultiUser_Click(object sender, EventArgs e)
        {
            session?.StartMultiUser();
        }

        #endregion
    }
}
