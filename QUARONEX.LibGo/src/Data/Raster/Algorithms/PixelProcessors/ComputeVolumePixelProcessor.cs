/*
 * Measures the volume between a DEM and either a second DEM or a constant height, pixel by pixel
 * over the first DEM. The second height is read by a fixed index offset when both grids share cell
 * size and borders. Otherwise it is sampled bilinearly at the pixel's map position, reprojected
 * when the reference systems differ. Absolute differences are summed, so DoUnitConversions must
 * run once after all pixels.
 */
using System;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class ComputeVolumePixelProcessor : IPixelProcessor
    {
        readonly IBandPixels dem1;
        readonly IBandPixels dem2;
        readonly bool dem2HasSamePixelBorders;
        readonly int dem2OffsetX;
        readonly int dem2OffsetY;
        readonly double noDataVal1;
        readonly double noDataVal2;
        readonly ICoordTransform coordTransform;
        readonly double constValue;

        /// <summary>
        /// Filled by DoUnitConversions: all, add and sub hold the totals in the unit named by unit.
        /// Until that call the m3 fields hold plain sums of height differences.
        /// </summary>
        public string unit;
        public double all;
        public double add;
        public double sub;
        public double allm3;
        public double addm3;
        public double subm3;
        public double allkm3;
        public double addkm3;
        public double subkm3;

        public ComputeVolumePixelProcessor(IBandPixels dem1, IBandPixels dem2)
        {
            this.dem1 = dem1;
            this.dem2 = dem2;

            noDataVal1 = dem1.Info.DoubleNoDataValue;
            noDataVal2 = dem2.Info.DoubleNoDataValue;

            // When the reference systems differ and can be transformed, pixels are always
            // resampled through coordTransform, so the same-border check below is skipped.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(dem1.Info.SpatRef, dem2.Info.SpatRef))
            {
                coordTransform = SpatRefHelpers.GetReprojectionTransform(dem1.Info.SpatRef, dem2.Info.SpatRef);
                return;
            }

            dem2HasSamePixelBorders = RasterHelpers.HasIdenticalCellSizeAndCellBorders(this.dem1.Info, this.dem2.Info);

            if (dem2HasSamePixelBorders)
            {
                // The offset is dem2's pixel index of dem1's origin; if dem1 pixel (0,0) falls on
                // dem2 pixel (3,5), dem1 pixel (x,y) reads dem2 pixel (x+3, y+5).
                Index2 offset = this.dem2.Info.MapToPixel(RasterInfo.PixelToMap(0, 0));
                dem2OffsetX = offset.X;
                dem2OffsetY = offset.Y;
            }
        }

        public ComputeVolumePixelProcessor(IBandPixels dem1, double constValue)
        {
            this.dem1 = dem1;
            this.constValue = constValue;

            noDataVal1 = dem1.Info.DoubleNoDataValue;
            // A constant second height can only match double.MinValue if the constant is that
            // value, so every valid dem1 pixel is counted.
            noDataVal2 = double.MinValue;
        }

        public RasterInformation RasterInfo { get { return dem1.Info; } }

        public void ProcessPixel(int x, int y)
        {
            double val1 = (double)dem1.GetDouble(x, y);

            if (val1 != noDataVal1)
            {
                double val2 = constValue;

                if ( dem2 != null )
                {
                    if (dem2HasSamePixelBorders)
                    {
                        val2 = dem2.GetDoubleSafe(x + dem2OffsetX, y + dem2OffsetY);
                    }
                    else
                    {
                        DVector2 coord = RasterInfo.PixelToMap(x, y);

                        if (coordTransform != null)
                            coord = coordTransform.Transform(coord);

                        // The map coordinate becomes fractional dem2 pixel positions, so dem2 is
                        // sampled bilinearly at a point that need not be a whole pixel.
                        val2 = dem2.GetBilinear(dem2.Info.MapToDPixelX(coord.X), dem2.Info.MapToDPixelY(coord.Y));
                    }
                }

                if ( val2 != noDataVal2 )
                {
                    // Where the second height is higher the difference goes to addm3, otherwise,
                    // including equal heights, to subm3, so allm3 equals addm3 plus subm3.
                    double diffVal = Math.Abs(val1 - val2);

                    allm3 += diffVal;

                    if (val2 > val1)
                        addm3 += diffVal;
                    else
                        subm3 += diffVal;
                }
            }
        }

        public void Dispose()
        {
            if (coordTransform != null)
                coordTransform.Dispose();
        }

        public void DoUnitConversions()
        {
            DVector2 scale = new DVector2(1, 1);

            if (RasterInfo.SpatRef != null && RasterInfo.SpatRef.IsGeographic())
            {
                // For geographic systems the cell size is in degrees and is scaled to metres using
                // the extent's centre latitude; otherwise the scale stays 1.
                scale = SpatRefHelpers.GetMeterDegreeScale(RasterInfo.Extent.Center.Y);
            }

            unit = "m³";

            // Each sum times the cell area gives a volume; projected cells of 2 by 3 and summed
            // differences of 10 give 60 m³.
            allm3 *= RasterInfo.CellSize.X * scale.X * RasterInfo.CellSize.Y * scale.Y;
            addm3 *= RasterInfo.CellSize.X * scale.X * RasterInfo.CellSize.Y * scale.Y;
            subm3 *= RasterInfo.CellSize.X * scale.X * RasterInfo.CellSize.Y * scale.Y;

            all = allm3;
            add = addm3;
            sub = subm3;

            allkm3 = allm3 / 1000000000;
            addkm3 = addm3 / 1000000000;
            subkm3 = subm3 / 1000000000;

            // Only a total above 1e9 m³ switches the reported fields to km³, so 2.5e9 m³ is
            // reported as 2.5 km³.
            if (allm3 > 1000000000)  // More than billion cubic meters
            {
                all = allkm3;
                add = addkm3;
                sub = subkm3;
                unit = "km³";
            }
        }
    }
}
