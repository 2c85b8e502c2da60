using System.Windows.Forms;
using QUARONEX.LibViewer;

[Collection("Viewer")]
public class ViewerStartTests(ViewerFixture viewer)
{
    /// <summary>
    /// The Express start reaches the main window: every module and extension loader of the Express app config
    /// loaded, the form has its menus, the default tool bars are placed in its tool strip panels and the project's map
    /// viewer is shown beside its layer tree.
    /// </summary>
    [Fact]
    public void ExpressStartReachesTheMainWindow()
    {
        viewer.Run(() =>
        {
            Assert.All(viewer.AppConfig.AllExtensions, e => Assert.True(e.IsValid, e.ExtensionName + " did not load"));
            Assert.NotEmpty(viewer.AppConfig.AllExtensions);

            var form = viewer.Manager.Form;
            Assert.True(form.Visible);
            Assert.NotNull(form.MainMenuStrip);
            Assert.Contains(form.MainMenuStrip.Items.OfType<ToolStripMenuItem>(), m => m.DropDownItems.Count > 0);

            var toolBars = viewer.Manager.GetToolStripPanels().SelectMany(p => p.Controls.OfType<ToolStrip>()).ToList();
            Assert.Contains(toolBars, t => t.Items.Count > 0);
            Assert.NotEmpty(viewer.Viewer.MapControls);

            // the template project's map viewer is shown (the 3D device failing under Wine does not stop the load)
            // and its map takes the control's new size when the window is resized
            var map = viewer.Viewer.MapControls.OfType<MapControl>().Single();
            Assert.True(map.Visible);
            // with its layer tree (table of contents) beside it
            var tree = ((QUARONEX.LibViewer.ViewerForms.DockableMapViewerForm)map.FindForm()).UserControl.TreeViewAdv;
            Assert.True(tree.Visible && tree.Width > 0);
            Assert.Equal(tree.Parent.ClientSize, tree.Size);
            form.Width += 100;
            Application.DoEvents();
            map.Refresh();
            Assert.Equal(map.Width, map.MapInfo.Width);
            form.Width -= 100;
        });
    }

    /// <summary>Right after the last high-priority holder leaves the map lock, low-priority work is told to wait.</summary>
    [Fact]
    public void LowPriorityLockWaitsAfterAHighPriorityHolder()
    {
        viewer.Run(() =>
        {
            viewer.Viewer.EnterLock();
            viewer.Viewer.ExitLock();
            Assert.True(viewer.Viewer.WaitBeforeLowPrioLockIsAllowed() > 0);
        });
    }
}
