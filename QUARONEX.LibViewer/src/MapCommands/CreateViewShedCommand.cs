using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating a ViewShed vector layer.
    /// </summary>
    public class CreateViewShedCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Command that opens the viewshed dialog; it needs the ViewshedCreation module.
        /// </summary>
        public CreateViewShedCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_ViewShed, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.ViewshedCreation)
        {
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateViewShedForm(main), main.Form);
        }

        /// <summary>
        /// Opening a dialog is not offered as a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
