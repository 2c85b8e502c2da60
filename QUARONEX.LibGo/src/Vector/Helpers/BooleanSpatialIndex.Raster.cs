/*
 * Copies the index into a new single-band byte raster created at filePath, with one pixel per cell
 * and the cell size as pixel size. Only set cells are written, as 1, and the open raster goes back
 * to the caller, who must dispose it.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Vector.Helpers
{
    // ConvertToRaster of BooleanSpatialIndex (moved here from BooleanSpatialIndex.cs unchanged, so that the index
    // builds without the raster classes).
    public sealed partial class BooleanSpatialIndex
    {
        /// <summary>
        /// Converts this index to a raster
        /// </summary>
        public DataRaster ConvertToRaster(ISpatRef spatRef, string filePath)
        {
            RasterInformation rasterInfo = new(
                 CellCountX,
                 CellCountY,
                 RasterPixelType.PT_UCHAR,
                 0,
                 1,
                 Extent.Min,
                 new DVector2(CellSizeX, CellSizeY),
                 spatRef);

            var raster = RasterCreator.CreateRaster(filePath, rasterInfo);

            try
            {
                using (var rasterBand = raster[0].GetPixels())
                {
                    for (int yi = 0; yi < raster.Height; yi++)
                    {
                        for (int xi = 0; xi < raster.Width; xi++)
                        {
                            // Raster row yi reads index row End.Y - yi, so rows are flipped: with
                            // End.Y 9, raster row 0 reads index row 9.
                            if (GetValueAtIndex(new Index2(xi, cellsIndexExtent.End.Y - yi)))
                                rasterBand.SetByte(xi, yi, 1);
                        }
                    }

                    return raster;
                }
            }
            catch
            {
                // On failure the partly written raster is disposed before rethrowing, so the
                // caller owns a raster only when the call succeeds.
                raster.Dispose();
                throw;
            }
        }    }
}
