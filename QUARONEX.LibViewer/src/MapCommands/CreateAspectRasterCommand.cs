/*
 * Opens the form for creating an aspect raster from an elevation layer, on top of the main window.
 * The work is left to that form. A new form is built on every click, and the command allows no
 * keyboard shortcut.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Automatically creates an aspect raster layer out of a selected grid IElevationLayer</summary>
    public class CreateAspectRasterCommand : ButtonBaseCommand
    {
        public CreateAspectRasterCommand(MapViewerManager _main, ToolStripItem _button,
                                         ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Aspect_Raster, null, true, _button, _menuItem, true, "AspectRasterCreation")
        {}

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new CreateAspectForm(main), main.Form);
        }
    }
}
