/*
 * Opens the snap-geometries form for the current manager on top of the main window when the button
 * or menu item is clicked.
 */
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SnapGeometriesCommand : ButtonBaseCommand
    {
        public SnapGeometriesCommand(MapViewerManager _main, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Snap_Geometries, null, true, _button, _menuItem, true, "TopologicalChecks")
        { }

        public override void OnClick(object sender, System.EventArgs e)
        {
            var f1 = new SnapGeometriesForm(main);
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
