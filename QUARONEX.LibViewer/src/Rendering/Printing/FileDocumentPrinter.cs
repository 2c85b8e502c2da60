/*
 * Holds the target path, draw settings, precomputed DrawMapInfo, raster creation options and
 * reference map-control layer for writing a map to a file. Only the path can change after
 * construction, through SetTargetFile, which is how a batch wrapper sends each page to its own
 * file.
 */
namespace QUARONEX.LibViewer.Rendering.Printing
{
    using QUARONEX.LibGo.Data.Raster;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibViewer.Layer;

    public partial class FileDocumentPrinter : IDocumentPrinter
    {
        private readonly DrawMapSettings mapSettings;
        private string filePath;
        private DrawMapInfo drawMapInfo;
        private RasterCreationOptions creationOptions;
        private MapControlLayer referenceMapControlLayer;

        public FileDocumentPrinter(string filePath, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, RasterCreationOptions creationOptions, MapControlLayer referenceMapControlLayer)
        {
            this.mapSettings = mapSettings;
            this.filePath = filePath;
            this.drawMapInfo = drawMapInfo;
            this.creationOptions = creationOptions;
            this.referenceMapControlLayer = referenceMapControlLayer;
        }

        public void SetTargetFile(string filePath)
        {
            // Only the path is replaced; the drawing setup from the constructor is reused for the
            // next print.
            this.filePath = filePath;
        }
    }
}
