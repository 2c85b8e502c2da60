/*
 * Chooses and builds the document printer for exporting a map to a file, and moves map-control
 * layers before printing. CreateFilePrinter prefers vector output through the XPS or PDF system
 * printers. Otherwise it falls back to a raster printer sized from the paper size and dpi. When a
 * batch must be split into single files, it wraps the result in a per-page file printer.
 * CreateXpsOrPdfFilePrinter configures a PrintDocument for the chosen printer and can route PDF
 * through an intermediate XPS file.
 */
namespace QUARONEX.LibViewer.Rendering.Printing
{
    using QUARONEX.LibGo;
    using QUARONEX.LibGo.Data.Raster;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibViewer.Layer;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;

    public static class MapPrintHelpers
    {
        /// <summary>
        /// Null until first read. The probe result is then kept in this static field, so a printer
        /// installed later is not seen by this property.
        /// </summary>
        private static bool? hasXpsSupport;
        public const string XpsPrinterName = "Microsoft XPS Document Writer";

        public static bool HasXpsSupport
        {
            get
            {
                if (!hasXpsSupport.HasValue)
                {
                    PrinterSettings printerSettings = new()
                    {
                        PrinterName = XpsPrinterName,
                    };
                    // IsValid reports whether an installed printer has the assigned name.
                    hasXpsSupport = printerSettings.IsValid;
                }

                return (bool)hasXpsSupport;
            }
        }

        private static bool? hasPdfPrinterSupport;
        public const string PdfPrinterName = "Microsoft Print to PDF";

        public static bool HasPdfPrinterSupport
        {
            get
            {
                if (!hasPdfPrinterSupport.HasValue)
                {
                    PrinterSettings printerSettings = new()
                    {
                        PrinterName = PdfPrinterName
                    };
                    hasPdfPrinterSupport = printerSettings.IsValid;
                }

                return (bool)hasPdfPrinterSupport;
            }
        }

        /// <summary>
        /// Unlike the printer probes, this is not cached: every read checks the disk for either
        /// converter executable.
        /// </summary>
        public static bool HasXpsToPdfSupport => File.Exists(Xps2pdfPath) || File.Exists(GhostXpsPath);

        internal static string Xps2pdfPath => Path.Combine(MiscHelpers.ThirdPartyLibraryFolder, "VeryDoc.xps2pdf", "xps2pdf.exe");
        internal static string GhostXpsPath => Path.Combine(MiscHelpers.ProgramFolder, "GhostXPS", "gxps.exe");

        public static RendererFlag GetPrintDrawInfoFlags(PrinterSettings printerSettings)
        {
            // These base flags apply to every printer. Only the XPS writer, matched by name
            // ignoring case, also gets the text preparation and text drawing flags.
            RendererFlag drawInfoFlags = RendererFlag.StopWhenCacheMissing | RendererFlag.PrepareShapeDrawing | RendererFlag.PrepareAndDrawShapes | RendererFlag.NormalRendering;

            if (XpsPrinterName.Equals(printerSettings.PrinterName, StringComparison.InvariantCultureIgnoreCase))
                drawInfoFlags |= RendererFlag.PrepareTextDrawing | RendererFlag.PrepareAndDrawText;

            return drawInfoFlags;
        }

        public static IDocumentPrinter? CreateFilePrinter(DrawMapSettings mapSettings, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer, PaperSize paperSize, bool landscape, string filePath, RasterCreationOptions creationOptions, MapControlLayer referenceMapControlLayer, bool showWarningRasterizeAllForced = false, bool forceXps2Pdf = false)
        {
            // Single-file overload: there is no batch, and the extension comes from the path. For
            // "map.PDF" it is ".PDF", which the case-insensitive comparisons below still accept.
            return CreateFilePrinter(mapSettings, null, true, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer, paperSize, landscape, filePath, System.IO.Path.GetExtension(filePath), creationOptions, referenceMapControlLayer, showWarningRasterizeAllForced, forceXps2Pdf);
        }

