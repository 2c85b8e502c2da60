/*
 * Shows the users of a View3DSession's multi-user client in a data grid and keeps an auto-hide
 * checkbox in step with the session. Initialize stores the session and subscribes to
 * MultiUserChanged and MultiUserAutoHideChanged. Those handlers refill the grid or the checkbox
 * and then invoke the supplied callback. Checkbox edits in the grid are committed to the bound
 * User objects on mouse-up. A double-click on the picture or name of a tracked other user copies
 * that user's scene settings and starts a two-point camera flight from the current cockpit to that
 * user's head pose. The Disposed event removes the session subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.MultiUser;

namespace QUARONEX.LibViewer.View3D.Controls
{
    /// <summary>
    /// Lists session users in a grid bound to User properties and flies the camera to a tracked
    /// other user on double-click.
    /// </summary>
    public class MultiUserUserControl : UserControl
    {
        /// <summary>
        /// Callback supplied to Initialize and invoked after each session-driven refresh; it may be
        /// null.
        /// </summary>
        private Action infoChangedAction;

        /// <summary>
        /// Set only by Initialize; every handler except OnDisposed uses it without a null check, so
        /// Initialize must run before the grid or checkbox is used.
        /// </summary>
        private View3DSession session;

        private System.ComponentModel.IContainer components;

        private DoubleBufferedDataGridView doubleBufferedDataGridView1;

        private CheckBox checkBoxAutoHide;

        private Panel panel1;

        private DataGridViewCheckBoxColumn ColumnVisible;

        private DataGridViewImageColumn ColumnIMage;

        private DataGridViewTextBoxColumn ColumnName;

        private DataGridViewCheckBoxColumn ColumnLabel;

        private DataGridViewCheckBoxColumn ColumnViewDirection;

        public MultiUserUserControl()
        {
            this.InitializeComponent();
            // The grid's Tag carries handleCellClick as a delegate taking the cell and a
            // double-click flag.
            this.doubleBufferedDataGridView1.Tag = new Func<DataGridViewCell, bool, bool>(this.handleCellClick);
            // Replaces the designer's fixed 32 with a DPI-scaled height, e.g. 48 at a scaling of
            // 1.5.
            this.doubleBufferedDataGridView1.RowTemplate.Height = (int)(32f * GuiHelpers.DpiScaling);
            // Hooked so that the session stops calling into this control once it is disposed.
            this.Disposed += this.OnDisposed;
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            // Initialize was never called, so there is nothing to unsubscribe.
            if (this.session == null)
            {
                return;
            }

            this.session.MultiUserChanged -= SessionOnMultiUserChanged;
            this.session.MultiUserAutoHideChanged -= SessionOnMultiUserAutoHideChanged;
        }

        /// <summary>
        /// Both handlers run once after subscribing so the checkbox and grid show the current
        /// state; infoChangedAction is therefore invoked twice here.
        /// </summary>
        public void Initialize(View3DSession session, Action infoChangedAction)
        {
            this.session = session;
            this.infoChangedAction = infoChangedAction;
            this.session.MultiUserChanged += this.SessionOnMultiUserChanged;
            this.session.MultiUserAutoHideChanged += this.SessionOnMultiUserAutoHideChanged;
            this.SessionOnMultiUserAutoHideChanged();
            this.SessionOnMultiUserChanged();
        }

        private void SessionOnMultiUserAutoHideChanged()
        {
            // Setting Checked raises CheckedChanged, which writes the same value back to the
            // session.
            this.checkBoxAutoHide.Checked = this.session.MultiUserAutoHideModels;
            this.infoChangedAction?.Invoke();
        }

        private void SessionOnMultiUserChanged()
        {
            // With no client the array is null and the grid is emptied.
            this.ShowUsers(this.session.Client?.AllUsers.ToArray());
            this.infoChangedAction?.Invoke();
        }

        public void ShowUsers(User[] users)
        {
            // Without this the grid would add a column for every public User property next to the
            // five designer columns bound by DataPropertyName.
            this.doubleBufferedDataGridView1.AutoGenerateColumns = false;
            // Rebinding builds new rows, so the gray style below has to be applied again on every
            // refresh.
            this.doubleBufferedDataGridView1.DataSource = users;
            // Only the first row's name is grayed.
            if (this.doubleBufferedDataGridView1.RowCount > 0)
            {
                // Row 0 is the first User in AllUsers order, and the double-click handler also
                // skips that row.
                this.doubleBufferedDataGridView1.Rows[0].Cells[this.ColumnName.Index].Style = new DataGridViewCellStyle
                {
                    ForeColor = Color.Gray,
                    SelectionForeColor = Color.LightGray
                };
            }
        }

        private void doubleBufferedDataGridView1_MouseUp(object sender, MouseEventArgs e)
        {
            // With EditOnEnter a checkbox toggle stays pending in the cell; EndEdit commits it to
            // the bound User right away.
            this.doubleBufferedDataGridView1.EndEdit();
            // Invalidate(true) repaints the grid and its child controls, so the committed value
            // and the blank cells from CellPainting show at once.
            this.doubleBufferedDataGridView1.Invalidate(true);
        }

        private void doubleBufferedDataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have index -1 and are excluded before the row's item is cast to User.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !((User)this.doubleBufferedDataGridView1.Rows[e.RowIndex].DataBoundItem).IsOtherUser && this.doubleBufferedDataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewCheckBoxCell)
            {
                // For a user that is not IsOtherUser, checkbox cells paint only their background,
                // so no box is drawn.
                e.PaintBackground(e.ClipBounds, true);
                e.Handled = true;
            }
        }

        private void checkBoxAutoHide_CheckedChanged(object sender, EventArgs e)
        {
            this.session.MultiUserAutoHideModels = this.checkBoxAutoHide.Checked;
        }

        private bool handleCellClick(DataGridViewCell cell, bool isDoubleClick)
        {
            // Acts only on a double-click in the image or name column while a client exists; the
            // result is always false.
            if (isDoubleClick && (cell.ColumnIndex == this.ColumnIMage.Index || cell.ColumnIndex == this.ColumnName.Index) && this.session.Client != null)
            {
                // The bound item is a User because DataSource is always a User array.
                User user = (User)this.doubleBufferedDataGridView1.Rows[cell.RowIndex].DataBoundItem;
                // A user that is not another user, or whose head lacks the IsTracked flag, gets no
                // flight.
                if (user.IsOtherUser && (user.State.Head.Flags & UserObjectFlags.IsTracked) == UserObjectFlags.IsTracked)
                {
                    UserObjectState head = user.State.Head;
                    // Waypoint 0 is the current camera at time 0; waypoint 1 is filled in below
                    // with the target head pose.
                    FlightPoint[] waypoints = new FlightPoint[2]
                    {
                    this.session.Viewer.GetCurrentCockpit(0.0),
                    null
                    };
                    // The same 0.5 is the arrival time of the second waypoint and the time passed
                    // to UpdateWorld in VR.
                    float flightTime = 0.5f;
                    double pitch;
                    double yaw;
                    // The head's local +Z and +X axes, rotated by its orientation, give the view
                    // and right directions GetPitchYaw needs.
                    Vector3 viewDirection = Vector3.TransformNormal(new Vector3(0f, 0f, 1f), Matrix4x4.CreateFromQuaternion(head.Orientation));
                    QUARONEX.LibGo.Vector.DVector3 direction = QUARONEX.LibGo.Helpers.VectorConversion.ToDVector(ref viewDirection);
                    Vector3 rightDirection = Vector3.TransformNormal(new Vector3(1f, 0f, 0f), Matrix4x4.CreateFromQuaternion(head.Orientation));
                    QUARONEX.LibGo.Vector.DVector3 right = QUARONEX.LibGo.Helpers.VectorConversion.ToDVector(ref rightDirection);
                    FlightPoint.GetPitchYaw(direction, right, out pitch, out yaw);
                    // The target takes the head's X and Y as position and its Z as Height, with a
                    // fixed FieldOfView of 45 and the default pixel field of view.
                    waypoints[1] = new FlightPoint
                    {
                        PositionX = head.Position.X,
                        PositionY = head.Position.Y,
                        Height = head.Position.Z,
                        AboveGround = false,
                        Pitch = pitch,
                        Yaw = yaw,
                        Time = flightTime,
                        UsePixelFieldOfView = false,
                        FieldOfView = 45.0,
                        PixelFieldOfView = ViewSettings.DefaultPixelFieldOfView
                    };
                    FlightLineInterpolation flight = new FlightLineInterpolation(waypoints, true);
                    FlightAnimator flightAnimator = new FlightAnimator(this.session, new FlightAnimationSettings(), null, flight, true, true, false, false, false);
                    // Scene properties are taken from the target user before the animation starts.
                    if (this.session.Prop.Exaggeration != user.State.Exaggeration)
                    {
                        this.session.Prop.Exaggeration = user.State.Exaggeration;
                    }
                    bool isVR = VRSystemHelpers.IsVR(this.session.Prop.StereoTechnique);
                    // The world scale is copied unless in VR with the head flagged
                    // AvatarScaleOnly.
                    if (!isVR || (user.State.Head.Flags & UserObjectFlags.AvatarScaleOnly) == 0)
                    {
                        this.session.Prop.OculusWorldScale = user.State.VrScale;
                    }
                    // Runs whether or not either property changed, and before the animation
                    // starts.
                    this.session.Extension.OnScenePropsChanged();
                    this.session.Main.ProjectWasChanged();
                    flightAnimator.StartAnimation();
                    if (isVR)
                    {
                        // Passes the same time as the final waypoint's Time.
                        flightAnimator.UpdateWorld(flightTime);
                    }
                    this.session.Viewer.RequestRender();
                }
            }

            return false;
        }

        private void doubleBufferedDataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row 0, column 0 and header cells never reach handleCellClick.
            if (e.RowIndex > 0 && e.ColumnIndex > 0)
            {
                // The result of handleCellClick is ignored here.
                this.handleCellClick(this.doubleBufferedDataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex], isDoubleClick: true);
            }
        }

        /// <summary>
        /// Only the designer components are disposed here; the base Dispose raises Disposed, which
        /// runs OnDisposed to detach the session handlers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It sets five columns in the order Visible, HeadImage, UserName,
        /// ShowLabel and ShowViewDirection, each bound by DataPropertyName. It also sets
        /// EditOnEnter editing and full-row selection, and loads texts and positions from the
        /// resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiUserUserControl));
            this.doubleBufferedDataGridView1 = new DoubleBufferedDataGridView();
            this.checkBoxAutoHide = new CheckBox();
            this.panel1 = new Panel();
            this.ColumnVisible = new DataGridViewCheckBoxColumn();
            this.ColumnIMage = new DataGridViewImageColumn();
            this.ColumnName = new DataGridViewTextBoxColumn();
            this.ColumnLabel = new DataGridViewCheckBoxColumn();
            this.ColumnViewDirection = new DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)this.doubleBufferedDataGridView1).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // doubleBufferedDataGridView1
            // 
            this.doubleBufferedDataGridView1.AllowUserToAddRows = false;
            this.doubleBufferedDataGridView1.AllowUserToDeleteRows = false;
            this.doubleBufferedDataGridView1.AllowUserToResizeColumns = false;
            this.doubleBufferedDataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.doubleBufferedDataGridView1, "doubleBufferedDataGridView1");
            this.doubleBufferedDataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.doubleBufferedDataGridView1.Columns.AddRange(new DataGridViewColumn[]
            {
                this.ColumnVisible,
                this.ColumnIMage,
                this.ColumnName,
                this.ColumnLabel,
                this.ColumnViewDirection
            });
            this.doubleBufferedDataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            this.doubleBufferedDataGridView1.Name = "doubleBufferedDataGridView1";
            this.doubleBufferedDataGridView1.RowHeadersVisible = false;
            this.doubleBufferedDataGridView1.RowTemplate.Height = 32;
            this.doubleBufferedDataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.doubleBufferedDataGridView1.CellDoubleClick += this.doubleBufferedDataGridView1_CellDoubleClick;
            this.doubleBufferedDataGridView1.CellPainting += this.doubleBufferedDataGridView1_CellPainting;
            this.doubleBufferedDataGridView1.MouseUp += this.doubleBufferedDataGridView1_MouseUp;
            // 
            // checkBoxAutoHide
            // 
            resources.ApplyResources(this.checkBoxAutoHide, "checkBoxAutoHide");
            this.checkBoxAutoHide.Name = "checkBoxAutoHide";
            this.checkBoxAutoHide.UseVisualStyleBackColor = true;
            this.checkBoxAutoHide.CheckedChanged += this.checkBoxAutoHide_CheckedChanged;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBoxAutoHide);
            this.panel1.Controls.Add(this.doubleBufferedDataGridView1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ColumnVisible
            // 
            this.ColumnVisible.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ColumnVisible.DataPropertyName = "Visible";
            resources.ApplyResources(this.ColumnVisible, "ColumnVisible");
            this.ColumnVisible.Name = "ColumnVisible";
            this.ColumnVisible.Resizable = DataGridViewTriState.True;
            this.ColumnVisible.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // ColumnIMage
            // 
            this.ColumnIMage.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ColumnIMage.DataPropertyName = "HeadImage";
            resources.ApplyResources(this.ColumnIMage, "ColumnIMage");
            this.ColumnIMage.ImageLayout = DataGridViewImageCellLayout.Zoom;
            this.ColumnIMage.Name = "ColumnIMage";
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.DataPropertyName = "UserName";
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            // 
            // ColumnLabel
            // 
            this.ColumnLabel.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ColumnLabel.DataPropertyName = "ShowLabel";
            resources.ApplyResources(this.ColumnLabel, "ColumnLabel");
            this.ColumnLabel.Name = "ColumnLabel";
            // 
            // ColumnViewDirection
            // 
            this.ColumnViewDirection.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ColumnViewDirection.DataPropertyName = "ShowViewDirection";
            resources.ApplyResources(this.ColumnViewDirection, "ColumnViewDirection");
            this.ColumnViewDirection.Name = "ColumnViewDirection";
            // 
            // MultiUserUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "MultiUserUserControl";
            ((System.ComponentModel.ISupportInitialize)this.doubleBufferedDataGridView1).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
