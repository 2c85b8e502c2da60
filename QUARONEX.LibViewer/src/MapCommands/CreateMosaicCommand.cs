/*
 * Connects a button and menu item to the mosaic creation form: each click opens a new form for the
 * viewer manager on top of the main window, under the mosaic licensing module.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateMosaicCommand : ButtonBaseCommand
    {
        public CreateMosaicCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Mosaic, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.MosaicCreation)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateMosaicForm(main), main.Form);
        }

        /// <summary>
        /// This command takes no keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
