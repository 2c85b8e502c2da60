/*
 * Exports a print of the layout viewer to a file. A click opens a modal export dialog owned by the
 * main form. Only when that dialog returns OK are its settings handed to the layout viewer's
 * StartPrinting and then used to open the result.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.ViewerForms;
using System;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.MapCommands
{
    public class PrintToFileCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Layout viewer that performs the printing. Its map control's Main also supplies the
        /// manager given to the base class.
        /// </summary>
        private readonly LayoutViewerForm layoutViewerForm;

        public PrintToFileCommand(LayoutViewerForm _layoutViewerForm, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_layoutViewerForm.MapControl.Main, ResLibViewerStrings.ExportPrint, ResLibViewerImages.print_to_file, arrangeable, _button, _menuItem, false)
        {
            layoutViewerForm = _layoutViewerForm;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            ExportPrintForm form = new ExportPrintForm(main);
            if (GuiHelpers.ShowDialogEx(form, main.Form) == DialogResult.OK)
            {
                layoutViewerForm.StartPrinting(form.PrintToFileSettings, null);
                // Runs after StartPrinting returns, so the result is opened with the same settings
                // object that printing was started with.
                form.PrintToFileSettings.OpenResult();
            }
        }
    }
}
