/*
 * Opens the form that creates a shape from a raster's extent: each click builds a new form for the
 * viewer manager and shows it on top of the main window, with the command tied to its own
 * licensing module.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateRasterExtentShapeCommand : ButtonBaseCommand
    {
        public CreateRasterExtentShapeCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Raster_Extent_Shape, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.CreateRasterExtentShape)
        {
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateRasterExtentShapeForm(main), main.Form);
        }

        /// <summary>
        /// No keyboard shortcut is offered for this command.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
