/*
 * Copies pixel values from a source band or raster into a target block, either on matching map
 * coordinates or through a coordinate transformation, using one of several resampling rules.
 * InsertResampled runs without a transform and is the only method here with the area-average and
 * area max/min modes. Its other modes map each target pixel's map position to a fractional source
 * pixel and ask the source pixel reader for a value. The two InsertTransformed entry points hand
 * over to InsertResampled when no transform is given. Otherwise they run one exact pass, or split
 * the block into square tiles and run the per-extent overload once per tile with an approximate
 * transform built for that tile. The multi-band variants do the same for every target band in a
 * band mapping, transforming each pixel position once and sampling all mapped bands there.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Diagnostics;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Static helpers with no fields other than one constant; every method writes its results only
    /// into the target block or blocks it is given.
    /// </summary>
    public static class RasterBlockHelpers
    {
        #region constants
        public const double BilinearAreaResampleThresh = 3.0;
        #endregion

        #region resampling

        /// <summary>
        /// Fills every pixel of the target block's index extent from one source band, with target
        /// and source assumed to share a coordinate system, since positions go straight from target
        /// map coordinates to source pixel coordinates. The branch is picked by type. Area modes
        /// always write a value or the no-data value. Point modes leave a pixel unchanged when the
        /// sample is source no-data and insertNoData is false. Any type without a branch throws.
        /// </summary>
        public static void InsertResampled<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
            (TConverter converter, 
            BlockPixels<TPixelType> targetBlock,
            ResamplingTypes type, double noDataThresh, bool insertNoData,
            bool canCopyValuesSamePixelType,
            Band<TSourcePixelType, TSourceBandData> source)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // Shared by all branches with different meanings: in the area modes they hold the
            // target-to-source cell size ratios, in the point modes the fractional source pixel
            // position of the current target pixel.
            double posX, posY;

            RasterInformation sourceInfo = source.Info;
            RasterInformation targetInfo = targetBlock.Info;
            // Taken from the block's own no-data info. The per-extent overloads below derive
            // theirs from the RasterInformation passed in instead.
            TPixelType noDataValue = targetBlock.NoDataInfo.NoDataValue;
            // Both loops below walk this extent with inclusive Start and End indices.
            IndexExtent blockExtent = targetBlock.GetIndexExtent();

            double val;

            // The pixel reader is disposed when the branch finishes, including when an unsupported
            // type throws.
            using (BandPixels<TSourcePixelType, TSourceBandData> bandPixels = source.GetPixels())
            {
                // Area averaging: each target pixel covers a rectangle of source pixels, and
                // partially covered source pixels count in proportion to the covered fraction.
                if (type == ResamplingTypes.AreaResample)
                {
                    // Source pixels per target pixel. For example, a 30 m target cell over a 10 m
                    // source cell gives posX = 3.0.
                    posX = targetInfo.CellSize.X / sourceInfo.CellSize.X;
                    posY = targetInfo.CellSize.Y / sourceInfo.CellSize.Y;
                    Extent targetBlockExtent = targetInfo.getExtent(blockExtent);
                    // The first stage compares a vertical coverage sum against areaThreshX, hence
                    // the product with posY, and the second stage compares a horizontal one
                    // against areaThreshY. With noDataThresh 0.5 and posY 4, a column needs more
                    // than 2.0 source pixels of valid coverage.
                    double areaThreshX = noDataThresh * posY, areaThreshY = noDataThresh * posX;

                    double lowY, highY, area, firstStageVal, firstStageValArea;
                    int start, end, curY;

                    // Process extent in 2 stage process,
                    // First compute average values for each source column taking into account areas
                    // Then compute the averages from these values
                    // This is equvalent giving equal weights to each value instead of dependent weights

                    // Pre-compute start and end column for block
                    int colBlockStart = Math.Max((int)Math.Floor(
                        sourceInfo.MapToDPixelX(targetBlockExtent.Min.X)), 0);
                    // The columns touched by the block are clamped to the source raster, so pixels
                    // outside it are never read.
                    int colBlockEnd = Math.Min((int)Math.Ceiling(
                        sourceInfo.MapToDPixelX(targetBlockExtent.Max.X)), source.Width - 1);

                    // Temporary row and offset, for storing results of first stage
                    double[] row = new double[colBlockEnd - colBlockStart + 1];
                    // calculate offset for col 0,0 in source raster to x,y coordinate system used in targetBlock
                    double sourceOffsetX = (targetBlockExtent.Min.X - sourceInfo.Extent.Min.X) / sourceInfo.CellSize.X;
                    // Distance from the source's left and top edges to the block's left and top
                    // edges, measured in source pixels. Rows count downward from the top edge.
                    double sourceOffsetY = (sourceInfo.Extent.Max.Y - targetBlockExtent.Max.Y) / sourceInfo.CellSize.Y;

                    // For each pixel in targetBlock, which has at least one overlap with source raster
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        // Compute index in block raster
                        int yBlock = y - targetBlock.Start.Y;

                        // First stage averaging for each column
                        for (int col = colBlockStart; col <= colBlockEnd; col++)
                        {
                            // Compute left and right bounds
                            lowY = yBlock * posY + sourceOffsetY;
                            // Vertical span of this target row in source pixel rows. With posY
                            // 2.5, offset 10 and yBlock 1 this gives 12.5 to 15.0.
                            highY = (yBlock + 1) * posY + sourceOffsetY;

                            // Pre compute search boundaries
                            start = Math.Max((int)Math.Floor(lowY), 0);
                            // Only source rows inside the raster are visited. For 12.5 to 15.0
                            // that is rows 12, 13 and 14.
                            end = Math.Min((int)Math.Ceiling(highY), source.Height);

                            // Init searching
                            firstStageVal = 0.0;
                            firstStageValArea = 0.0;

                            // Search and average
                            for (curY = start; curY < end; curY++)
                            {
                                // Source no-data pixels add neither value nor area, so a column's
                                // average uses only its valid pixels.
                                val = bandPixels.GetDouble(col, curY);
                                if (val != sourceInfo.DoubleNoDataValue)
                                {
                                    // - determine intersection area
                                    area = 1.0;
                                    // The top source row loses the part above lowY. In the
                                    // example, row 12 keeps 1 - 0.5 = 0.5.
                                    if (curY < lowY)
                                        area -= (lowY - curY);
                                    // The bottom row loses the part below highY. Row 14 ends
                                    // exactly at 15.0, so it keeps its full 1.0, giving a total
                                    // area of 2.5.
                                    if (curY + 1 > highY)
                                        area -= (curY + 1 - highY);

                                    // - in second stage, we are averaging
                                    // taking into consideration areas of intersections
                                    firstStageVal += area * val;
                                    // The stored column value is marked as source no-data when the
                                    // valid area does not exceed the threshold, and the second
                                    // stage then skips it.
                                    firstStageValArea += area;
                                }
                            }

                            // Store result
                            row[col - colBlockStart] = (firstStageValArea > areaThreshX) ?
                                firstStageVal / firstStageValArea : sourceInfo.DoubleNoDataValue;
                        }

                        // Second stage averaging for each row
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            // Compute index in block raster
                            int xBlock = x - targetBlock.Start.X;

                            // compute left and right bounds
                            lowY = xBlock * posX + sourceOffsetX - colBlockStart;
                            // Same span logic for columns, but in indices of the temporary row,
                            // hence the subtraction of colBlockStart. With posX 2, offset 3.25,
                            // colBlockStart 3 and xBlock 0 the span is 0.25 to 2.25.
                            highY = (xBlock + 1) * posX + sourceOffsetX - colBlockStart;

                            // Pre compute search boundaries
                            start = Math.Max((int)Math.Floor(lowY), 0);
                            // Clamped to the temporary row. For 0.25 to 2.25 this visits indices
                            // 0, 1 and 2 with weights 0.75, 1.0 and 0.25.
                            end = Math.Min((int)Math.Ceiling(highY), row.Length);

                            // Init searching
                            val = 0.0;
                            area = 0.0;

                            // Search and average
                            for (curY = start; curY < end; curY++)
                            {
                                // Each valid column average is weighted only by its horizontal
                                // overlap, however much of its own vertical span held valid data.
                                if (row[curY] != sourceInfo.DoubleNoDataValue)
                                {
                                    firstStageVal = 1.0;
                                    if (curY < lowY)
                                        firstStageVal -= (lowY - curY);
                                    if (curY + 1 > highY)
                                        firstStageVal -= (curY + 1 - highY);

                                    // Here firstStageVal is reused as the horizontal weight and
                                    // val as the weighted sum.
                                    val += firstStageVal * row[curY];
                                    area += firstStageVal;
                                }
                            }

                            // Sums the same way as the first stage but against areaThreshY. A
                            // failing pixel gets the target no-data value whatever insertNoData
                            // says.
                            if (area > areaThreshY)
                                targetBlock[x, y] = converter.FromDouble(val / area);
                            else
                                targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else if (type == ResamplingTypes.Bilinear)
                {
                    // Point sampling. The source row position depends only on y, so it is computed
                    // once per target row.
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        // Target pixel index to map coordinate to fractional source pixel. The
                        // result may lie outside the source, and the reader decides what that
                        // returns.
                        posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));
                            // noDataThresh is passed on to the bilinear sampler, which decides how
                            // much no-data among its neighbours is tolerated.
                            val = bandPixels.GetBilinear(posX, posY, noDataThresh);
                            // A source no-data result is never converted. When insertNoData is
                            // false, the pixel keeps whatever the block already held, so later
                            // calls can fill gaps without erasing earlier data.
                            if (val == sourceInfo.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                    targetBlock[x, y] = noDataValue;
                            }
                            else targetBlock[x, y] = converter.FromDouble(val);
                        }
                    }
                }
                else if (type == ResamplingTypes.Bicubic)
                {
                    // Same flow as bilinear, but the bicubic sampler takes no no-data threshold.
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));
                            val = bandPixels.GetBicubic(posX, posY);
                            if (val == sourceInfo.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                    targetBlock[x, y] = noDataValue;
                            }
                            else targetBlock[x, y] = converter.FromDouble(val);
                        }
                    }
                }
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    // When the caller states that source and target pixel types match, raw source
                    // values are copied without the double round trip through the converter.
                    if (canCopyValuesSamePixelType)
                    {
                        // The as cast yields null unless the block really is of the source pixel
                        // type, so the flag must only be set when the types match.
                        BlockPixels<TSourcePixelType> targetPixelsSameType =
                            targetBlock as BlockPixels<TSourcePixelType>;
                        TSourcePixelType neighbVal, noDataVal;
                        // The no-data value is built in the source pixel type from the target's
                        // RasterInformation, or from the type's default when the target declares
                        // none.
                        if (targetInfo.HasNoDataVal)
                            noDataVal = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else noDataVal = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                        {
                            posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                            for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                            {
                                posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));

                                // The reader reports whether it found a valid value near the
                                // position, and no converter or no-data comparison is needed.
                                if (bandPixels.TryGetNearestValidValue(posX, posY, out neighbVal))
                                    targetPixelsSameType[x, y] = neighbVal;
                                else if (insertNoData)
                                    targetPixelsSameType[x, y] = noDataVal;
                            }
                        }
                    }
                    else
                    {
                        // General nearest-neighbour path: the value comes back as a double, is
                        // checked against source no-data, then converted.
                        for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                        {
                            posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                            for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                            {
                                posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));
                                val = bandPixels.GetNearestNeighbor(posX, posY);
                                if (val == sourceInfo.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                        targetBlock[x, y] = noDataValue;
                                }
                                else targetBlock[x, y] = converter.FromDouble(val);
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    // Writes the largest value the reader finds around the position.
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));
                            val = bandPixels.GetMaxInNeigh(posX, posY);
                            if (val == sourceInfo.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                    targetBlock[x, y] = noDataValue;
                            }
                            else targetBlock[x, y] = converter.FromDouble(val);
                        }
                    }
                }
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    // Mirror of the branch above, using the smallest value around the position.
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        posY = sourceInfo.MapToDPixelY(targetInfo.PixelToMapY(y));
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            posX = sourceInfo.MapToDPixelX(targetInfo.PixelToMapX(x));
                            val = bandPixels.GetMinInNeigh(posX, posY);
                            if (val == sourceInfo.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                    targetBlock[x, y] = noDataValue;
                            }
                            else targetBlock[x, y] = converter.FromDouble(val);
                        }
                    }
                }
                else if (type == ResamplingTypes.MaxValueAreaResample ||
                    type == ResamplingTypes.MinValueAreaResample)
                {
                    // The max and min area modes share one loop, and the delegate with its
                    // identity value selects which extreme is kept.
                    Func<double, double, double> operatorMethod;
                    double initMaxVal;

                    if (type == ResamplingTypes.MaxValueAreaResample)
                    {
                        operatorMethod = Math.Max;
                        // Starting at the identity of the chosen operation means the first valid
                        // value always replaces it. valAssigned, not this value, tells whether
                        // anything was found.
                        initMaxVal = Double.NegativeInfinity;
                    }
                    else
                    {
                        operatorMethod = Math.Min;
                        initMaxVal = Double.PositiveInfinity;
                    }

                    // Same geometry and column range as the averaging branch. noDataThresh plays
                    // no part in these two modes.
                    posX = targetInfo.CellSize.X / sourceInfo.CellSize.X;
                    posY = targetInfo.CellSize.Y / sourceInfo.CellSize.Y;
                    Extent targetBlockExtent = targetInfo.getExtent(blockExtent);

                    double lowY, highY, firstStageVal;
                    bool valAssigned;
                    int start, end, curY;

                    // Pre-compute start and end column for block
                    int colBlockStart = Math.Max((int)Math.Floor(
                        sourceInfo.MapToDPixelX(targetBlockExtent.Min.X)), 0);
                    int colBlockEnd = Math.Min((int)Math.Ceiling(
                        sourceInfo.MapToDPixelX(targetBlockExtent.Max.X)), source.Width - 1);

                    // Temporary row and offset, for storing results of first stage
                    double[] row = new double[colBlockEnd - colBlockStart + 1];
                    // calculate offset for col 0,0 in source raster to x,y coordinate system used in targetBlock
                    double sourceOffsetX = (targetBlockExtent.Min.X - sourceInfo.Extent.Min.X) / sourceInfo.CellSize.X;
                    // Same offsets as in the averaging branch: the block's left and top edges in
                    // source pixel units.
                    double sourceOffsetY = (sourceInfo.Extent.Max.Y - targetBlockExtent.Max.Y) / sourceInfo.CellSize.Y;

                    // For each pixel in targetBlock, which has at least one overlap with source raster
                    for (int y = blockExtent.Start.Y; y <= blockExtent.End.Y; y++)
                    {
                        // Compute index in block raster
                        int yBlock = y - targetBlock.Start.Y;

                        // First stage averaging for each column
                        for (int col = colBlockStart; col <= colBlockEnd; col++)
                        {
                            // Compute left and right bounds
                            lowY = yBlock * posY + sourceOffsetY;
                            // Vertical span of this target row in source pixel rows, as in the
                            // averaging branch.
                            highY = (yBlock + 1) * posY + sourceOffsetY;

                            // Pre compute search boundaries
                            start = Math.Max((int)Math.Floor(lowY), 0);
                            // Same clamping as before, so only source rows inside the raster are
                            // visited.
                            end = Math.Min((int)Math.Ceiling(highY), source.Height);

                            // Init search
                            firstStageVal = initMaxVal;
                            // Reset for each column so no extreme carries over from the previous
                            // column.
                            valAssigned = false;

                            // Search and assign max value to firstStageVal
                            for (curY = start; curY < end; curY++)
                            {
                                val = bandPixels.GetDouble(col, curY);
                                // A source pixel counts only if it overlaps the span by more than
                                // 0.001 pixel on both sides. With lowY 12.9995, row 12 is left out
                                // because 0.9995 is not below 0.999, so slivers touched by
                                // rounding do not decide the extreme.
                                if (val != sourceInfo.DoubleNoDataValue &&
                                    lowY - curY < 0.999 && curY + 1 - highY < 0.999)
                                {
                                    // Keeps the running maximum or minimum of the valid source
                                    // pixels in this column.
                                    firstStageVal = operatorMethod(firstStageVal, val);
                                    valAssigned = true;
                                }
                            }

                            // Store result
                            row[col - colBlockStart] = valAssigned ? firstStageVal : sourceInfo.DoubleNoDataValue;
                        }

                        // Second stage, get max from row
                        for (int x = blockExtent.Start.X; x <= blockExtent.End.X; x++)
                        {
                            // Compute index in block raster
                            int xBlock = x - targetBlock.Start.X;

                            // compute left and right bounds
                            lowY = xBlock * posX + sourceOffsetX - colBlockStart;
                            // Horizontal span in temporary row indices, as in the averaging
                            // branch.
                            highY = (xBlock + 1) * posX + sourceOffsetX - colBlockStart;

                            // Pre compute search boundaries
                            start = Math.Max((int)Math.Floor(lowY), 0);
                            end = Math.Min((int)Math.Ceiling(highY), row.Length);

                            // Init searching
                            firstStageVal = initMaxVal;
                            // Reset for each target pixel so no extreme carries over from the
                            // previous pixel.
                            valAssigned = false;

                            // Search and assign max value to firstStageVal
                            for (curY = start; curY < end; curY++)
                            {
                                // The same sliver rule is applied to the columns, and no-data
                                // columns are skipped.
                                if (row[curY] != sourceInfo.DoubleNoDataValue &&
                                    lowY - curY < 0.999 && curY + 1 - highY < 0.999)
                                {
                                    firstStageVal = operatorMethod(firstStageVal, row[curY]);
                                    valAssigned = true;
                                }
                            }

                            // As in the averaging mode, a pixel without any valid column is always
                            // set to no-data.
                            if (valAssigned) targetBlock[x, y] = converter.FromDouble(firstStageVal);
                            else targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else
                {
                    // Reached for any resampling type without a branch above; the target block is
                    // left unchanged.
                    throw new Exception("ResamplingType not supported");
                }
            }
        }

        #endregion

        #region transformation
        /// <summary>
        /// Entry point for one band that may need reprojection. projectionQuality either requests
        /// the exact transform or, cast to int, gives the tile edge in pixels used with an
        /// approximate transform.
        /// </summary>
        public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
            (RasterInformation targetInfo,
            TConverter converter, BlockPixels<TPixelType> targetBlock,
            ProjectionQuality projectionQuality,
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf, ResamplingTypes type, double noDataThresh,
            bool insertNoData, bool canCopyValuesSamePixelType,
            Band<TSourcePixelType, TSourceBandData> source)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // Skip transform id possible
            if (transf == null)
            {
                // With no transform, targetInfo is not used and InsertResampled reads the block's
                // own info instead. This is the only route to the area-resample modes, since the
                // per-extent overload throws for them.
                InsertResampled(converter, targetBlock, type, noDataThresh,
                    insertNoData, canCopyValuesSamePixelType, source);
                return;
            }

            // use exact transform
            if (projectionQuality == ProjectionQuality.Exact || !transf.CanCreateFasterApproxTransform)
            {
                // Used when exact quality is asked for or the transform cannot provide an
                // approximation: one pass over the whole block with the full transform.
                InsertTransformed(targetInfo, converter, targetBlock, targetBlock.GetIndexExtent(),
                    transf, type, noDataThresh,
                    insertNoData, canCopyValuesSamePixelType, source);
                return;
            }

            // Reused for every tile; all four of its bounds are overwritten before each use.
            IndexExtent subBlock = new IndexExtent();

            // sub-divide to improve projection transformation by using approximate transformation
            IndexExtent targetBlockExtent = targetBlock.GetIndexExtent();

            // Tile count per axis is rounded up. For a width of 300 and subSize 64 this gives 5
            // columns, the last spanning Start+256 to Start+299.
            int subSize = (int)projectionQuality;
            int cols = (int)Math.Ceiling((double)targetBlockExtent.Width / subSize);
            int rows = (int)Math.Ceiling((double)targetBlockExtent.Height / subSize);

            DVector2[] subBlockBoundaries = new DVector2[4];

            for (int y = 0; y < rows; y++)
            {
                subBlock.Start.Y = targetBlockExtent.Start.Y + (y * subSize);
                // The last tile in a row or column is cut off at the block's end index.
                subBlock.End.Y = Math.Min(targetBlockExtent.End.Y, subBlock.Start.Y + subSize - 1);

                for (int x = 0; x < cols; x++)
                {
                    subBlock.Start.X = targetBlockExtent.Start.X + (x * subSize);
                    subBlock.End.X = Math.Min(targetBlockExtent.End.X, subBlock.Start.X + subSize - 1);

                    // The tile's corners, going round it, each pushed half a pixel outward so the
                    // approximate transform covers the tile's outer pixel edges and not just its
                    // outer pixel indices.
                    subBlockBoundaries[0] = targetInfo.DPixelToMap(subBlock.Start.X - 0.5, subBlock.Start.Y - 0.5);
                    subBlockBoundaries[1] = targetInfo.DPixelToMap(subBlock.End.X + 0.5, subBlock.Start.Y - 0.5);
                    subBlockBoundaries[2] = targetInfo.DPixelToMap(subBlock.End.X + 0.5, subBlock.End.Y + 0.5);
                    subBlockBoundaries[3] = targetInfo.DPixelToMap(subBlock.Start.X - 0.5, subBlock.End.Y + 0.5);

                    // dispose early if possible
                    // this way fasterTransformation uses less resources
                    using (QUARONEX.LibGo.CoordinateSystems.ICoordTransform fasterTransformation =
                        transf.CreateFastApproxTransform(subBlockBoundaries, out DVector2[] feedbackTransformedVertices,
                        out bool feedbackHasValidTransf))
                    {
                        // Each tile is filled with its own approximation, which the using block
                        // disposes before the next tile is built.
                        InsertTransformed(targetInfo, converter, targetBlock, subBlock, fasterTransformation, 
                            type, noDataThresh, insertNoData,
                            canCopyValuesSamePixelType, source);
                    }
                }
            }
        }

        /// <summary>
        /// Multi-band counterpart of the method above. converter and targetBlocks are indexed by
        /// target band index, and the mapping names which source band feeds each target band.
        /// </summary>
        public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
            (RasterBandMapping mapping, RasterInformation targetInfo,
            TConverter[] converter, MappedRasterBlockPixels<TPixelType> targetBlocks,
            ProjectionQuality projectionQuality,
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf, ResamplingTypes type, double noDataThresh,
            bool insertNoData, bool canCopyValuesSamePixelType,
            DataRaster<TSourcePixelType, TSourceBandData> source)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // Skip transform id possible
            if (transf == null)
            {
                // Without a transform, each mapped band is resampled on its own from the source
                // band the mapping assigns to it.
                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                    InsertResampled(converter[targetBandIndex], targetBlocks[targetBandIndex], 
                        type, noDataThresh, insertNoData, canCopyValuesSamePixelType, 
                        source[mapping.GetSourceBandIndex(targetBandIndex)]);
                return;
            }

            // use exact transform
            if (projectionQuality == ProjectionQuality.Exact || !transf.CanCreateFasterApproxTransform)
            {
                // Needs at least one mapped band; the extent of the first mapped band's block is
                // used for all bands.
                InsertTransformedMultiBand(mapping, targetInfo, converter, targetBlocks, targetBlocks[mapping.MappedTargetBandIndices[0]].GetIndexExtent(), 
                    transf, type, noDataThresh,
                    insertNoData, canCopyValuesSamePixelType, source);
                return;
            }

            IndexExtent subBlock = new IndexExtent();

            // sub-divide to improve projection transformation by using approximate transformation
            IndexExtent targetBlockExtent = targetBlocks[mapping.MappedTargetBandIndices[0]].GetIndexExtent();

            // Tiling is the same as in the single-band method; each tile samples every mapped
            // band.
            int subSize = (int)projectionQuality;
            int cols = (int)Math.Ceiling((double)targetBlockExtent.Width / subSize);
            int rows = (int)Math.Ceiling((double)targetBlockExtent.Height / subSize);

            DVector2[] subBlockBoundaries = new DVector2[4];

            for (int y = 0; y < rows; y++)
            {
                subBlock.Start.Y = targetBlockExtent.Start.Y + (y * subSize);
                subBlock.End.Y = Math.Min(targetBlockExtent.End.Y, subBlock.Start.Y + subSize - 1);

                for (int x = 0; x < cols; x++)
                {
                    subBlock.Start.X = targetBlockExtent.Start.X + (x * subSize);
                    subBlock.End.X = Math.Min(targetBlockExtent.End.X, subBlock.Start.X + subSize - 1);

                    // The same four corners, pushed out by half a pixel, as in the single-band
                    // method.
                    subBlockBoundaries[0] = targetInfo.DPixelToMap(subBlock.Start.X - 0.5, subBlock.Start.Y - 0.5);
                    subBlockBoundaries[1] = targetInfo.DPixelToMap(subBlock.End.X + 0.5, subBlock.Start.Y - 0.5);
                    subBlockBoundaries[2] = targetInfo.DPixelToMap(subBlock.End.X + 0.5, subBlock.End.Y + 0.5);
                    subBlockBoundaries[3] = targetInfo.DPixelToMap(subBlock.Start.X - 0.5, subBlock.End.Y + 0.5);

                    // dispose early if possible
                    // this way fasterTransformation uses less resources
                    using (QUARONEX.LibGo.CoordinateSystems.ICoordTransform fasterTransformation = 
                        transf.CreateFastApproxTransform(subBlockBoundaries, out DVector2[] feedbackTransformedVertices,
                        out bool feedbackHasValidTransf))
                    {
                        // Each tile's approximate transform serves all bands and is disposed
                        // before the next tile.
                        InsertTransformedMultiBand(mapping, targetInfo, converter, targetBlocks, subBlock, fasterTransformation,
                            type, noDataThresh, insertNoData,
                            canCopyValuesSamePixelType, source);
                    }
                }
            }
        }

        /// <summary>
        /// Fills only targetIndexExtent of the block, transforming each target pixel's map
        /// coordinate into the source coordinate system before sampling. Area-resample types are
        /// not handled and throw.
        /// </summary>
        public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
            (RasterInformation targetInfo, TConverter converter, BlockPixels<TPixelType> targetBlock,
            IndexExtent targetIndexExtent, QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
            ResamplingTypes type, double noDataThresh,
            bool insertNoData, bool canCopyValuesSamePixelType,
            Band<TSourcePixelType, TSourceBandData> source)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            DVector2 posVect;
            double val;
            TPixelType noDataValue;

            // The no-data value comes from the RasterInformation passed in, falling back to the
            // pixel type's default when none is declared.
            if (targetInfo.HasNoDataVal)
                noDataValue = Generic.FromDouble<TPixelType>(targetInfo.DoubleNoDataValue);
            else noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;

            RasterInformation sourceInfo = source.Info;

            // The pixel reader stays open for the whole extent and is disposed when the method
            // leaves, including when it throws.
            using (BandPixels<TSourcePixelType, TSourceBandData> bandPixels = source.GetPixels())
            {
                if (type == ResamplingTypes.Bicubic)
                {
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            // The position is overwritten by the transformed point, then by its
                            // fractional source pixel position.
                            posVect = targetInfo.PixelToMap(x, y);
                            // A point the transform cannot handle is treated like source no-data:
                            // written as no-data only when insertNoData is set.
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                // Sampled at the transformed source position; a source no-data
                                // result is never converted.
                                val = bandPixels.GetBicubic(posVect.X, posVect.Y);
                                if (val == sourceInfo.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                        targetBlock[x, y] = noDataValue;
                                }
                                else targetBlock[x, y] = converter.FromDouble(val);
                            }
                            else if (insertNoData) targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else if (type == ResamplingTypes.Bilinear)
                {
                    // Same per-pixel flow as bicubic, passing noDataThresh on to the bilinear
                    // sampler.
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                val = bandPixels.GetBilinear(posVect.X, posVect.Y, noDataThresh);
                                if (val == sourceInfo.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                        targetBlock[x, y] = noDataValue;
                                }
                                else targetBlock[x, y] = converter.FromDouble(val);
                            }
                            else if (insertNoData) targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    // Raw-copy path as in InsertResampled; the caller must only set the flag when
                    // target and source pixel types match.
                    if (canCopyValuesSamePixelType)
                    {
                        // The as cast yields null unless the block really is of the source pixel
                        // type.
                        BlockPixels<TSourcePixelType> targetPixelsSameType =
                            targetBlock as BlockPixels<TSourcePixelType>;
                        TSourcePixelType neighbVal, noDataVal;
                        // The no-data value is rebuilt in the source pixel type, since values in
                        // this path are written without conversion.
                        if (targetInfo.HasNoDataVal)
                            noDataVal = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else noDataVal = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                        {
                            for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                            {
                                posVect = targetInfo.PixelToMap(x, y);
                                if (transf.TryTransform(posVect, out posVect))
                                {
                                    posVect = sourceInfo.MapToDPixel(posVect);
                                    // A found value is copied unconverted; otherwise no-data is
                                    // written only when insertNoData is set.
                                    if (bandPixels.TryGetNearestValidValue(posVect.X, posVect.Y, out neighbVal))
                                        targetPixelsSameType[x, y] = neighbVal;
                                    else if (insertNoData)
                                        targetPixelsSameType[x, y] = noDataVal;
                                }
                                else if (insertNoData) targetPixelsSameType[x, y] = noDataVal;
                            }
                        }
                    }
                    else
                    {
                        // General path: a double sample, a no-data check, then conversion to the
                        // target type.
                        for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                        {
                            for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                            {
                                posVect = targetInfo.PixelToMap(x, y);
                                if (transf.TryTransform(posVect, out posVect))
                                {
                                    posVect = sourceInfo.MapToDPixel(posVect);
                                    val = bandPixels.GetNearestNeighbor(posVect.X, posVect.Y);
                                    if (val == sourceInfo.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                            targetBlock[x, y] = noDataValue;
                                    }
                                    else targetBlock[x, y] = converter.FromDouble(val);
                                }
                                else if (insertNoData) targetBlock[x, y] = noDataValue;
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    // Largest value around each transformed position, with the same no-data and
                    // failed-transform handling.
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                val = bandPixels.GetMaxInNeigh(posVect.X, posVect.Y);
                                if (val == sourceInfo.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                        targetBlock[x, y] = noDataValue;
                                }
                                else targetBlock[x, y] = converter.FromDouble(val);
                            }
                            else if (insertNoData) targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    // Smallest value around each transformed position, mirroring the branch above.
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                val = bandPixels.GetMinInNeigh(posVect.X, posVect.Y);
                                if (val == sourceInfo.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                        targetBlock[x, y] = noDataValue;
                                }
                                else targetBlock[x, y] = converter.FromDouble(val);
                            }
                            else if (insertNoData) targetBlock[x, y] = noDataValue;
                        }
                    }
                }
                else
                {
                    // Reached for area-resample and any other type without a branch here.
                    throw new Exception("ResamplingType not supported");
                }
            }
        }

        /// <summary>
        /// Multi-band counterpart of the per-extent overload. Each pixel's position is transformed
        /// once and then sampled in every mapped band, so the transform cost does not grow with the
        /// band count.
        /// </summary>
        public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
            (RasterBandMapping mapping, RasterInformation targetInfo, TConverter[] converter, MappedRasterBlockPixels<TPixelType> targetBlocks,
            IndexExtent targetIndexExtent, QUARONEX.LibGo.CoordinateSystems.ICoordTransform transf,
            ResamplingTypes type, double noDataThresh,
            bool insertNoData, bool canCopyValuesSamePixelType,
            DataRaster<TSourcePixelType, TSourceBandData> source)
            where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType> where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            DVector2 posVect;
            double val;
            TPixelType noDataValue;

            if (targetInfo.HasNoDataVal)
                noDataValue = Generic.FromDouble<TPixelType>(targetInfo.DoubleNoDataValue);
            else noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;

            // One RasterInformation serves all bands, so every band's sample is compared against
            // the same source no-data value.
            RasterInformation sourceInfo = source;

            // Pixel readers for all mapped bands, looked up by target band index and disposed
            // together by the using statement below.
            MappedRasterPixels<TSourcePixelType, TSourceBandData> mappedSourceBandPixels =
                source.GetSourcePixels(mapping);

            using (mappedSourceBandPixels)
            {
                if (type == ResamplingTypes.Bicubic)
                {
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            // A failed transform writes no-data into every mapped band when
                            // insertNoData is set, handled by the else branch below.
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                // The order of bands follows the mapping's list of target indices;
                                // each band uses its own converter.
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                {
                                    val = mappedSourceBandPixels[targetBandIndex].GetBicubic(posVect.X, posVect.Y);
                                    if (val == sourceInfo.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                            targetBlocks[targetBandIndex][x, y] = noDataValue;
                                    }
                                    else targetBlocks[targetBandIndex][x, y] = converter[targetBandIndex].FromDouble(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                // A failed transform leaves all mapped bands unchanged unless
                                // insertNoData is set.
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    targetBlocks[targetBandIndex][x, y] = noDataValue;
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.Bilinear)
                {
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                {
                                    // Each mapped band is sampled at the same transformed position
                                    // with the shared noDataThresh.
                                    val = mappedSourceBandPixels[targetBandIndex].GetBilinear(posVect.X, posVect.Y, noDataThresh);
                                    if (val == sourceInfo.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                            targetBlocks[targetBandIndex][x, y] = noDataValue;
                                    }
                                    else targetBlocks[targetBandIndex][x, y] = converter[targetBandIndex].FromDouble(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    targetBlocks[targetBandIndex][x, y] = noDataValue;
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    if (canCopyValuesSamePixelType)
                    {
                        // The cast through object compiles for any TPixelType but throws at run
                        // time unless the block collection really holds the source pixel type.
                        MappedRasterBlockPixels<TSourcePixelType> targetPixelsSameType =
                            (MappedRasterBlockPixels<TSourcePixelType>)(object)targetBlocks;
                        TSourcePixelType neighbVal, noDataVal;
                        if (targetInfo.HasNoDataVal)
                            noDataVal = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else noDataVal = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                        {
                            for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                            {
                                posVect = targetInfo.PixelToMap(x, y);
                                if (transf.TryTransform(posVect, out posVect))
                                {
                                    posVect = sourceInfo.MapToDPixel(posVect);
                                    foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    {
                                        // Each band reports separately whether a valid value lies
                                        // near the position, so some bands may receive data while
                                        // others get no-data.
                                        if (mappedSourceBandPixels[targetBandIndex].TryGetNearestValidValue(
                                            posVect.X, posVect.Y, out neighbVal))
                                            targetPixelsSameType[targetBandIndex][x, y] = neighbVal;
                                        else if (insertNoData)
                                            targetPixelsSameType[targetBandIndex][x, y] = noDataVal;
                                    }
                                }
                                else if (insertNoData)
                                {
                                    foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                        targetPixelsSameType[targetBandIndex][x, y] = noDataVal;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                        {
                            for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                            {
                                posVect = targetInfo.PixelToMap(x, y);
                                if (transf.TryTransform(posVect, out posVect))
                                {
                                    posVect = sourceInfo.MapToDPixel(posVect);
                                    foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    {
                                        // Nearest sample as a double, checked against the shared
                                        // source no-data value, then converted per band.
                                        val = mappedSourceBandPixels[targetBandIndex].GetNearestNeighbor(posVect.X, posVect.Y);
                                        if (val == sourceInfo.DoubleNoDataValue)
                                        {
                                            if (insertNoData)
                                                targetBlocks[targetBandIndex][x, y] = noDataValue;
                                        }
                                        else targetBlocks[targetBandIndex][x, y] = converter[targetBandIndex].FromDouble(val);
                                    }
                                }
                                else if (insertNoData)
                                {
                                    foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                        targetBlocks[targetBandIndex][x, y] = noDataValue;
                                }
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                {
                                    // Largest value around the position for each mapped band.
                                    val = mappedSourceBandPixels[targetBandIndex].GetMaxInNeigh(posVect.X, posVect.Y);
                                    if (val == sourceInfo.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                            targetBlocks[targetBandIndex][x, y] = noDataValue;
                                    }
                                    else targetBlocks[targetBandIndex][x, y] = converter[targetBandIndex].FromDouble(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    targetBlocks[targetBandIndex][x, y] = noDataValue;
                            }
                        }
                    }
                }
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    for (int y = targetIndexExtent.Start.Y; y <= targetIndexExtent.End.Y; y++)
                    {
                        for (int x = targetIndexExtent.Start.X; x <= targetIndexExtent.End.X; x++)
                        {
                            posVect = targetInfo.PixelToMap(x, y);
                            if (transf.TryTransform(posVect, out posVect))
                            {
                                posVect = sourceInfo.MapToDPixel(posVect);
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                {
                                    // Smallest value around the position for each mapped band.
                                    val = mappedSourceBandPixels[targetBandIndex].GetMinInNeigh(posVect.X, posVect.Y);
                                    if (val == sourceInfo.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                            targetBlocks[targetBandIndex][x, y] = noDataValue;
                                    }
                                    else targetBlocks[targetBandIndex][x, y] = converter[targetBandIndex].FromDouble(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                                    targetBlocks[targetBandIndex][x, y] = noDataValue;
                            }
                        }
                    }
                }
                else
                {
                    // Area-resample and any other unlisted type end here, after the source pixel
                    // readers were opened; the using statement still disposes them.
                    throw new Exception("ResamplingType not supported");
                }
            }
        }
        #endregion
    }
}
