using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating isolines of a raster.
    /// </summary>
    public class CreateIsolinesCommand : ButtonBaseCommand
    {
        public CreateIsolinesCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_IsoLines, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.IsolinesCreation)
        {
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, System.EventArgs e)
        {
            // Opens the isolines dialog in front of the main viewer form; all settings and work
            // are in the dialog.
            GuiHelpers.ShowOnTopOf(new CreateIsolinesForm(main), main.Form);
        }

        /// <summary>
        /// Opening a dialog is not offered as a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
