namespace QUARONEX.LibViewer.Rendering.Printing
{
    using System.Drawing.Imaging;
    using System.IO;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;

    /// <summary>
    /// Prints the map as a rendered image into a PDF file (through PDFsharp), one PDF page per
    /// map page: the page has the size of the image at its DPI. With batch objects every batch
    /// page becomes a page of the same file.
    /// </summary>
    public class PdfFileDocumentPrinter : IDocumentPrinter
    {
        private readonly DrawMapSettings mapSettings;
        private readonly DrawMapInfo drawMapInfo;
        private readonly IBatchPrintObjects? batchPrintObjects;
        private string filePath;

        public PdfFileDocumentPrinter(string filePath, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, IBatchPrintObjects? batchPrintObjects)
        {
            this.filePath = filePath;
            this.mapSettings = mapSettings;
            this.drawMapInfo = drawMapInfo;
            this.batchPrintObjects = batchPrintObjects;
        }

        public void SetTargetFile(string filePath)
        {
            this.filePath = filePath;
        }

        public void Print(ProcessInfo processInfo)
        {
            using var document = new PdfDocument();
            if (batchPrintObjects == null)
                addPage(document);
            else
            {
                using var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Printing + "...", default(ProgressStyle));
                int nr = 0;
                bool hasNextPage;
                do
                {
                    hasNextPage = batchPrintObjects.PrepareNextPage(mapSettings.MapLayer, out _);
                    addPage(document);
                    nr++;
                    pb?.SetProgress((double)nr / batchPrintObjects.PageCount);
                } while (hasNextPage && !processInfo.Canceled);
            }
            document.Save(filePath);
        }

        private void addPage(PdfDocument document)
        {
            using RenderingTarget target = DrawMapHelpers.DrawMapToBitmap(mapSettings, drawMapInfo, true, true);
            using var stream = new MemoryStream();
            ((GDIDrawableBitmap)target.Bitmap).Bitmap.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            using XImage image = XImage.FromStream(stream);

            // Points are 1/72 inch, so a page of 2481 pixels at 300 dpi is 595.4 points wide.
            double width = drawMapInfo.Width * 72.0 / drawMapInfo.DPI;
            double height = drawMapInfo.Height * 72.0 / drawMapInfo.DPI;
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(width);
            page.Height = XUnit.FromPoint(height);
            using XGraphics graphics = XGraphics.FromPdfPage(page);
            graphics.DrawImage(image, 0, 0, width, height);
        }
    }
}
