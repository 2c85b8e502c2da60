/*
 * Builds a window for a CacheDebugInfo snapshot: its generated report in a read-only text box on
 * top, and its three lists as read-only grids, one tab each. addGridPage wraps each list object in
 * a tab holding a grid bound to it.
 */
namespace QUARONEX.LibGo.WinForms.Forms;

using Data.Raster.CacheUsage;

/// <summary>
/// Shows a cache debug snapshot: its report above, and one tab per list (cache managers, opened
/// raster levels, opened rasters).
/// </summary>
public class CacheDebugForm : Form
{
    public CacheDebugForm(CacheDebugInfo info)
    {
        Text = "Cache Debug Info";
        Size = new Size(900, 600);
        StartPosition = FormStartPosition.CenterParent;

        var tabControl = new TabControl { Dock = DockStyle.Fill };
        addGridPage(tabControl, "Cache Managers", info.CacheManagers);
        addGridPage(tabControl, "Raster Levels", info.RasterLevels);
        addGridPage(tabControl, "Rasters", info.Rasters);
        var report = new TextBox
        {
            Dock = DockStyle.Top, Height = 150, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
            Text = info.GenerateReport()
        };
        // The Fill tab control is added before the Top report, so the report keeps its 150 pixels
        // and the tabs take the rest.
        Controls.Add(tabControl);
        Controls.Add(report);
        GuiHelpers.FixDpiScalingIssues(this);
    }

    private static void addGridPage(TabControl tabControl, string title, object list)
    {
        var page = new TabPage(title);
        // The grid binds to the given object as its DataSource; columns size to their cells and no
        // new-row line is shown.
        page.Controls.Add(new DataGridView
        {
            Dock = DockStyle.Fill, DataSource = list, ReadOnly = true, AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        });
        tabControl.TabPages.Add(page);
    }
}
