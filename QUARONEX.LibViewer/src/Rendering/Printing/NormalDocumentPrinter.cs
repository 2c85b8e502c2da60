/*
 * Prints the map through a PrintDocument page by page. Each public constructor fixes batch or
 * poster mode, and both chain to one private constructor; SetTargetFile, if used, comes before
 * Print. Print stores the process info, resets pageNr and subscribes the page handler only while
 * PrintDocument.Print runs, unsubscribing in the finally. For each page the handler picks the
 * resolution and sets transforms so map pixels land on the paper in hundredths of an inch. It then
 * draws the map, advances pageNr and the progress bar, and decides HasMorePages.
 */
namespace QUARONEX.LibViewer.Rendering.Printing
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Vector;

    /// <summary>
    /// Prints the layout page through a PrintDocument (a printer, or the XPS / PDF printer writing
    /// a file): the print extent fills the paper, drawn as vectors, or as one image when
    /// rasterizeAll is set. With batch objects each batch page is one printed page; with poster
    /// settings the page is printed at full size, one tile per sheet. A dpi of -1 takes the
    /// printer's resolution.
    /// </summary>
    public class NormalDocumentPrinter : IDocumentPrinter
    {
        private readonly DrawMapSettings mapSettings;
        private readonly IBatchPrintObjects? batchPrintObjects;
        private readonly PosterPrintSettings? posterPrintSettings;
        private readonly PrintDocument printDocument;
        private readonly Extent printExtent;
        private readonly float dpi;
        private readonly bool rasterizeAll;
        private readonly bool rasterizeMapControlLayer;

        /// <summary>
        /// Replaced by the argument of Print; the page handler reads it for cancellation.
        /// </summary>
        private ProcessInfo processInfo = ProcessInfo.NoDialog;
        private IProgressBar? progressBar;
        /// <summary>
        /// Pages printed so far in the current Print; serves as the poster tile index and the
        /// progress numerator.
        /// </summary>
        private int pageNr;

        /// <summary>
        /// Each public overload passes null for the other mode, so batch and poster printing never
        /// combine.
        /// </summary>
        public NormalDocumentPrinter(DrawMapSettings mapSettings, IBatchPrintObjects? batchPrintObjects, PrintDocument printDocument, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer)
            : this(mapSettings, batchPrintObjects, null, printDocument, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer)
        { }

        public NormalDocumentPrinter(DrawMapSettings mapSettings, PosterPrintSettings posterPrintSettings, PrintDocument printDocument, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer)
            : this(mapSettings, null, posterPrintSettings, printDocument, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer)
        { }

        private NormalDocumentPrinter(DrawMapSettings mapSettings, IBatchPrintObjects? batchPrintObjects, PosterPrintSettings? posterPrintSettings, PrintDocument printDocument, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer)
        {
            this.mapSettings = mapSettings;
            this.batchPrintObjects = batchPrintObjects;
            this.posterPrintSettings = posterPrintSettings;
            this.printDocument = printDocument;
            this.printExtent = printExtent;
            this.dpi = dpi;
            this.rasterizeAll = rasterizeAll;
            this.rasterizeMapControlLayer = rasterizeMapControlLayer;
        }

        /// <summary>
        /// Only changes printer settings, so it must be called before Print to take effect.
        /// </summary>
        public void SetTargetFile(string filePath)
        {
            printDocument.PrinterSettings.PrintToFile = true;
            printDocument.PrinterSettings.PrintFileName = filePath;
        }

        public void Print(ProcessInfo processInfo)
        {
            this.processInfo = processInfo;
            // Reset so a second Print starts at the first tile and progress restarts from zero.
            pageNr = 0;
            // Unsubscribed in the finally, so repeated calls never attach the handler twice, even
            // after an exception.
            printDocument.PrintPage += printDocument_PrintPage;
            try
            {
                // progressBar is null when no progress factory is given; the handler uses it with
                // ?. and the using disposes it once printing ends.
                using (progressBar = processInfo.Pbc?.Create(ResLibViewerStrings.Printing + "...", default(ProgressStyle)))
                    printDocument.Print();
            }
            finally
            {
                printDocument.PrintPage -= printDocument_PrintPage;
                progressBar = null;
            }
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            bool hasNextPage = false;
            int pageCount = 1;
            if (batchPrintObjects != null)
            {
                // The batch decides whether another page follows and how many there are; poster
                // mode below overrides both.
                hasNextPage = batchPrintObjects.PrepareNextPage(mapSettings.MapLayer, out _);
                pageCount = batchPrintObjects.PageCount;
            }

            Graphics graphics = e.Graphics!;
            // An explicit dpi above 0 wins; otherwise the printer's X resolution if positive, else
            // the graphics DpiX. E.g. dpi -1 with a printer resolution of 600 gives 600.
            float pageDpi = dpi > 0 ? dpi : (e.PageSettings.PrinterResolution.X > 0 ? e.PageSettings.PrinterResolution.X : graphics.DpiX);
            // Page units are hundredths of an inch from the printable area's corner; the map is
            // drawn in pixels of pageDpi from the paper's corner.
            double pageWidth = e.PageBounds.Width, pageHeight = e.PageBounds.Height;
            graphics.TranslateTransform(-e.PageSettings.HardMarginX, -e.PageSettings.HardMarginY);
            if (posterPrintSettings != null)
            {
                RectangleF printableArea = e.PageSettings.PrintableArea;
                // turned like the sheet: in landscape PrintableArea can keep the portrait sides, and the tiles
                // would then run over the sheet's edge
                if (e.PageBounds.Width > e.PageBounds.Height != printableArea.Width > printableArea.Height)
                    printableArea = new RectangleF(printableArea.Y, printableArea.X, printableArea.Height, printableArea.Width);
                pageCount = posterPrintSettings.GetTileCount(printableArea);
                // The tile is in page units; the translation moves its corner onto the printable
                // area's corner and the clip drops everything outside it, e.g. tile X 800 with
                // printable X 25 shifts drawing left by 775.
                RectangleF tile = posterPrintSettings.GetTile(printableArea, pageNr);
                graphics.TranslateTransform(printableArea.X - tile.X, printableArea.Y - tile.Y);
                graphics.SetClip(tile);
                // The map is then laid out for the whole poster, not for one sheet.
                pageWidth = posterPrintSettings.PageWidth;
                pageHeight = posterPrintSettings.PageHeight;
                // Tiles continue until pageNr reaches the tile count, e.g. four tiles give pages 0
                // to 3.
                hasNextPage = pageNr + 1 < pageCount;
            }
            // Applied after the translations, so those stay in page units while drawing is in
            // pixels: at 300 dpi, 300 pixels become 100 units, one inch.
            graphics.ScaleTransform(100f / pageDpi, 100f / pageDpi);

            // Example: 850 hundredths of an inch (8.5 in) at 300 dpi give 2550 pixels; Ceiling
            // rounds a partial pixel up so the edge is covered.
            int width = (int)Math.Ceiling(pageWidth / 100 * pageDpi);
            int height = (int)Math.Ceiling(pageHeight / 100 * pageDpi);
            // Pixel size is derived per axis, e.g. an extent 5100 wide over 2550 pixels gives 2
            // units per pixel; X and Y sizes are computed separately.
            var drawMapInfo = new DrawMapInfo(width, height, printExtent.Min, new DVector2(printExtent.Width / width, printExtent.Height / height), null, pageDpi);
            if (rasterizeAll)
            {
                using RenderingTarget target = DrawMapHelpers.DrawMapToBitmap(mapSettings, drawMapInfo, true, true);
                // The bitmap is scaled into width by height in the scaled pixel units; the using
                // disposes the target when the block ends.
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(((GDIDrawableBitmap)target.Bitmap).Bitmap, 0, 0, width, height);
            }
            else
            {
                // Printer-dependent flags plus DoNotCache; the map control layer is rasterized
                // only when asked.
                RendererFlag flags = MapPrintHelpers.GetPrintDrawInfoFlags(printDocument.PrinterSettings) | RendererFlag.DoNotCache;
                if (rasterizeMapControlLayer)
                    flags |= RendererFlag.RasterizeMapControlLayer;
                DrawMapHelpers.DrawMapToGraphics(mapSettings, drawMapInfo, graphics, flags, false);
            }

            // Counted after drawing, so progress reads 1/pageCount after the first page.
            pageNr++;
            progressBar?.SetProgress((double)pageNr / pageCount);
            // Cancellation stops after the current page; the page already drawn still prints.
            e.HasMorePages = hasNextPage && !processInfo.Canceled;
        }
    }
}
