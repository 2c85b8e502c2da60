using System;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public partial class Quicklook
    {
        /// <summary>
        /// Georeferences a downloaded quicklook on the scene polygon as QuicklookInfo.GeoRefType says:
        /// Calculate ties the image corners to the footprint's corners, the world file types lay the
        /// image north-up over the footprint's extent (square cells for CreateSquareCellWorldfile),
        /// Warp keeps a georeference the image carries itself, else calculates it, and Warp,
        /// CalculateAndWarp or ForceRectify then rectify the image onto the footprint. None and
        /// Download leave the image as it came.
        /// </summary>
        private void processQuickLook(ProcessInfo processInfo, QuickLookImage result)
        {
            var type = QuicklookInfo.GeoRefType;
            if (type == QuickLookGeoRefType.None || type == QuickLookGeoRefType.Download || ScenePolygon == null)
                return;

            // Coordinates in WGS84, or in the UTM zone of the footprint's centre.
            ISpatRef spatRef = SpatRefHelpers.GcsWgs84;
            DMultiPolygon footprint = ScenePolygon.To(spatRef);
            if (QuicklookInfo.UTM)
            {
                spatRef = footprint.Extent.Center.GetDefaultUtmZone();
                footprint = footprint.To(spatRef);
            }

            RasterInformation imageInfo;
            using (IRasterReaderWriter reader = RasterCreator.OpenRasterReaderFromMemory(result.Image, null))
                imageInfo = reader.Info;
            int width = imageInfo.Width, height = imageInfo.Height;

            if (type == QuickLookGeoRefType.CreateWorldFile || type == QuickLookGeoRefType.CreateSquareCellWorldfile)
            {
                Extent extent = footprint.Extent;
                var cellSize = new DVector2(extent.Width / width, extent.Height / height);
                if (type == QuickLookGeoRefType.CreateSquareCellWorldfile)
                    cellSize = new DVector2(Math.Max(cellSize.X, cellSize.Y), Math.Max(cellSize.X, cellSize.Y));
                // Anchored at the footprint's top left corner.
                result.GeoRefInfo = GeoRefInfo.Create(new RasterInformation(width, height, imageInfo.PixelType, null, imageInfo.BandCount,
                    new DVector2(extent.Min.X, extent.Max.Y - height * cellSize.Y), cellSize, spatRef));
            }
            else if (type == QuickLookGeoRefType.Warp && imageInfo.SpatRef != null)
            {
                result.GeoRefInfo = GeoRefInfo.Create(imageInfo);
            }
            else
            {
                DVector2[] imageCorners = [new(0, 0), new(width, 0), new(width, height), new(0, height)];
                result.GeoRefInfo = GeoRefInfo.Create(imageCorners, getFootprintCorners(footprint), spatRef);
            }

            if (type == QuickLookGeoRefType.Warp || type == QuickLookGeoRefType.CalculateAndWarp || QuicklookInfo.ForceRectify)
            {
                var (image, rasterInformation) = result.CreateRectifiedImage(processInfo, spatRef, footprint,
                    QuicklookInfo.BackGround, QuicklookInfo.BackGroundTolerance,
                    QuicklookInfo.RectifyNeedsCutWithPolygon, QuicklookInfo.RectifyNeedsSetBackground);
                result.Image = image;
                result.GeoRefInfo = GeoRefInfo.Create(rasterInformation);
                // The rectified image is a GeoTIFF.
                result.FileName = Path.ChangeExtension(result.FileName, ".tif");
            }
        }

        /// <summary>
        /// The footprint vertices farthest toward the top left, top right, bottom right and bottom
        /// left, the order of the image corners they are tied to.
        /// </summary>
        private static DVector2[] getFootprintCorners(DMultiPolygon footprint)
        {
            var points = footprint.AllPoints.ToArray();
            return
            [
                points.MaxBy(p => p.Y - p.X),
                points.MaxBy(p => p.X + p.Y),
                points.MaxBy(p => p.X - p.Y),
                points.MaxBy(p => -p.X - p.Y),
            ];
        }
    }
}
