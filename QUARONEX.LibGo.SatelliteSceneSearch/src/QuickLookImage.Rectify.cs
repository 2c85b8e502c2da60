/*
 * Reprojects a georeferenced quick-look image into a north-up, four-band byte GeoTIFF by
 * nearest-neighbour sampling. The image's outline is traced through the forward transform to size
 * the target grid. Each target pixel is then taken back through the inverse transform and the
 * inverted geotransform to the source pixel it copies. The raster is written to a temporary file,
 * finished by EnsureTransparency, read back as bytes and deleted, even on cancellation or failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public partial class QuickLookImage
    {
        /// <summary>
        /// Resamples the image (nearest neighbour) from its GeoRefInfo onto a north-up RGBA raster
        /// in targetSpatRef, written as a GeoTIFF through RasterCreator; returns the file's bytes and
        /// its raster information. The cell size keeps the image's resolution along its longer side,
        /// limited so that neither side exceeds maxSize pixels. Band 3 (alpha) is set by
        /// EnsureTransparency.
        /// </summary>
        public (byte[] Image, RasterInformation RasterInformation) CreateRectifiedImage(
            ProcessInfo processInfo,
            ISpatRef targetSpatRef,
            DMultiPolygon cutPolygon = null,
            int? backGround = null,
            int backBroundTolerance = 0,
            bool cutWithPolygon = true,
            bool setBackground = true,
            int maxSize = 5000
        )
        {
            if (Image == null || GeoRefInfo == null)
                throw new InvalidOperationException("The quicklook has no image or no georeference.");

            // Pixel corners (column, row) map to the image's coordinates through the geotransform;
            // its inverse takes coordinates back to pixels.
            double[] gt = GeoRefInfo.GeoTransform;
            // The determinant of the geotransform's 2 by 2 rotation and scale part; the inverse
            // mapping further down divides by it.
            double det = gt[1] * gt[5] - gt[2] * gt[4];
            if (det == 0)
                throw new InvalidOperationException("The quicklook's geotransform is singular.");
            // Without an EPSG code the image is taken to be in the target system already; a null
            // target then means no reprojection.
            ISpatRef sourceSpatRef = GeoRefInfo.EPSG != 0 ? GeoRefInfo.EPSG.CreateFromEpsg() : targetSpatRef;
            targetSpatRef ??= sourceSpatRef;

            using (IRasterReaderWriter reader = RasterCreator.OpenRasterReaderFromMemory(Image, null))
            using (DataRaster source = reader.GetRaster(true))
            using (var toTarget = sourceSpatRef.GetReprojectionTransformIfNeededAndPossible(targetSpatRef))
            using (var toSource = targetSpatRef.GetReprojectionTransformIfNeededAndPossible(sourceSpatRef))
            {
                int width = source.Width, height = source.Height;

                // The target extent holds the image's outline, sampled along its edges.
                var outline = new List<DVector2>();
                // 17 points on each of the 4 edges give 68 points. Corners repeat, and the points
                // between them catch edges that bend under reprojection.
                for (int i = 0; i <= 16; i++)
                {
                    double f = i / 16.0;
                    foreach (var (c, r) in new[] { (f * width, 0.0), (width, f * height), (f * width, height), (0.0, f * height) })
                    {
                        var p = new DVector2(gt[0] + c * gt[1] + r * gt[2], gt[3] + c * gt[4] + r * gt[5]);
                        outline.Add(toTarget?.Transform(p) ?? p);
                    }
                }
                var extent = new Extent(outline);

                // Example: an extent of 1000 by 600 units and a 2000 by 1500 pixel image give a
                // cell of 1000 / 2000 = 0.5, so 2000 by 1200 pixels. A side of 8000 pixels is
                // limited to 5000, so the cell becomes 0.2.
                double cell = Math.Max(extent.Width, extent.Height) / Math.Min(Math.Max(width, height), maxSize);
                int newWidth = Math.Max(1, (int)Math.Ceiling(extent.Width / cell));
                int newHeight = Math.Max(1, (int)Math.Ceiling(extent.Height / cell));
                // The origin is placed at extent.Max.Y minus the rounded-up height, so the top
                // edge lines up with the extent's top even when ceiling adds a row.
                var info = new RasterInformation(newWidth, newHeight, RasterPixelType.PT_UCHAR, null, 4,
                    new DVector2(extent.Min.X, extent.Max.Y - newHeight * cell), new DVector2(cell, cell), targetSpatRef);

                // A unique name per call keeps concurrent calls from sharing a file.
                string file = Path.Combine(Path.GetTempPath(), "ql_" + Guid.NewGuid().ToString("N") + ".tif");
                try
                {
                    using (DataRaster newRaster = RasterCreator.CreateRaster(file, info))
                    {
                        using (var sourcePixels = source.GetPixels())
                        using (var pixels = newRaster.GetPixels())
                        {
                            for (int y = 0; y < newHeight; y++)
                            {
                                processInfo.ThrowIfCancellationRequested();
                                for (int x = 0; x < newWidth; x++)
                                {
                                    var p = info.PixelToMap(x, y);
                                    // Pixels whose point cannot be transformed back, or that fall
                                    // outside the source image, are skipped and keep their initial
                                    // value.
                                    if (toSource != null && !toSource.TryTransform(p, out p))
                                        continue;
                                    double dx = p.X - gt[0], dy = p.Y - gt[3];
                                    // These invert the geotransform. Example: gt = (100, 2, 0,
                                    // 500, 0, -2) and the point (105, 495) give dx 5, dy -5 and
                                    // det -4, so col = -10 / -4 = 2.5, which floors to 2, and row
                                    // = -10 / -4 = 2.5, which also floors to 2.
                                    int col = (int)Math.Floor((gt[5] * dx - gt[2] * dy) / det);
                                    int row = (int)Math.Floor((gt[1] * dy - gt[4] * dx) / det);
                                    if (col < 0 || row < 0 || col >= width || row >= height)
                                        continue;
                                    // A grey image fills all three colour bands.
                                    for (int iBand = 0; iBand < 3; iBand++)
                                        pixels[iBand].SetDouble(x, y, sourcePixels[Math.Min(iBand, source.BandCount - 1)].GetDouble(col, row));
                                }
                            }
                        }
                        // Runs after the pixel accessors are disposed and while the raster is
                        // still open.
                        EnsureTransparency(newRaster, cutWithPolygon, setBackground, cutPolygon, backGround, backBroundTolerance);
                    }
                    // The file is read only after the raster's using block has closed it.
                    return (File.ReadAllBytes(file), info);
                }
                finally
                {
                    // Runs on success, exception or cancellation alike.
                    FS.DeleteRasterFiles(file);
                }
            }
        }
    }
}
