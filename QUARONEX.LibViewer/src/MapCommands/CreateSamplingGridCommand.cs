/*
 * Opens the sampling grid form: each click creates a new form bound to the viewer manager and
 * places it on top of the main window, under the sampling grid licensing module.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateSamplingGridCommand : ButtonBaseCommand
    {
        public CreateSamplingGridCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Sampling_Grid, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.CreateSamplingGrid)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateSamplingGridForm(main), main.Form);
        }

        /// <summary>
        /// This command is kept out of keyboard shortcut assignment.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
