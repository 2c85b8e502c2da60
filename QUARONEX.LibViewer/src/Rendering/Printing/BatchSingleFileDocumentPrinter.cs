/*
 * Writes a multi-page batch as one output file per page by wrapping another IDocumentPrinter. For
 * each page, the batch object first prepares the map layer. The inner printer is then pointed at a
 * new file name in the target folder and printed without a dialog. The folder is created in the
 * constructor, so Print can rely on it. SetTargetFile is rejected because each file name is built
 * from the folder, base name, page label and extension.
 */
namespace QUARONEX.LibViewer.Rendering.Printing
{
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using System;

    public class BatchSingleFileDocumentPrinter : IDocumentPrinter
    {
        private readonly DrawMapSettings mapSettings;
        private readonly IBatchPrintObjects batchPrintObjects;
        private readonly IDocumentPrinter documentPrinter;
        private readonly string folderPath;
        private readonly string baseFileName;
        private readonly string ext;

        public BatchSingleFileDocumentPrinter(DrawMapSettings mapSettings, IBatchPrintObjects batchPrintObjects, IDocumentPrinter documentPrinter, string folderPath, string baseFileName, string ext)
        {
            this.mapSettings = mapSettings;
            this.batchPrintObjects = batchPrintObjects;
            this.documentPrinter = documentPrinter;
            this.folderPath = folderPath;
            this.baseFileName = baseFileName;
            this.ext = ext;

            FileHelpers.CreateDirectory(folderPath);
        }

        public void SetTargetFile(string filePath)
        {
            throw new NotSupportedException("BatchSingleFileDocumentPrinter does not support setting Target File.");
        }

        public void Print(ProcessInfo processInfo)
        {
            using (var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Printing + "...", default(ProgressStyle)))
            {
                int nr = 0;
                bool hasNextPage;
                // The do-while always prints at least one page, even when the first
                // PrepareNextPage reports no further page. Cancellation is checked only after a
                // page has finished.
                do
                {
                    string pageNr;
                    // The page label returned here becomes the file-name suffix. With an empty
                    // base name and label "3", the name requested is built from "3" and ext alone.
                    hasNextPage = batchPrintObjects.PrepareNextPage(mapSettings.MapLayer, out pageNr);

                    documentPrinter.SetTargetFile(FileHelpers.getFreeFilePath(folderPath, baseFileName + pageNr, ext, false));
                    documentPrinter.Print(ProcessInfo.NoDialog);

                    nr++;
                    // Progress is pages done divided by PageCount. Because the division is
                    // floating point, a PageCount of 0 gives infinity instead of throwing.
                    pb?.SetProgress((double)nr / batchPrintObjects.PageCount);

                } while (hasNextPage && !processInfo.Canceled);
            }
        }
    }
}
