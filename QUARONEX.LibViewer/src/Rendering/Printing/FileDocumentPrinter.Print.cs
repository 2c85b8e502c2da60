namespace QUARONEX.LibViewer.Rendering.Printing
{
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Raster;
    using QUARONEX.LibGo.Vector;

    public partial class FileDocumentPrinter
    {
        /// <summary>
        /// Writes the page to the target file. With a reference map frame the image is
        /// georeferenced so that the frame's area lies on its map coordinates; otherwise the file
        /// carries no georeference (page units are not map units).
        /// </summary>
        public void Print(ProcessInfo processInfo)
        {
            RasterInformation resultRasterInfo = null;
            if (referenceMapControlLayer != null)
            {
                Extent mapExtent = referenceMapControlLayer.GetMapControlMapExtent(drawMapInfo.Extent);
                resultRasterInfo = new DrawMapInfo(drawMapInfo.Width, drawMapInfo.Height, mapExtent.Min,
                    new DVector2(mapExtent.Width / drawMapInfo.Width, mapExtent.Height / drawMapInfo.Height),
                    referenceMapControlLayer.MapControl?.Main.SpatialReference, drawMapInfo.DPI);
            }
            DrawMapHelpers.DrawMapToFile(processInfo, mapSettings, drawMapInfo, filePath, creationOptions, false, resultRasterInfo);
        }
    }
}
