/*
 * Shows, for one map point, the raster cell values around it in a grid, with one tab per raster
 * item and band. ShowPixels stores the point and the items and calls refresh. refresh reads the
 * four size boxes into static fields, then fillData throws away all tabs and builds them again
 * through AddTab. Each tab's RasterPixelsControl can draw overlay graphics on the map, and tab
 * changes move those graphics to the selected tab. The static fields keep the grid sizes, the
 * window size and the last active tab for the next form that opens.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using System.Drawing;
using System.Text;

namespace QUARONEX.LibViewer.Forms
{
    public partial class PixelInspectorForm : Form
    {
        /// <summary>
        /// Set by ShowPixels. Entries may be null, and fillData and offset skip them.
        /// </summary>
        List<IManagedRasterLevelsItem> rasterLevelsItems;
        /// <summary>
        /// Unscaled size that the default button restores.
        /// </summary>
        static readonly Size default_win_size = new Size(538, 713);
        /// <summary>
        /// Static, so every instance shares the grid and cell sizes, and a new form opens with the
        /// last values refresh read.
        /// </summary>
        static short width = 11;
        static short height = 11;
        static short cell_width = 42;
        static short cell_height = 42;
        /// <summary>
        /// Null until ShowPixels is called. offset replaces it with a moved point.
        /// </summary>
        DPoint point;
        IMapControl mapControl;
        /// <summary>
        /// Last unscaled size of a form that was not minimized. The next form opens at this size.
        /// </summary>
        static Size win_size = default_win_size;
        /// <summary>
        /// Title of the tab selected before the tabs were rebuilt. AddTab uses it to select the tab
        /// with the same band and item title again.
        /// </summary>
        static string activeTab = string.Empty;

        /// <summary>
        /// True while tabs are removed, so tabControl1_Selecting ignores the selection events that
        /// the removal raises.
        /// </summary>
        bool clearing;

        /// <summary>
        /// The form subscribes to TreeChangedEvent here, and OnFormClosed unsubscribes it.
        /// </summary>
        public PixelInspectorForm(IMapControl mapControl)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.mapControl = mapControl;
            textBox_width.Text = width.ToString();
            textBox_height.Text = height.ToString();
            textBox_cell_width.Text = cell_width.ToString();
            textBox_cell_height.Text = cell_height.ToString();
            Size = GuiHelpers.GetDpiScaledSize(win_size);
            this.SizeChanged += new EventHandler(Form_PixelInspector_SizeChanged);
            this.Text = ResLibViewerStrings.PixelInspector + " [" + mapControl.MapViewerName + "]";
            this.mapControl.Main.TreeChangedEvent += main_TreeChangedEvent;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// offset and main_TreeChangedEvent do nothing until this has set the point and the items.
        /// </summary>
        public void ShowPixels(DPoint point, List<IManagedRasterLevelsItem> rasterLevelsItems)
        {
            this.rasterLevelsItems = rasterLevelsItems;
            this.point = point;
            refresh();
        }

        private void fillData(int width, int height)
        {
            try
            {
                if (tabControl1.SelectedTab != null)
                {
                    activeTab = tabControl1.SelectedTab.Text;
                }
                // Pages are copied to a list before Clear so they can be disposed after removal.
                clearing = true;
                List<TabPage> tabpages = tabControl1.TabPages.Cast<TabPage>().ToList();
                tabControl1.TabPages.Clear();
                tabpages.ForEach(p =>
                {
                    p.Dispose();
                });
                clearing = false;
                for (int i = 0; i < rasterLevelsItems.Count; i++)
                {
                    if (rasterLevelsItems[i] != null)
                    {
                        LibGo.Raster.RasterInformation info = rasterLevelsItems[i].RasterInfo;
                        // Local copy, so the transform for one item does not carry over to the
                        // next item.
                        DPoint point = this.point;
                        if (rasterLevelsItems[i].BwTransform != null)
                        {
                            point = this.point.CreateTransformedPoint(rasterLevelsItems[i].BwTransform!);
                        }
                        info.MapToDPixel(point.X, point.Y, out double dpixelX, out double dpixelY);
                        // Centres the window on the rounded pixel. Example: pixel X 100.4 with
                        // width 11 rounds to 100, minus 11/2 = 5 gives 95, so the extent is
                        // 95..105. With an even width of 10 it is 95..104, one column more to the
                        // left.
                        dpixelX = Math.Round(dpixelX, 0) - (width / 2);
                        dpixelY = Math.Round(dpixelY, 0) - (height / 2);
                        var extent = new LibGo.Indices.IndexExtent((int)dpixelX, (int)dpixelY, (int)dpixelX + width - 1, (int)dpixelY + height - 1);
                        IEnumerable<int> bands;
                        // Ctrl inverts the setting. If the setting is true and Ctrl is up, only
                        // used bands are shown; holding Ctrl shows all BandCount bands.
                        if (mapControl.Main.OtherSettings.OnlyShowUsedBandsInPixelInfoRasterInspector != CurrentKeyState.IsControlPressed())
                        {
                            bands = rasterLevelsItems[i].GetUsedBands().ToArray();
                        }
                        else
                        {
                            bands = Enumerable.Range(0, rasterLevelsItems[i].RasterInfo.BandCount);
                        }
                        foreach (int band in bands)
                        {
                            AddTab(rasterLevelsItems[i], extent, band);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and any tabs added before the error stay in place.
                LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Band numbers in the title start at 1. A title equal to activeTab selects this tab. Only
        /// the first tab added draws graphics at once.
        /// </summary>
        private void AddTab(IManagedRasterLevelsItem item, LibGo.Indices.IndexExtent indexExtent, int band)
        {
            var rasterPixelsControl = new RasterPixelsControl(item, band, indexExtent, mapControl, cell_width, cell_height) { Dock = DockStyle.Fill };
            var tabPage = new TabPage("Band " + (band + 1).ToString() + " - " + item.Name);
            tabPage.ToolTipText = tabPage.Text;
            tabPage.Controls.Add(rasterPixelsControl);
            tabControl1.TabPages.Add(tabPage);
            if (activeTab == tabPage.Text)
            {
                tabControl1.SelectedTab = tabPage;
            }
            if (tabControl1.TabPages.Count == 1)
            {
                rasterPixelsControl.addGraphics();
            }
        }

        /// <summary>
        /// Removes the graphics of every tab and then adds them for the control in SelectedTab.
        /// Only the first RasterPixelsControl of each page is used. Exceptions are swallowed, so a
        /// failed switch leaves the map with fewer graphics and no message.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (clearing)
            {
                return;
            }
            try
            {
                foreach (TabPage p in tabControl1.TabPages)
                {
                    foreach (Control c in p.Controls)
                    {
                        if (c is RasterPixelsControl pixelsControl)
                        {
                            pixelsControl.deleteGraphics();
                            break;
                        }
                    }
                }
                foreach (Control c in tabControl1.SelectedTab!.Controls)
                {
                    if (c is RasterPixelsControl pixelsControl)
                    {
                        pixelsControl.addGraphics();
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears every tab's map graphics and unsubscribes, so the map's event no longer calls
        /// into a closed form.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (TabPage p in tabControl1.TabPages)
            {
                foreach (Control c in p.Controls)
                {
                    if (c is RasterPixelsControl pixelsControl)
                    {
                        pixelsControl.deleteGraphics();
                        break;
                    }
                }
            }
            mapControl.Main.TreeChangedEvent -= main_TreeChangedEvent;
            base.OnFormClosed(e);
        }

        private void refresh()
        {
            try
            {
                // Graphics are removed before fillData disposes the pages that own them.
                foreach (TabPage p in tabControl1.TabPages)
                {
                    foreach (Control c in p.Controls)
                    {
                        if (c is RasterPixelsControl pixelsControl)
                        {
                            pixelsControl.deleteGraphics();
                            break;
                        }
                    }
                }
                // short.Parse throws on empty, non-numeric or out-of-range text, for example
                // "40000". The catch then writes the static values back into the boxes. Fields
                // parsed before the failure keep their new values: with width "20" and height "x",
                // width stays 20. The tabs are not rebuilt in that case.
                width = short.Parse(textBox_width.Text);
                height = short.Parse(textBox_height.Text);
                cell_width = short.Parse(textBox_cell_width.Text);
                cell_height = short.Parse(textBox_cell_height.Text);
                fillData(width, height);
            }
            catch
            {
                textBox_width.Text = width.ToString();
                textBox_height.Text = height.ToString();
                textBox_cell_width.Text = cell_width.ToString();
                textBox_cell_height.Text = cell_height.ToString();
            }
        }

        /// <summary>
        /// Layers were added, removed or reordered: the pixels are read again.
        /// </summary>
        private void main_TreeChangedEvent(MapViewerManager manager)
        {
            // Layers were added, removed or reordered, so the pixels are read again.
            if (point != null && rasterLevelsItems != null)
            {
                refresh();
            }
        }

        /// <summary>
        /// Moves the inspected point by the given number of cells (x to the right, y up) of the first raster and
        /// shows the pixels there.
        /// </summary>
        private void offset(DVector2 cells)
        {
            // The step size comes from the first non-null item, even when other rasters have other
            // cell sizes.
            var item = rasterLevelsItems?.FirstOrDefault(i => i != null);
            if (point == null || item == null)
            {
                return;
            }
            DVector2 cellSize = item.RasterInfo.CellSize;
            // Example: cell size (2, 2) and cells (1, 0) move X by 2 map units. The spatial
            // reference is kept.
            point = new DPoint(new DVector2(point.X + cells.X * cellSize.X, point.Y + cells.Y * cellSize.Y), point.SpatRef);
            refresh();
        }

        private void button_refresh_Click(object sender, EventArgs e)
        {
            refresh();
        }

        private void textBox_height_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the Enter key. Each size box applies its value this way.
            if (e.KeyChar == '\r')
            {
                refresh();
            }
        }

        private void textBox_width_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                refresh();
            }
        }

        private void Form_PixelInspector_SizeChanged(object? sender, EventArgs e)
        {
            // Minimized sizes are skipped. The unscaled size is stored so a new form scales it
            // again for the current DPI.
            if (WindowState != FormWindowState.Minimized)
            {
                win_size = GuiHelpers.GetDpiUnscaledSize(this.Size);
            }
        }

        private void button_default_Click(object sender, EventArgs e)
        {
            Size = GuiHelpers.GetDpiScaledSize(default_win_size);
            // Sets a 15 by 15 grid of 42-unit cells and rebuilds the tabs.
            textBox_height.Text = textBox_width.Text = "15";
            textBox_cell_height.Text = textBox_cell_width.Text = "42";
            refresh();
        }

        private void textBox_cell_height_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                refresh();
            }
        }

        private void textBox_cell_width_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                refresh();
            }
        }

        private void button1_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only runs when the selected tab holds exactly one control and that control is a
        /// RasterPixelsControl.
        /// </summary>
        private void button_CopyToClipboard_Click(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab != null && tabControl1.SelectedTab.Controls.Count == 1 && tabControl1.SelectedTab.Controls[0] is RasterPixelsControl)
            {
                var dgv = ((RasterPixelsControl)tabControl1.SelectedTab.Controls[0]).DataGridView;
                var sCopiedData = Environment.NewLine;
                string sSeparator = "\t";
                StringBuilder sb = new StringBuilder();
                // Cells in a row are joined by tabs, and each row ends with NewLine. Null values
                // become empty text. Column headers are not copied.
                foreach (DataGridViewRow dr in dgv.Rows)
                {
                    for (int i = 0; i < dr.Cells.Count; i++)
                    {
                        if (i == dr.Cells.Count - 1)
                        {
                            sb.Append(dr.Cells[i].Value?.ToString() + sCopiedData);
                        }
                        else
                        {
                            sb.Append(dr.Cells[i].Value?.ToString() + sSeparator);
                        }
                    }
                }
                Clipboard.SetText(sb.ToString());
            }
        }

        private void button_up_Click(object sender, EventArgs e)
        {
            // One cell of the first raster. Positive Y moves up, so the up button adds to Y.
            offset(new DVector2(0, 1));
        }

        private void button_left_Click(object sender, EventArgs e)
        {
            offset(new DVector2(-1, 0));
        }

        private void button_right_Click(object sender, EventArgs e)
        {
            offset(new DVector2(1, 0));
        }

        private void button_down_Click(object sender, EventArgs e)
        {
            offset(new DVector2(0, -1));
        }
    }
}