        public static IDocumentPrinter? CreateFilePrinter(DrawMapSettings mapSettings, IBatchPrintObjects? batchPrintObjects, bool singlePageFiles, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer, PaperSize paperSize, bool landscape, string fileOrFolderPath, string ext, RasterCreationOptions creationOptions, MapControlLayer referenceMapControlLayer, bool showWarningRasterizeAllForced = false, bool forceXps2Pdf = false)
        {
            // Stays null when the vector route is not taken, or when CreateXpsOrPdfFilePrinter
            // returns null for an unsupported custom paper size. Either way, control falls to the
            // raster branch.
            IDocumentPrinter? documentPrinter = null;

            bool isPdf = ".pdf".Equals(ext, StringComparison.InvariantCultureIgnoreCase);

            // && binds tighter than ||, so an .xps target takes the vector route whenever the XPS
            // writer exists, regardless of rasterizeAll. A .pdf target needs rasterizeAll false
            // plus either the PDF printer or XPS with a converter. The batch is passed on only
            // when pages share one file. The path is passed as null when a batch is split, because
            // the wrapper sets each page's file later.
            if (".xps".Equals(ext, StringComparison.InvariantCultureIgnoreCase) && HasXpsSupport || (!rasterizeAll && isPdf && (HasPdfPrinterSupport || (HasXpsSupport && HasXpsToPdfSupport))))
            {
                // create document printer with vector printing via XPS
                documentPrinter = CreateXpsOrPdfFilePrinter(mapSettings, singlePageFiles ? null : batchPrintObjects, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer, paperSize, landscape, batchPrintObjects != null & singlePageFiles ? null : fileOrFolderPath, ext, forceXps2Pdf);

                if (documentPrinter != null && !singlePageFiles)
                    batchPrintObjects = null; // BatchPrinter is already set in CreateXpsOrPdfFilePrinter as there we need to disinguish between singlePageFiles and not.
            }

            if (documentPrinter == null) // printing via raster - add bmp instance in the printers chain.
            {
                // The warning is shown only when the caller asked for it and PDF would otherwise
                // have been vector output. The text depends on whether a converter is installed,
                // and raster output follows either way.
                if (showWarningRasterizeAllForced && isPdf && !rasterizeAll)
                {
                    string msg;
                    if (HasXpsToPdfSupport)
                        msg = string.Format(ResLibViewerStrings.MapPrintHelpers_PDF_and_XPS_printer_missing, [PdfPrinterName, XpsPrinterName, Environment.NewLine, ApplicationInfo.FullName]);
                    else
                        msg = string.Format(ResLibViewerStrings.MapPrintHelpers_PDF_printer_missing, PdfPrinterName, Environment.NewLine, ApplicationInfo.FullName);

                    MessageBoxEx.Show(msg, ResLibGoStrings.Warning, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                }

                // PaperSize is in hundredths of an inch, so dividing by 100 gives inches. A4 at
                // 827 x 1169 and 150 dpi becomes ceil(1240.5) = 1241 by ceil(1753.5) = 1754
                // pixels.
                double width = paperSize.Width / 100.0;
                double height = paperSize.Height / 100.0;

                // Landscape swaps the dimensions before the pixel size is computed.
                if (landscape)
                    MiscHelpers.Swap(ref width, ref height);

                int iWidth = (int)Math.Ceiling(width * dpi);
                int iHeight = (int)Math.Ceiling(height * dpi);

                // Resolution is map units per pixel on each axis, so the whole print extent fills
                // the bitmap, with printExtent.Min passed as the origin.
                DVector2 resolution = new(printExtent.Width / iWidth, printExtent.Height / iHeight);
                DrawMapInfo di = new(iWidth, iHeight, printExtent.Min, resolution, null, dpi);

                if (".pdf".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
                {
                    documentPrinter = new PdfFileDocumentPrinter(fileOrFolderPath, mapSettings, di, singlePageFiles ? null : batchPrintObjects);
                    if (!singlePageFiles)
                        batchPrintObjects = null; // BatchPrinter is already set in PdfFileDocumentPrinter as there we need to disinguish between singlePageFiles and not.
                }
                else
                    documentPrinter = new FileDocumentPrinter(fileOrFolderPath, mapSettings, di, creationOptions, referenceMapControlLayer);

            }

            // A batch is still set here when singlePageFiles is true, or when the raster printer
            // is a FileDocumentPrinter. The wrapper then writes one file per page into
            // fileOrFolderPath with an empty base name.
            if (batchPrintObjects != null)
                documentPrinter = new BatchSingleFileDocumentPrinter(mapSettings, batchPrintObjects, documentPrinter, fileOrFolderPath, "", ext);

            return documentPrinter;
        }

        public static IDocumentPrinter CreateXpsOrPdfFilePrinter(DrawMapSettings mapSettings, IBatchPrintObjects? batchPrintObjects, Extent printExtent, float dpi, bool rasterizeAll, bool rasterizeMapControlLayer, PaperSize paperSize, bool landscape, string? filePath, string ext, bool forceXps2Pdf = false)
        {
            string printerName;

            // This is where the driver writes. It equals filePath unless PDF goes through XPS, in
            // which case "out.pdf" becomes "out.pdf.temp.xps".
            string? intermediateFile = filePath;

            bool isPdf = ".pdf".Equals(ext, StringComparison.InvariantCultureIgnoreCase);

            bool xpsToPdf = false;
            if (isPdf)
            {
                // The PDF printer is used directly unless conversion is forced or that printer is
                // missing. In those cases, output is printed to XPS and converted afterwards.
                if (!forceXps2Pdf && HasPdfPrinterSupport)
                {
                    printerName = PdfPrinterName;
                }
                else
                {
                    printerName = XpsPrinterName;
                    xpsToPdf = true;
                    if (filePath != null)
                        intermediateFile = filePath + ".temp.xps";
                }
            }
            else
                printerName = XpsPrinterName;

            PrintDocument printDocument = new();

            printDocument.PrinterSettings.PrinterName = printerName;

            printDocument.PrintController = new StandardPrintController();
            // Together with PrintFileName below, this makes the driver write its output to a file
            // instead of a device.
            printDocument.PrinterSettings.PrintToFile = true;

            // A null path, as for a batch split into single files, leaves the output file unset
            // here. Otherwise any existing file is deleted and its folder created first.
            if (filePath != null)
            {
                FileHelpers.DeleteFile(filePath);
                FileHelpers.CreateDirectory(Path.GetDirectoryName(filePath));
                printDocument.PrinterSettings.PrintFileName = intermediateFile;
            }

            printDocument.DefaultPageSettings.PaperSize = paperSize;

            printDocument.DefaultPageSettings.Landscape = landscape;

            // dpi is truncated to whole dots, so 299.9 becomes 299.
            PrinterResolution resolution = new()
            {
                Kind = PrinterResolutionKind.Custom,
                X = (int)dpi,
                Y = (int)dpi
            };

            printDocument.DefaultPageSettings.PrinterResolution = resolution;

            // Handle non-standard page sizes when outputting to PDF directly
            if (isPdf && !forceXps2Pdf)
            {
                // Check if paper size fits within printable area - if not, force XPS2PDF pipeline or rasterization
                if (Math.Abs(printDocument.DefaultPageSettings.PaperSize.Width - printDocument.DefaultPageSettings.PrintableArea.Right) > 1
                    || Math.Abs(printDocument.DefaultPageSettings.PaperSize.Height - printDocument.DefaultPageSettings.PrintableArea.Bottom) > 1)
                {
                    // A gap of more than one hundredth of an inch between the paper and the
                    // printable area counts as an unsupported custom size. The retry passes
                    // forceXps2Pdf true, which skips this check, so it recurses only once.
                    // Returning null makes CreateFilePrinter fall back to rasterization.
                    if (HasXpsSupport && HasXpsToPdfSupport)
                    {
                        GlobalLog.LogWarning(null, "Forcing XPS2PDF because of not supported custom paper size");
                        return CreateXpsOrPdfFilePrinter(mapSettings, batchPrintObjects, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer, paperSize, landscape, filePath, ext, true);
                    }

                    GlobalLog.LogWarning(null, "Forcing rasterization because of not supported custom paper size");
                    return null;
                }
            }

            // Receives batch objects only when CreateFilePrinter wants all pages in one file;
            // otherwise it prints a single page.
            IDocumentPrinter documentPrinter = new NormalDocumentPrinter(mapSettings, batchPrintObjects,
                printDocument, printExtent, dpi, rasterizeAll, rasterizeMapControlLayer);

            // The wrapper gets both the intermediate XPS path and the final PDF path. Both are
            // null when no file path was given.
            if (xpsToPdf)
                documentPrinter = new XpsToPdfDocumentPrinter(documentPrinter, intermediateFile, filePath);

            return documentPrinter;
        }

        /// <summary>
        /// Returns the union of the draw phases of every layer it changes, which tells the caller
        /// what to refresh. An empty target extent changes nothing and returns MapRefresh.Nothing.
        /// Zooming happens only when both lists are given; if either list is null, every
        /// MapControlLayer under mapLayer is only re-centred.
        /// </summary>
        public static MapRefresh ApplyMapControlZoomAndPan(BaseLayer mapLayer, List<MapControlLayer>? zoomedMapControlLayer, List<MapControlLayer>? centeredMapControlLayer, Extent targetExtent, int? minScaleForZoom)
        {
            MapRefresh mapRefreshFlags = MapRefresh.Nothing;

            if (!targetExtent.isEmpty)
            {
                if (zoomedMapControlLayer != null && centeredMapControlLayer != null)
                {
                    foreach (MapControlLayer mapControlLayer in zoomedMapControlLayer)
                    {
                        mapRefreshFlags |= mapControlLayer.UsedDrawPhases;
                        Extent ext = targetExtent;
                        // A zero-size target, such as a single point, keeps the layer's current
                        // extent size and only moves its centre there. Any other target is passed
                        // to Expand with 1.1 on both axes before it is applied.
                        if (ext.Width == 0 && ext.Height == 0)
                        {
                            ext = mapControlLayer.MapControlExtent;
                            ext.CenterAt(targetExtent.Center);
                        }
                        else
                            ext.Expand(1.1, 1.1, true);

                        mapControlLayer.MapControlExtent = ext;

                        // Runs after the extent is set. The scale is raised to minScaleForZoom
                        // when below it, and otherwise rounded with GetNicerNumber to 2. A null
                        // minimum always takes the rounding branch.
                        if (minScaleForZoom != null && mapControlLayer.MapScale < minScaleForZoom.Value)
                            mapControlLayer.MapScale = minScaleForZoom.Value;
                        else
                            mapControlLayer.MapScale = (int)MiscHelpers.GetNicerNumber(mapControlLayer.MapScale, 2);
                    }

                    // Centred layers keep their extent size and only move to the target centre.
                    foreach (MapControlLayer mapControlLayer in centeredMapControlLayer)
                    {
                        mapRefreshFlags |= mapControlLayer.UsedDrawPhases;
                        Extent ext = mapControlLayer.MapControlExtent;

                        ext.CenterAt(targetExtent.Center);
                        mapControlLayer.MapControlExtent = ext;
                    }
                }
                else
                {
                    foreach (BaseLayer layer in mapLayer.NodeAndRealSubNodes)
                    {
                        if (layer is MapControlLayer mapControlLayer)
                        {
                            mapRefreshFlags |= mapControlLayer.UsedDrawPhases;
                            Extent ext = mapControlLayer.MapControlExtent;

                            ext.CenterAt(targetExtent.Center);
                            mapControlLayer.MapControlExtent = ext;
                        }
                    }
                }
            }

            return mapRefreshFlags;
        }

        public static void ApplySelectedFeatureAttributes(MapViewerManager main)
        {
            // Drawing stays suspended while every feature-attribute layer in the graphics group
            // applies its selected attributes. The finally block resumes drawing even if one layer
            // throws.
            main.SuspendDrawing();
            try
            {
                foreach (var layer in main.GraphicsGroup.NodeAndRealSubNodes.OfType<IFeatureAttributeLayer>())
                    (layer).ApplySelectedFeatureAttributes();
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
    }
}
