/*
 * Opens the spatial join form for the current manager on top of the main window when clicked.
 */
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SpatialJoinCommand : ButtonBaseCommand
    {
        public SpatialJoinCommand(MapViewerManager _main, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Spatial_Join, null, true, _button, _menuItem, true, "SpatialJoin")
        { }

        public override void OnClick(object sender, System.EventArgs e)
        {
            var f1 = new SpatialJoinForm(main);
            QUARONEX.LibGo.WinForms.GuiHelpers.ShowOnTopOf(f1, main.Form);
        }


        /// <summary>
        /// Returns false, so this command takes no keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }
    }
}
