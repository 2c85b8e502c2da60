/*
 * Hooks a toolbar button and menu item to the hillshade form: the base command receives the
 * caption, button, menu item and licensing module name, and each click builds a new form bound to
 * the viewer manager and shows it over the main window.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateHillshadeCommand : ButtonBaseCommand
    {
        public CreateHillshadeCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Hillshade, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.HillshadeCreation)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateHillshadeForm(main), main.Form);
        }

        /// <summary>
        /// Returning false keeps this command from being offered a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
