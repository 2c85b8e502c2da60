/*
 * Edits the flight points of a flight line layer in a grid bound to the layer's point array, and
 * marks the selected point on the map with a highlight element added to the viewer's graphics.
 * Menu commands change the height, view or time values of points, or delete vertices from the
 * layer geometry, and then redraw the maps. The checkboxes write interpolation and absolute yaw
 * and pitch flags straight to the layer. Closing first checks that times start at 0 and strictly
 * increase, and cancels the close otherwise. A valid close sets heights above ground, notifies the
 * layer and removes the highlight. Double-clicking a row header moves the active 2D or 3D view to
 * that point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.Forms
{
    public partial class FlightPointsForm : Form
    {
        /// <summary>
        /// Supplies the highlight symbology and is passed to every SetHeightsAboveGround call.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Highlight for the selected grid row. Its geometry is null until a row is selected.
        /// </summary>
        private readonly ShapeElement selectedPointElement;
        private readonly FlightLineLayer flightLineLayer;

        /// <summary>
        /// Each access reads the layer's current array. This is why rebinding after a delete shows
        /// the new points.
        /// </summary>
        FlightPoint[] flightPoints => flightLineLayer.FlightPoints;

        /// <summary>
        /// The highlight is registered before the designer controls exist, so it is in place before
        /// any selection event can set its geometry.
        /// </summary>
        public FlightPointsForm(MapViewerManager main, FlightLineLayer flightLineLayer)
        {
            this.main = main;

            this.flightLineLayer = flightLineLayer;

            // Created with no geometry, so it draws nothing until SelectionChanged gives it a
            // point.
            selectedPointElement = new ShapeElement("FlightPoint", null, main.FeatureEditingSettings.DeleteVertexSymbology);
            // Removed again in OnFormClosing, but only after a close whose times pass the check.
            this.main.GraphicElements.Add(selectedPointElement);

            InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            Text += " " + flightLineLayer.Name;

            // Only the designer columns are shown, each bound through its DataPropertyName.
            dataGridView1.AutoGenerateColumns = false;

            // Binding happens after InitializeComponent, so the checkbox assignments below already
            // fire their CheckedChanged handlers.
            dataGridView1.DataSource = flightPoints;

            // Each assignment fires its handler only if the value differs from the unchecked
            // default.
            checkBox_linearInterpolation.Checked = this.flightLineLayer.LinearInterpolation;

            // Yaw is set before pitch. If the layer has absolute yaw on, the yaw handler has
            // already checked pitch and written true to the layer, so the next line reads true.
            checkBox_absoluteYaw.Checked = this.flightLineLayer.AbsoluteYaw;

            checkBox_absolutePitch.Checked = this.flightLineLayer.AbsolutePitch;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Repositions the highlight on every selection change and redraws only the graphics phase.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count > 0)
            {
                // Only the first entry of SelectedRows is marked, even when several rows are
                // selected. The position is wrapped in the spatial reference of the layer's
                // manager.
                selectedPointElement.geometry = new DPoint(((FlightPoint)dataGridView1.SelectedRows[0].DataBoundItem).Position, flightLineLayer.Main.SpatialReference);
            }
            else
            {
                selectedPointElement.geometry = null;
            }
            flightLineLayer.Main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// The first point must have time 0, and each later time must be strictly greater than the
        /// one before. Expects at least one point.
        /// </summary>
        public bool CheckPointsValid()
        {
            // Commits the cell being edited so the check sees its value.
            dataGridView1.EndEdit();

            // An empty array throws here instead of reaching a message box.
            if (flightPoints[0].Time != 0)
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Invalid_time_set_in_row__0___please_check_your_entries_, flightPoints[0].Time), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return false;
            }

            // Starting below 0 lets the first point, already known to be 0, pass the loop.
            double minTime = -1;

            for (int i = 0; i < flightPoints.Length; i++)
            {
                FlightPoint p = flightPoints[i];
                // Example: times 0, 5, 5 fail on the third point because 5 <= 5. Times 0, 5, 7
                // pass. The message is formatted with the offending time.
                if (p.Time <= minTime)
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Invalid_time_set_in_row__0___please_check_your_entries_, p.Time), Text,
                                                      MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return false;
                }
                minTime = p.Time;
            }

            return true;
        }

        /// <summary>
        /// Validation runs before any write-back, so a cancelled close leaves the layer's heights
        /// and highlight untouched.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // On invalid times the close is cancelled. The base call still runs so Closing
            // handlers see the cancel.
            if (!CheckPointsValid())
            {
                e.Cancel = true;

                base.OnFormClosing(e);
                return;
            }

            base.OnFormClosing(e);

            // Heights are resolved before the layer is told the points changed.
            FlightPoint.SetHeightsAboveGround(main, flightPoints);

            flightLineLayer.OnFlightPointsChanged(false);

            // Takes back the highlight element added to the graphics in the constructor.
            flightLineLayer.Main.GraphicElements.Remove(selectedPointElement);

            // Graphics is included so the removed highlight disappears, and the layer's draw
            // phases so the path is redrawn.
            flightLineLayer.Main.RefreshMaps(MapRefresh.Graphics | flightLineLayer.UsedDrawPhases);
        }

        /// <summary>
        /// Chooses by the type of the active map control: a 3D viewer gets a camera placement along
        /// the path, a 2D map control gets re-centred, and with no active control nothing happens.
        /// </summary>
        private void dataGridView1_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            IMapControl control = flightLineLayer.Main.GetActiveMapControl();
            if (control == null) return;

            // The target is the first selected row, read before the control type is tested.
            var selectedFlightPoint = (FlightPoint)dataGridView1.SelectedRows[0].DataBoundItem;

            if (control is ViewerControl viewerControl)
            {
                // Interpolating the path needs valid, increasing times, so the 3D jump is skipped
                // if the check fails.
                if (!CheckPointsValid())
                    return;
                FlightPoint.SetHeightsAboveGround(main, flightPoints);

                // The path is built from the current points and the form's interpolation checkbox,
                // not the layer's stored flag.
                FlightLineInterpolation flightPath = new FlightLineInterpolation(flightPoints, checkBox_linearInterpolation.Checked);
                // Places the camera at the selected point's time on the path, with yaw and pitch
                // taken as absolute according to the checkboxes.
                FlightLineLayer.SetViewToPoint(viewerControl.Session, flightLineLayer, flightPath, checkBox_absoluteYaw.Checked, checkBox_absolutePitch.Checked, selectedFlightPoint.Time);
                return;
            }


            if (control is MapControl mapControl)
            {
                // The 2D view keeps its current extent size and only moves its centre onto the
                // point.
                Extent ext = mapControl.MapInfo.Extent;
                // Only X and Y of the position are used, so height plays no part in 2D.
                DVector2 ctr = selectedFlightPoint.Position.getVec2();
                ext.CenterAt(ref ctr);

                mapControl.SetMapExtent(ext);
            }
        }

        /// <summary>
        /// Applies one dialog's values to every selected row. Fields the dialog leaves unset keep
        /// each point's own value.
        /// </summary>
        private void setSelectedFlightPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FlightPointForm form = new FlightPointForm();
            if (form.ShowDialogEx() != DialogResult.OK)
                return;

            // A null value means the dialog left that field empty, so the field is left unchanged
            // on every selected point.
            form.GetValues(out double? height, out bool? above, out double? yaw, out double? pitch, out bool? usePixelFieldOfView, out double? fieldOfView, out double? pixelFieldOfView);
            foreach (DataGridViewRow selectedRow in dataGridView1.SelectedRows)
            {
                FlightPoint flightPoint = (FlightPoint)selectedRow.DataBoundItem;

                if (height.HasValue)
                    flightPoint.Height = height.Value;
                if (above.HasValue)
                    flightPoint.AboveGround = above.Value;
                if (yaw.HasValue)
                    flightPoint.Yaw = yaw.Value;
                if (pitch.HasValue)
                    flightPoint.Pitch = pitch.Value;
                if (usePixelFieldOfView.HasValue)
                    flightPoint.UsePixelFieldOfView = usePixelFieldOfView.Value;
                if (fieldOfView.HasValue)
                    flightPoint.FieldOfView = fieldOfView.Value;
                if (pixelFieldOfView.HasValue)
                    flightPoint.PixelFieldOfView = pixelFieldOfView.Value;
            }

            // Only the form is repainted. The layer is not notified here, so it receives these
            // edits when a valid close calls OnFlightPointsChanged.
            Refresh();
        }

        private void button_options_Click(object sender, EventArgs e)
        {
            // Opens the menu at the button's right edge, level with its top.
            contextMenuStrip1.Show(button_options, button_options.Width, 0);
        }

        /// <summary>
        /// Redistributes times so the last point reaches a total time entered by the user.
        /// </summary>
        private void recalculateTimesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Commits a pending cell edit so the computation sees it.
            dataGridView1.EndEdit();

            // Heights above ground are set before the times are computed from the path length.
            FlightPoint.SetHeightsAboveGround(main, flightPoints);

            // The dialog is pre-filled with the current last time as the total.
            GetNumberForm form = new GetNumberForm(recalculateTimesToolStripMenuItem.Text, ResLibViewerStrings.Total_Time,
                                                   flightPoints[flightPoints.Length - 1].Time, null);
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }

            // ComputeTimes receives the layer's distance scale and the entered total. Cancelling
            // the dialog leaves times unchanged, though heights were already set above.
            FlightPoint.ComputeTimes(flightPoints, flightLineLayer.DistScale, form.number);
            flightLineLayer.OnFlightPointsChanged(false);
            flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
            Refresh();
        }

        /// <summary>
        /// Retimes every point for a single speed over the whole path.
        /// </summary>
        private void setConstantSpeedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView1.EndEdit();

            FlightPoint.SetHeightsAboveGround(main, flightPoints);

            double totalLength = FlightPoint.GetTotalLength(flightPoints, flightLineLayer.DistScale);
            // Suggested speed is total length over total time, e.g. 1200 over 60 gives 20. With
            // one point the last time is 0, so the double division gives infinity or NaN.
            double speed = totalLength / flightPoints[flightPoints.Length - 1].Time;

            GetNumberForm form = new GetNumberForm(setConstantSpeedToolStripMenuItem.Text, ResLibViewerStrings.Flight_Speed, speed, null);
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }

            // The entered speed, not the suggested one, is used together with the layer's distance
            // scale.
            FlightPoint.SetConstantSpeed(flightPoints, flightLineLayer.DistScale, form.number);
            flightLineLayer.OnFlightPointsChanged(false);
            flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
            Refresh();
        }

        /// <summary>
        /// Like setConstantSpeedToolStripMenuItem_Click for the stretch from the first to the last selected point:
        /// the first keeps its time, the points up to the last get the times of the speed asked, and the points
        /// after it move by the change of the stretch's duration.
        /// </summary>
        private void toolStripMenuItemConstandSpeedSelected_Click(object sender, EventArgs e)
        {
            // Commits a pending edit before the selection and times are read.
            dataGridView1.EndEdit();
            // Row indices equal array indices because the grid is bound directly to the point
            // array.
            var indices = dataGridView1.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToList();
            // A stretch needs two ends, so one or no selected row does nothing.
            if (indices.Count < 2)
            {
                return;
            }
            // Gaps in the selection are ignored. Selecting rows 2 and 5 gives a stretch of rows 2
            // to 5, four points.
            int first = indices.Min(), last = indices.Max();

            FlightPoint.SetHeightsAboveGround(main, flightPoints);

            // The range copies the array, but the elements are references to the layer's own
            // points, because FlightPoint is a class (its foreach variable is modified below).
            // Changing the stretch therefore changes the layer's points.
            FlightPoint[] stretch = flightPoints[first..(last + 1)];
            double startTime = stretch[0].Time, oldEndTime = stretch[^1].Time;
            // Suggested speed is stretch length over stretch duration. For example, 300 over 25
            // minus 10 gives 20.
            double speed = FlightPoint.GetTotalLength(stretch, flightLineLayer.DistScale) / (oldEndTime - startTime);

            GetNumberForm form = new GetNumberForm(toolStripMenuItemConstandSpeedSelected.Text, ResLibViewerStrings.Flight_Speed, speed, null);
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }

            // Only the stretch's points are retimed here. Points outside it are handled below.
            FlightPoint.SetConstantSpeed(stretch, flightLineLayer.DistScale, form.number);
            foreach (FlightPoint point in stretch)
            {
                // Adds the first point's old time to every new time in the stretch.
                point.Time += startTime;
            }
            // Example: old end 25, start 10, new relative end 12 gives new end 22, so the shift is
            // -3 and every later point moves 3 earlier.
            double shift = stretch[^1].Time - oldEndTime;
            for (int i = last + 1; i < flightPoints.Length; i++)
            {
                flightPoints[i].Time += shift;
            }
            flightLineLayer.OnFlightPointsChanged(false);
            flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
            Refresh();
        }

        private void checkBox_linearInterpolation_CheckedChanged(object sender, EventArgs e)
        {
            // Written to the layer at once and redrawn, independent of closing the form.
            flightLineLayer.LinearInterpolation = checkBox_linearInterpolation.Checked;
            flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
        }

        private void checkBox_absoluteYaw_CheckedChanged(object sender, EventArgs e)
        {
            flightLineLayer.AbsoluteYaw = checkBox_absoluteYaw.Checked;
            // Unchecking absolute yaw leaves absolute pitch as it is.
            if (checkBox_absoluteYaw.Checked)
            {
                // This assignment fires the pitch handler, which writes true to the layer as well.
                checkBox_absolutePitch.Checked = true;
            }
        }

        private void checkBox_absolutePitch_CheckedChanged(object sender, EventArgs e)
        {
            // Written to the layer on every change, including changes forced by the yaw handler.
            flightLineLayer.AbsolutePitch = checkBox_absolutePitch.Checked;
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only time edits change the path timing. Other columns are not pushed to the layer
            // here.
            if (e.ColumnIndex == col_Time.Index)
            {
                // Applies a committed time edit to the layer immediately and redraws its path.
                flightLineLayer.OnFlightPointsChanged(false);
                flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
            }
        }

        private void deleteSelected()
        {
            // Any answer other than No continues with the delete.
            if (MessageBoxEx.Show(ResLibViewerStrings.Delete_selected_Features_, ResLibViewerStrings.Delete, MessageBoxExButtons.YesNo, MessageBoxExIcon.Hand) == MessageBoxExResult.No)
                return;

            // Collects the vertices of the unselected rows, in row order, as the new line.
            List<DVector2> points = new List<DVector2>();
            int i = 0;
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (!row.Selected)
                {
                    // Vertices are picked by row index, so this relies on grid rows being in the
                    // same order as the vertices of the first line.
                    points.Add(((DPolyline)flightLineLayer.Geometry).Lines[0].Points[i]);
                }
                i++;
            }

            // A path needs at least two points. Deleting all rows, or all but one, is refused and
            // nothing changes.
            if (points.Count < 2)
            {
                // Nothing has changed yet at this point, so refusing leaves the geometry as it
                // was.
                MessageBoxEx.Show(ResLibViewerStrings.Can_not_remove_point, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // Replaces the layer geometry with a single line built from the kept vertices.
            // Example: with five rows and rows 1 and 3 selected, vertices 0, 2 and 4 remain.
            flightLineLayer.Geometry = new DPolyline(points.ToImmutableArray(), flightLineLayer.Geometry.SpatRef);

            // Clearing the source first forces the grid to rebuild its rows from the array the
            // layer now returns.
            dataGridView1.DataSource = null;
            dataGridView1.DataSource = flightPoints;

            // The highlight keeps its old position until the selection changes again.
            flightLineLayer.Main.RefreshMaps(flightLineLayer.UsedDrawPhases);
            Refresh();
        }

        private void deleteSelectedFlightPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context menu entry is the only caller of the delete.
            deleteSelected();
        }

        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Shows the conversion error for a bad cell entry instead of the grid's default error
            // dialog.
            MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Row -1 is the header row. Switching the pixel FOV flag changes which value the
            // read-only FOV column shows, so the grid is repainted.
            if (e.ColumnIndex == colUsePixelFieldOfView.Index && e.RowIndex != -1)
            {
                // Update read-only cells for showing what fov is used
                dataGridView1.Invalidate();
            }
        }

        /// <summary>
        /// A checkbox edit is committed at once, so CellValueChanged fires on the click rather than
        /// when the cell loses focus.
        /// </summary>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView1.CurrentCell is DataGridViewCheckBoxCell)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Container that owns the context menu and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem setSelectedFlightPointsToolStripMenuItem;
        private Button button_options;
        private ToolStripMenuItem recalculateTimesToolStripMenuItem;
        private ToolStripMenuItem setConstantSpeedToolStripMenuItem;
        private CheckBox checkBox_linearInterpolation;
        private CheckBox checkBox_absoluteYaw;
        private ToolStripMenuItem deleteSelectedFlightPointsToolStripMenuItem;
        private Button btnShowHelp;
        private CheckBox checkBox_absolutePitch;
        private ToolStripMenuItem toolStripMenuItemConstandSpeedSelected;
        /// <summary>
        /// Its Index is what CellEndEdit compares against to recognise time edits.
        /// </summary>
        private DataGridViewTextBoxColumn col_Time;
        /// <summary>
        /// The position columns are read-only, so positions change only by deleting vertices.
        /// </summary>
        private DataGridViewTextBoxColumn col_PositionX;
        private DataGridViewTextBoxColumn col_PositionY;
        private DataGridViewTextBoxColumn col_Height;
        private DataGridViewCheckBoxColumn col_AboveGround;
        private DataGridViewTextBoxColumn col_Yaw;
        private DataGridViewTextBoxColumn col_Pitch;
        /// <summary>
        /// Its Index is what CellValueChanged compares against before repainting.
        /// </summary>
        private DataGridViewCheckBoxColumn colUsePixelFieldOfView;
        private DataGridViewTextBoxColumn colUsedFieldOfView;

        /// <summary>
        /// Disposes the designer-owned components before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid forbids adding and deleting rows by the user, so the row count changes only
        /// through deleteSelected. EditOnEnter starts editing as soon as a cell becomes current.
        /// Column order here sets the grid's column order, and the grid and checkbox events are
        /// wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle alternatingRowStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlightPointsForm));
            this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.col_Time = new DataGridViewTextBoxColumn();
            this.col_PositionX = new DataGridViewTextBoxColumn();
            this.col_PositionY = new DataGridViewTextBoxColumn();
            this.col_Height = new DataGridViewTextBoxColumn();
            this.col_AboveGround = new DataGridViewCheckBoxColumn();
            this.col_Yaw = new DataGridViewTextBoxColumn();
            this.col_Pitch = new DataGridViewTextBoxColumn();
            this.colUsePixelFieldOfView = new DataGridViewCheckBoxColumn();
            this.colUsedFieldOfView = new DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.setSelectedFlightPointsToolStripMenuItem = new ToolStripMenuItem();
            this.recalculateTimesToolStripMenuItem = new ToolStripMenuItem();
            this.setConstantSpeedToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemConstandSpeedSelected = new ToolStripMenuItem();
            this.deleteSelectedFlightPointsToolStripMenuItem = new ToolStripMenuItem();
            this.button_options = new Button();
            this.checkBox_linearInterpolation = new CheckBox();
            this.checkBox_absoluteYaw = new CheckBox();
            this.btnShowHelp = new Button();
            this.checkBox_absolutePitch = new CheckBox();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            alternatingRowStyle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = alternatingRowStyle;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.BorderStyle = BorderStyle.Fixed3D;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.col_Time,
            this.col_PositionX,
            this.col_PositionY,
            this.col_Height,
            this.col_AboveGround,
            this.col_Yaw,
            this.col_Pitch,
            this.colUsePixelFieldOfView,
            this.colUsedFieldOfView});
            this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.CurrentCellDirtyStateChanged += new EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.dataGridView1_RowHeaderMouseDoubleClick);
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // col_Time
            // 
            this.col_Time.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_Time.DataPropertyName = "Time";
            resources.ApplyResources(this.col_Time, "col_Time");
            this.col_Time.Name = "col_Time";
            // 
            // col_PositionX
            // 
            this.col_PositionX.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_PositionX.DataPropertyName = "PositionX";
            resources.ApplyResources(this.col_PositionX, "col_PositionX");
            this.col_PositionX.Name = "col_PositionX";
            this.col_PositionX.ReadOnly = true;
            // 
            // col_PositionY
            // 
            this.col_PositionY.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_PositionY.DataPropertyName = "PositionY";
            resources.ApplyResources(this.col_PositionY, "col_PositionY");
            this.col_PositionY.Name = "col_PositionY";
            this.col_PositionY.ReadOnly = true;
            // 
            // col_Height
            // 
            this.col_Height.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_Height.DataPropertyName = "Height";
            resources.ApplyResources(this.col_Height, "col_Height");
            this.col_Height.Name = "col_Height";
            // 
            // col_AboveGround
            // 
            this.col_AboveGround.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_AboveGround.DataPropertyName = "AboveGround";
            resources.ApplyResources(this.col_AboveGround, "col_AboveGround");
            this.col_AboveGround.Name = "col_AboveGround";
            // 
            // col_Yaw
            // 
            this.col_Yaw.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_Yaw.DataPropertyName = "Yaw";
            resources.ApplyResources(this.col_Yaw, "col_Yaw");
            this.col_Yaw.Name = "col_Yaw";
            this.col_Yaw.Resizable = DataGridViewTriState.True;
            this.col_Yaw.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // col_Pitch
            // 
            this.col_Pitch.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_Pitch.DataPropertyName = "Pitch";
            resources.ApplyResources(this.col_Pitch, "col_Pitch");
            this.col_Pitch.Name = "col_Pitch";
            // 
            // colUsePixelFieldOfView
            // 
            this.colUsePixelFieldOfView.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colUsePixelFieldOfView.DataPropertyName = "UsePixelFieldOfView";
            resources.ApplyResources(this.colUsePixelFieldOfView, "colUsePixelFieldOfView");
            this.colUsePixelFieldOfView.Name = "colUsePixelFieldOfView";
            // 
            // colUsedFieldOfView
            // 
            this.colUsedFieldOfView.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colUsedFieldOfView.DataPropertyName = "UsedFieldOfView";
            resources.ApplyResources(this.colUsedFieldOfView, "colUsedFieldOfView");
            this.colUsedFieldOfView.Name = "colUsedFieldOfView";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.setSelectedFlightPointsToolStripMenuItem,
            this.recalculateTimesToolStripMenuItem,
            this.setConstantSpeedToolStripMenuItem,
            this.toolStripMenuItemConstandSpeedSelected,
            this.deleteSelectedFlightPointsToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // setSelectedFlightPointsToolStripMenuItem
            // 
            this.setSelectedFlightPointsToolStripMenuItem.Name = "setSelectedFlightPointsToolStripMenuItem";
            resources.ApplyResources(this.setSelectedFlightPointsToolStripMenuItem, "setSelectedFlightPointsToolStripMenuItem");
            this.setSelectedFlightPointsToolStripMenuItem.Click += new EventHandler(this.setSelectedFlightPointsToolStripMenuItem_Click);
            // 
            // recalculateTimesToolStripMenuItem
            // 
            this.recalculateTimesToolStripMenuItem.Name = "recalculateTimesToolStripMenuItem";
            resources.ApplyResources(this.recalculateTimesToolStripMenuItem, "recalculateTimesToolStripMenuItem");
            this.recalculateTimesToolStripMenuItem.Click += new EventHandler(this.recalculateTimesToolStripMenuItem_Click);
            // 
            // setConstantSpeedToolStripMenuItem
            // 
            this.setConstantSpeedToolStripMenuItem.Name = "setConstantSpeedToolStripMenuItem";
            resources.ApplyResources(this.setConstantSpeedToolStripMenuItem, "setConstantSpeedToolStripMenuItem");
            this.setConstantSpeedToolStripMenuItem.Click += new EventHandler(this.setConstantSpeedToolStripMenuItem_Click);
            // 
            // toolStripMenuItemConstandSpeedSelected
            // 
            this.toolStripMenuItemConstandSpeedSelected.Name = "toolStripMenuItemConstandSpeedSelected";
            resources.ApplyResources(this.toolStripMenuItemConstandSpeedSelected, "toolStripMenuItemConstandSpeedSelected");
            this.toolStripMenuItemConstandSpeedSelected.Click += new EventHandler(this.toolStripMenuItemConstandSpeedSelected_Click);
            // 
            // deleteSelectedFlightPointsToolStripMenuItem
            // 
            this.deleteSelectedFlightPointsToolStripMenuItem.Name = "deleteSelectedFlightPointsToolStripMenuItem";
            resources.ApplyResources(this.deleteSelectedFlightPointsToolStripMenuItem, "deleteSelectedFlightPointsToolStripMenuItem");
            this.deleteSelectedFlightPointsToolStripMenuItem.Click += new EventHandler(this.deleteSelectedFlightPointsToolStripMenuItem_Click);
            // 
            // button_options
            // 
            resources.ApplyResources(this.button_options, "button_options");
            this.button_options.Name = "button_options";
            this.button_options.UseVisualStyleBackColor = true;
            this.button_options.Click += new EventHandler(this.button_options_Click);
            // 
            // checkBox_linearInterpolation
            // 
            resources.ApplyResources(this.checkBox_linearInterpolation, "checkBox_linearInterpolation");
            this.checkBox_linearInterpolation.Name = "checkBox_linearInterpolation";
            this.checkBox_linearInterpolation.UseVisualStyleBackColor = true;
            this.checkBox_linearInterpolation.CheckedChanged += new EventHandler(this.checkBox_linearInterpolation_CheckedChanged);
            // 
            // checkBox_absoluteYaw
            // 
            resources.ApplyResources(this.checkBox_absoluteYaw, "checkBox_absoluteYaw");
            this.checkBox_absoluteYaw.Name = "checkBox_absoluteYaw";
            this.checkBox_absoluteYaw.UseVisualStyleBackColor = true;
            this.checkBox_absoluteYaw.CheckedChanged += new EventHandler(this.checkBox_absoluteYaw_CheckedChanged);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // checkBox_absolutePitch
            // 
            resources.ApplyResources(this.checkBox_absolutePitch, "checkBox_absolutePitch");
            this.checkBox_absolutePitch.Name = "checkBox_absolutePitch";
            this.checkBox_absolutePitch.UseVisualStyleBackColor = true;
            this.checkBox_absolutePitch.CheckedChanged += new EventHandler(this.checkBox_absolutePitch_CheckedChanged);
            // 
            // FlightPointsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox_absolutePitch);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_absoluteYaw);
            this.Controls.Add(this.checkBox_linearInterpolation);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.button_options);
            this.Name = "FlightPointsForm";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
