/*
 * Wraps the float raster cut for one side of a sector correlation and converts positions between
 * its pixel grid, the underlying file's pixel grid and map coordinates. Every conversion takes one
 * of three paths. In an untransformed correlation the sector raster lies in the file's own frame,
 * and map coordinates come from rasterToMapTransform. With an on-the-fly transformation the sector
 * raster is in map space and must be carried back into file space. In the plain case the sector
 * raster and the file share map space.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class CorrelSectorRaster
    {
        private readonly   CorrelRaster                                                                          correlRaster;
        public readonly    DataRaster<float, SimpleBandData<float>>                                          RasterData;
        public readonly    bool                                                                                  untransformedCorrelation;

        public CorrelSectorRaster(CorrelRaster correlRaster, bool untransformedCorrelation, DataRaster<float, SimpleBandData<float>> rData)
        {
            this.correlRaster = correlRaster;
            this.untransformedCorrelation = untransformedCorrelation;
            this.RasterData = rData;
        }

        /// <summary>
        /// With keepCache true the raster data stays alive for reuse. The IsDisposed check lets a
        /// second call pass without disposing it again.
        /// </summary>
        public void Dispose(bool keepCache)
        {
            if (!keepCache && !RasterData.IsDisposed)
                RasterData.Dispose();
        }

        /// <summary>
        /// Returns the extent corners in the order UpperLeft, Max, LowerRight, Min, each passed
        /// through rasterToMapTransform. For a rotated or skewed frame the result is therefore a
        /// map-space quadrilateral, not an axis-aligned box.
        /// </summary>
        public DVector2[] getExtentFrom1A()
        {
            return new DVector2[] { 
                    correlRaster.rasterToMapTransform(RasterData.Extent.UpperLeft),
                    correlRaster.rasterToMapTransform(RasterData.Extent.Max),
                    correlRaster.rasterToMapTransform(RasterData.Extent.LowerRight),
                    correlRaster.rasterToMapTransform(RasterData.Extent.Min)
            };
        }


        /// <summary>
        /// Snaps the input: MapToPixel gives the containing cell, and PixelToMap of that index
        /// gives the position assigned to that cell. So fileCoord and mapCoord describe the cell,
        /// not the exact input point.
        /// </summary>
        public void getCoords(DVector2 mappoint, out Index2 fileIndex, out DVector2 fileCoord, out DVector2 mapCoord)
        {
            if (untransformedCorrelation)
            {
                // Here the sector raster is in the file's frame, so the map point is first carried
                // into that frame before the lookup.
                DVector2 vmp = correlRaster.mapToRasterTransform(mappoint);
                fileIndex = RasterData.MapToPixel(vmp);
                vmp       = RasterData.PixelToMap(fileIndex);
                fileCoord = correlRaster.dRaster.MapToDPixel(vmp);
                mapCoord  = correlRaster.rasterToMapTransform(vmp);
            }
            else if (correlRaster.hasOnTheFlyTransformation)
            {
                // Here the sector raster is in map space, so the snapped position is kept as
                // mapCoord and only then carried into file space for the file pixel.
                fileIndex = RasterData.MapToPixel(mappoint);
                DVector2 vmp = RasterData.PixelToMap(fileIndex);
                mapCoord  = vmp;
                vmp       = correlRaster.mapToRasterTransform(vmp);
                fileCoord = correlRaster.dRaster.MapToDPixel(vmp);
            }
            else
            {
                // No transformation on either side, so the snapped map position gives the file
                // pixel directly.
                fileIndex = RasterData.MapToPixel(mappoint);
                mapCoord  = RasterData.PixelToMap(fileIndex);
                fileCoord = correlRaster.dRaster.MapToDPixel(mapCoord);
            }
        }
		
        /// <summary>
        /// Unlike getCoords, the input is a fractional pixel position in the sector raster and is
        /// not snapped, so subpixel correlation offsets carry through to both outputs.
        /// </summary>
        public void GetMapCoordinate(DVector2 fileCoordinate, ISpatRef spatRef, out DVector2 origFileCoordinate, out DPoint mapCoordinate)
        {
            if (untransformedCorrelation)
            {
                DVector2 vmp    = RasterData.PixelToMap(fileCoordinate);
                origFileCoordinate = correlRaster.dRaster.MapToDPixel(vmp);
                mapCoordinate   = new DPoint(correlRaster.rasterToMapTransform(vmp), spatRef);
            }
            else if (correlRaster.hasOnTheFlyTransformation)
            {
                mapCoordinate   = new DPoint(RasterData.PixelToMap(fileCoordinate), spatRef);
                // The vector of the map point just built is carried back into the file frame.
                DVector2 vmp    = correlRaster.mapToRasterTransform(mapCoordinate.Vec2);
                origFileCoordinate = correlRaster.dRaster.MapToDPixel(vmp);
            }
            else
            {
                mapCoordinate   = new DPoint(RasterData.PixelToMap(fileCoordinate), spatRef);
                origFileCoordinate = correlRaster.dRaster.MapToDPixel(mapCoordinate.Vec2);
            }
		}
    }
}
