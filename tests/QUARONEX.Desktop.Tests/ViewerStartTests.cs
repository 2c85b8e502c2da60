using System.Windows.Forms;

[Collection("Viewer")]
public class ViewerStartTests(ViewerFixture viewer)
{
    /// <summary>
    /// The Express start reaches the main window: every module and extension loader of the Express app config
    /// loaded, the form has its menus and the default tool bars are placed in its tool strip panels.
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
        });
    }
}
