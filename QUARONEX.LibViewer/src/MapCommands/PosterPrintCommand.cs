/*
 * Prints the layout page as a poster spread over several printer sheets. After the print dialog it
 * sizes the page, counts the sheets needed with the normal printable area and with a rotated one,
 * and switches to landscape when that needs fewer. It then hands the page extent and poster
 * settings to a NormalDocumentPrinter.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;


using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;

using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.ViewerForms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PosterPrintCommand : ButtonBaseCommand {
   private readonly LayoutViewerForm layoutViewerForm;

   public PosterPrintCommand(LayoutViewerForm _layoutViewerForm, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_layoutViewerForm.MapControl.Main,
      ResLibViewerStrings.PosterPrint, ResLibViewerImages.PosterPrint, arrangeable, _button, _menuItem, true) {
      layoutViewerForm = _layoutViewerForm;
   }

   public override void OnClick(object? sender, EventArgs e) {
      PrintDocument pd = new PrintDocument();
      PrintDialog pdl = new PrintDialog();
      pdl.Document = pd;
      pdl.UseEXDialog = true;
      if (GuiHelpers.ShowDialogEx(pdl) == DialogResult.OK) {
         // StandardPrintController prints without the default printing status dialog.
         pd.PrintController = new StandardPrintController();
         // The page size is scaled by 100 to compare with PrintableArea, which System.Drawing
         // gives in hundredths of an inch.
         double pageWidth = layoutViewerForm.LayoutLayer.PageWidth * 100d;
         double pageHeight = layoutViewerForm.LayoutLayer.PageHeight * 100d;
         RectangleF printableArea = pd.DefaultPageSettings.PrintableArea;
         // 15 is taken off each sheet's height; the same value is passed to PosterPrintSettings.
         printableArea.Height -= 15;
         int pn1 = (int)(Math.Ceiling(pageWidth / printableArea.Width) * Math.Ceiling(pageHeight / printableArea.Height));
         // Top/Left and Height/Width are swapped to model the printable area of a rotated sheet.
         printableArea = new RectangleF(pd.DefaultPageSettings.PrintableArea.Top, pd.DefaultPageSettings.PrintableArea.Left,
            pd.DefaultPageSettings.PrintableArea.Height, pd.DefaultPageSettings.PrintableArea.Width);
         printableArea.Height -= 15;
         int pn2 = (int)(Math.Ceiling(pageWidth / printableArea.Width) * Math.Ceiling(pageHeight / printableArea.Height));
         // Example: page 1000 x 2000 and printable 800 x 1050. The normal area gives 2 x
         // ceil(2000/1035) = 4 sheets; the swapped 1050 x 785 gives 1 x 3 = 3, so landscape is
         // chosen. Ties keep portrait.
         if (pn1 > pn2) {
            pd.DefaultPageSettings.Landscape = true;
         }
         IDocumentPrinter dp = new NormalDocumentPrinter(DrawMapSettings.CreateDefault(layoutViewerForm.MapControl, false, null),
             new PosterPrintSettings(pageWidth, pageHeight, 15), pd, layoutViewerForm.LayoutLayer.PageExtent, -1, layoutViewerForm.LayoutLayer.RasterizeAll, layoutViewerForm.LayoutLayer.RasterizeMapControlLayer);
         try {
            using var pi = ProcessInfo.Create(out ProcessInfo objStatus, ResLibViewerStrings.Printing, true);
            dp.Print(objStatus);
         }
         catch (Exception ex) {
            // Print errors are logged and swallowed, so pd is still disposed afterwards.
            GlobalLog.LogError(ex);
         }
         pd.Dispose();
      }
   }
}
