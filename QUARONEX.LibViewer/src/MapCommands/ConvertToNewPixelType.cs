/*
 * Opens the form that converts raster layer images to another pixel type, on top of the main
 * window. The conversion itself is left to that form. The command allows no keyboard shortcut and
 * needs the pixel type conversion extension.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Change all images of rasterlayers to a new pixel format</summary>
    public class ConvertToNewPixelType : ButtonBaseCommand
    {
        public ConvertToNewPixelType(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Convert_to_new_Pixel_Type, null, true, _button, _menuItem, true, "PixelTypeConversion")
        { }

        #region IBasicControl

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            // A new form is created on every click.
            GuiHelpers.ShowOnTopOf(new ChangePixelTypeForm(main), main.Form);
        }

        #endregion
    }
}
