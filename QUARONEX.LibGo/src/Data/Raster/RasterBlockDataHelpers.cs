/*
 * Fills rectangular blocks of target raster pixels from one or more source raster bands. When both
 * rasters share a coordinate system it resamples directly; otherwise it reprojects each target
 * pixel through a coordinate transform first. The tiled InsertTransformed and
 * InsertTransformedMultiBand overloads send the null-transform case to InsertResampled. Otherwise
 * they either pass the whole block to their per-pixel overloads, or split it into square tiles and
 * give each tile a fast approximate transform when its corners map without flipping. Each leaf
 * path opens pixel accessors on the source bands, converts sampled values to the target pixel type
 * through a converter struct, and writes into the target blocks by absolute column and row index.
 * Whether empty or unmappable pixels receive no-data depends on insertNoData, except in the
 * area-based branches of InsertResampled, which write every target cell.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Holds no state of its own. Each call opens its source pixel accessors and disposes them
    /// before returning, through a using block or a finally block.
    /// </summary>
    public static class RasterBlockDataHelpers
    {



        #region PixelType block methods

        /// <summary>
        /// Resamples a source band into every cell of targetBlock's index extent without any
        /// coordinate transform. Target and source positions are related only through each raster's
        /// own map/pixel mapping, so both must use the same map coordinates. The branch is chosen
        /// by type. The area-based branches work with cell-size ratios and explicit overlap spans.
        /// The other branches convert each target cell's map position to a fractional source pixel
        /// position and let the accessor sample there. A type not listed throws.
        /// </summary>
        public static void InsertResampled<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(TConverter converter, RasterBlockPixels<TPixelType> targetBlock,
                ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType,
                RasterBand<TSourcePixelType, TSourceBandData> source)
                where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
                where TConverter : struct, IToPixelTypeConverter<TPixelType>
                where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
                where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            // Target geometry and no-data come from the block's own Info, not from a separate
            // RasterInformation. The block's Info must therefore describe the target raster's cell
            // size and extent for positions to line up.
            RasterDataInfo<TPixelType> targetInfo = targetBlock.Info;
            // Written unchanged, without passing through the converter, whenever a non-copy branch
            // needs to mark a cell as no-data.
            TPixelType noData = targetInfo.NoDataValue;
            IndexExtent targetExtent = targetBlock.IndexExtent;
            // Shared scratch values. In the area branches sourceRow and sourceColumn hold the
            // start and end of a span in source cells (in one order or the other, depending on the
            // branch). In the point branches they hold the fractional source row and column of the
            // current target cell.
            double sourceRow;
            double sourceColumn;
            double val;
            // The accessor is disposed when this block ends, including when the final else throws
            // for an unsupported type.
            using (RasterBandPixels<TSourcePixelType, TSourceBandData> sourcePixels = source.GetPixels())
            {
                #region area resample
                // Area-weighted mean, computed in two separable passes. For each target row, every
                // needed source column is first averaged vertically over the source rows the
                // target row covers, giving one interim value per source column. Those interim
                // values are then averaged horizontally over the columns each target cell covers.
                // A source cell's weight is the fraction of it that lies inside the span, so fully
                // covered cells count 1 and edge cells count a fraction.
                if (type == ResamplingTypes.AreaResample)
                {
                    // Number of source cells one target cell spans along each axis. For example, a
                    // 30-unit target cell over a 10-unit source cell gives 3, so each target cell
                    // averages a 3 by 3 window. A ratio below 1 gives spans shorter than one
                    // source cell.
                    double sourceCellRatioX = targetInfo.CellSize.X / source.CellSize.X;
                    double sourceCellRatioY = targetInfo.CellSize.Y / source.CellSize.Y;
                    Extent targetMapExtent = targetInfo.getExtent(targetExtent);
                    // The no-data thresholds are scaled by the ratio, so noDataThresh acts as a
                    // fraction of the span. With ratio 4 and noDataThresh 0.5, a span needs
                    // strictly more than 2 cells' worth of valid weight; otherwise it yields
                    // no-data.
                    double cNoDataThresholdY = noDataThresh * sourceCellRatioY;
                    double cNoDataThresholdX = noDataThresh * sourceCellRatioX;
                    double sourceWeightedSum;
                    double sourceWeight;
                    double weigth;
                    int startIndex, endIndex;

                    #region find max extents for source data
                    // Source column range touched by the whole block, widened outward by floor and
                    // ceiling and clamped to the band's columns. Interim values are kept only for
                    // this range, and are indexed from sourceStartCol.
                    int sourceStartCol = Math.Max((int)Math.Floor(source.MapToDPixelX(targetMapExtent.Min.X)), 0);
                    int sourceEndCol = Math.Min((int)Math.Ceiling(source.MapToDPixelX(targetMapExtent.Max.X)), source.Width - 1);
                    // One slot per source column in the range. The slots are overwritten for every
                    // target row, so nothing carries over between rows.
                    double[] interimValues = new double[sourceEndCol - sourceStartCol + 1];

                    // minimum target grid tresholds:
                    double startCellColumnOffset = (targetMapExtent.Min.X - source.Extent.Min.X) / source.CellSize.X - targetExtent.Start.X * sourceCellRatioX;
                    // The offsets are anchored to the block's map extent, and row and col below
                    // are absolute target indices multiplied by the ratio, so the block's start
                    // index is taken back out of the offsets.
                    double startCellRowOffset = (source.Extent.Max.Y - targetMapExtent.Max.Y) / source.CellSize.Y - targetExtent.Start.Y * sourceCellRatioY;
                    #endregion
                    // For row = Start.Y the span starts at Start.Y * ratio + offset, which equals
                    // the block's top edge measured in source rows from the source top. For
                    // example, if that edge lies 25 source cell heights below the source top and
                    // the ratio is 2.5, target row Start.Y spans source rows 25.0 to 27.5.
                    for (int row = targetExtent.Start.Y; row <= targetExtent.End.Y; ++row)
                    {
                        #region interim values: resample on rows
                        // Vertical pass over every source column in the block's range. The span
                        // bounds depend only on row, so every column reads the same source rows.
                        for (int col = sourceStartCol; col <= sourceEndCol; ++col)
                        {
                            // sourceRow holds the span's start and sourceColumn holds its end,
                            // both as fractional source row positions.
                            sourceRow = row * sourceCellRatioY + startCellRowOffset;
                            sourceColumn = (row + 1) * sourceCellRatioY + startCellRowOffset;
                            // source extent
                            startIndex = Math.Max((int)Math.Floor(sourceRow), 0);
                            // Rows are clamped to the band. A span hanging over the top or bottom
                            // edge therefore counts only existing rows, its weight sum shrinks,
                            // and it can fall under the no-data threshold. Example: a span from
                            // 2.5 to 5.0 gives startIndex 2 and endIndex 5, so rows 2, 3 and 4 are
                            // visited.
                            endIndex = Math.Min((int)Math.Ceiling(sourceColumn), source.Height);
                            // init
                            val = 0;
                            sourceWeightedSum = 0;
                            for (int r = startIndex; r < endIndex; ++r)
                            {
                                // weigth holds the source pixel value, read at column col and row
                                // r. Cells equal to the band's no-data value add neither value nor
                                // weight.
                                weigth = sourcePixels.GetDouble(col, r);
                                if (weigth != source.DoubleNoDataValue)
                                {
                                    sourceWeight = 1;
                                    // Trims the part of the first row that lies before the span
                                    // start. For a span from 2.5 to 5.0, row 2 keeps a weight of 1
                                    // - 0.5 = 0.5.
                                    if (r < sourceRow)
                                    {
                                        sourceWeight -= (sourceRow - (double)r);
                                    }
                                    // Trims the part of the last row that lies past the span end.
                                    // For a span from 2.5 to 4.2, row 4 keeps 1 - (5 - 4.2) = 0.2.
                                    // A span inside a single cell gets both trims: 2.3 to 2.6
                                    // gives 1 - 0.3 - 0.4 = 0.3.
                                    if (r + 1 > sourceColumn)
                                    {
                                        sourceWeight -= (r + 1.0 - sourceColumn);
                                    }
                                    val += sourceWeight * weigth;
                                    sourceWeightedSum += sourceWeight;
                                }
                            }
                            // Weighted mean of the valid rows. With rows 2, 3 and 4 weighted 0.5,
                            // 1 and 1 holding values 10, 20 and 30, the result is (5 + 20 + 30) /
                            // 2.5 = 22. Spans at or under the threshold store the source no-data
                            // value, so the horizontal pass skips that column.
                            interimValues[col - sourceStartCol] = (sourceWeightedSum > cNoDataThresholdY) ?
                                val / sourceWeightedSum : source.DoubleNoDataValue;
                        }
                        #endregion

                        #region final results: resample on columns
                        // Horizontal pass: each target column in the block averages the interim
                        // values its span covers.
                        for (int col = targetExtent.Start.X; col <= targetExtent.End.X; ++col)
                        {
                            // Same span arithmetic along columns, shifted by sourceStartCol so the
                            // indices address interimValues rather than band columns. sourceRow
                            // again holds the span start and sourceColumn its end.
                            sourceRow = col * sourceCellRatioX + startCellColumnOffset - sourceStartCol;
                            sourceColumn = (col + 1) * sourceCellRatioX + startCellColumnOffset - sourceStartCol;
                            // source extent
                            startIndex = Math.Max((int)Math.Floor(sourceRow), 0);
                            // Clamped to the interim array, so a span reaching past the band's
                            // left or right edge counts only the stored columns.
                            endIndex = Math.Min((int)Math.Ceiling(sourceColumn), interimValues.Length);
                            // init
                            val = 0;
                            sourceWeightedSum = 0;
                            for (int c = startIndex; c < endIndex; ++c)
                            {
                                weigth = interimValues[c];
                                // Interim cells marked as no-data by the vertical pass are
                                // skipped. A target cell's mean therefore uses only columns whose
                                // own vertical span passed the threshold.
                                if (weigth != source.DoubleNoDataValue)
                                {
                                    sourceWeight = 1;
                                    if (c < sourceRow)
                                    {
                                        sourceWeight -= (sourceRow - (double)c);
                                    }
                                    if (c + 1 > sourceColumn)
                                    {
                                        sourceWeight -= (c + 1.0 - sourceColumn);
                                    }
                                    val += sourceWeight * weigth;
                                    sourceWeightedSum += sourceWeight;
                                }
                            }
                            // Unlike the point-sampling branches, this branch writes no-data
                            // regardless of insertNoData, so every cell of the block's extent is
                            // overwritten.
                            if (sourceWeightedSum > cNoDataThresholdX)
                            {
                                // The mean is converted to the target pixel type only here, after
                                // both passes; all intermediate values stay in double.
                                targetBlock[col, row] = converter.ToPixelType(val / sourceWeightedSum);
                            }
                            else
                            {
                                targetBlock[col, row] = noData;
                            }
                        }
                        #endregion
                    }
                }
                #endregion

                #region bilinear
                else if (type == ResamplingTypes.Bilinear)
                {
                    // Point sampling. Each target cell's map position becomes a fractional source
                    // pixel position, and the source is interpolated there.
                    for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                    {
                        // The source row depends only on r, so it is computed once per target row
                        // and reused for every column.
                        sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                        for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                        {
                            sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                            // noDataThresh is passed to the accessor's bilinear sampler; this
                            // branch does not interpret it itself.
                            val = sourcePixels.GetBilinear(sourceColumn, sourceRow, noDataThresh);
                            // A result equal to the source no-data value means the sampler found
                            // nothing usable. The target cell is then set to no-data only when
                            // insertNoData is true; otherwise it keeps its previous contents.
                            if (val == source.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                {
                                    targetBlock[c, r] = noData;
                                }
                            }
                            else
                            {
                                targetBlock[c, r] = converter.ToPixelType(val);
                            }
                        }
                    }
                }
                #endregion

                #region bicubic
                else if (type == ResamplingTypes.Bicubic)
                {
                    // Same walk as the bilinear branch, but GetBicubic takes no threshold, so
                    // noDataThresh has no effect here.
                    for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                    {
                        sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                        for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                        {
                            sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                            val = sourcePixels.GetBicubic(sourceColumn, sourceRow);
                            if (val == source.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                {
                                    targetBlock[c, r] = noData;
                                }
                            }
                            else
                            {
                                targetBlock[c, r] = converter.ToPixelType(val);
                            }
                        }
                    }
                }
                #endregion

                #region nearest neighbour
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    // Copy path: source values are written unconverted, bypassing the converter.
                    // TPixelType must be the same type as TSourcePixelType. For any other block
                    // type the as-cast below yields null, and the first write would throw.
                    if (canCopyValuesSamePixelType)
                    {
                        var targetBlockSourcePixelType = targetBlock as RasterBlockPixels<TSourcePixelType>;
                        TSourcePixelType valTemp;
                        TSourcePixelType noDataTemp;
                        // The copy path's no-data is the target's double no-data value when one is
                        // set, otherwise the source pixel type's default no-data, expressed in the
                        // source pixel type.
                        if (targetInfo.HasNoDataVal)
                            noDataTemp = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else
                            noDataTemp = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                        {
                            sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                            for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                            {
                                sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                                // When TryGetNearestValidValue returns false, the cell gets
                                // no-data only if insertNoData is set; otherwise it is left
                                // untouched.
                                if (sourcePixels.TryGetNearestValidValue(sourceColumn, sourceRow, out valTemp))
                                {
                                    targetBlockSourcePixelType[c, r] = valTemp;
                                }
                                else if (insertNoData)
                                {
                                    targetBlockSourcePixelType[c, r] = noDataTemp;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Conversion path: the nearest value comes back as a double and passes
                        // through the converter, so source and target pixel types may differ.
                        for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                        {
                            sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                            for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                            {
                                sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                                val = sourcePixels.GetNearestNeighbor(sourceColumn, sourceRow);
                                if (val == source.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                    {
                                        targetBlock[c, r] = noData;
                                    }
                                }
                                else
                                {
                                    targetBlock[c, r] = converter.ToPixelType(val);
                                }
                            }
                        }
                    }

                }
                #endregion

                #region max neighbourhood
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    // Writes the largest value the accessor reports for the neighbourhood of the
                    // fractional position. The no-data handling matches the other point branches.
                    for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                    {
                        sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                        for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                        {
                            sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                            val = sourcePixels.GetMaxInNeigh(sourceColumn, sourceRow);
                            if (val == source.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                {
                                    targetBlock[c, r] = noData;
                                }
                            }
                            else
                            {
                                targetBlock[c, r] = converter.ToPixelType(val);
                            }
                        }
                    }
                }
                #endregion

                #region min neighbourhood
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    // Mirror of the max branch, writing the smallest neighbourhood value that
                    // GetMinInNeigh returns.
                    for (int r = targetExtent.Start.Y; r <= targetExtent.End.Y; r++)
                    {
                        sourceRow = source.MapToDPixelY(targetInfo.PixelToMapY(r));
                        for (int c = targetExtent.Start.X; c <= targetExtent.End.X; c++)
                        {
                            sourceColumn = source.MapToDPixelX(targetInfo.PixelToMapX(c));
                            val = sourcePixels.GetMinInNeigh(sourceColumn, sourceRow);
                            if (val == source.DoubleNoDataValue)
                            {
                                if (insertNoData)
                                {
                                    targetBlock[c, r] = noData;
                                }
                            }
                            else
                            {
                                targetBlock[c, r] = converter.ToPixelType(val);
                            }
                        }
                    }
                }
                #endregion

                #region maxOrMinArea resample
                else if (type == ResamplingTypes.MaxValueAreaResample || type == ResamplingTypes.MinValueAreaResample)
                {
                    // func picks the maximum or minimum. setValue is its neutral start (negative
                    // infinity for max, positive infinity for min), so the first valid value
                    // always replaces it.
                    Func<double, double, double> func;
                    double setValue;
                    if (type == ResamplingTypes.MaxValueAreaResample)
                    {
                        func = Math.Max;
                        setValue = double.NegativeInfinity;
                    }
                    else
                    {
                        func = Math.Min;
                        setValue = double.PositiveInfinity;
                    }
                    // Same geometry as the area-mean branch: cell-size ratios, the block's source
                    // column range, and offsets that anchor row Start.Y and column Start.X to the
                    // block's top-left edge in source cells.
                    double sourceCellRatioX = targetInfo.CellSize.X / source.CellSize.X;
                    double sourceCellRatioY = targetInfo.CellSize.Y / source.CellSize.Y;
                    Extent targetMapExtent = targetInfo.getExtent(targetExtent);
                    bool isValid;
                    double val2;
                    int startIndex, endIndex;

                    #region find max extents for source data
                    int sourceStartCol = Math.Max((int)Math.Floor(source.MapToDPixelX(targetMapExtent.Min.X)), 0);
                    int sourceEndCol = Math.Min((int)Math.Ceiling(source.MapToDPixelX(targetMapExtent.Max.X)), source.Width - 1);
                    // For each source column, holds the max or min over the source rows under the
                    // current target row, or the source no-data value.
                    double[] interimValues = new double[sourceEndCol - sourceStartCol + 1];

                    // minimum target grid tresholds:
                    double startCellColumnOffset = (targetMapExtent.Min.X - source.Extent.Min.X) / source.CellSize.X - targetExtent.Start.X * sourceCellRatioX;
                    // Row offset as in the area-mean branch: the block's top edge in source rows
                    // minus Start.Y times the ratio.
                    double startCellRowOffset = (source.Extent.Max.Y - targetMapExtent.Max.Y) / source.CellSize.Y - targetExtent.Start.Y * sourceCellRatioY;
                    #endregion
                    for (int row = targetExtent.Start.Y; row <= targetExtent.End.Y; ++row)
                    {
                        #region interim values: resample on rows
                        for (int col = sourceStartCol; col <= sourceEndCol; ++col)
                        {
                            // Here sourceColumn holds the span start and sourceRow holds its end,
                            // both as fractional source rows, which is the reverse of the
                            // area-mean branch.
                            sourceColumn = row * sourceCellRatioY + startCellRowOffset;
                            sourceRow = (row + 1) * sourceCellRatioY + startCellRowOffset;
                            // source extent
                            startIndex = Math.Max((int)Math.Floor(sourceColumn), 0);
                            endIndex = Math.Min((int)Math.Ceiling(sourceRow), source.Height);
                            // init
                            isValid = false;
                            val = setValue;
                            for (int r = startIndex; r < endIndex; ++r)
                            {
                                val2 = sourcePixels.GetDouble(col, r);
                                if (val2 != source.DoubleNoDataValue)
                                {
                                    // A source row counts only if it overlaps the span by more
                                    // than 0.001 of a cell at both ends, which drops rows the span
                                    // barely touches. Example: a span from 2.9995 to 5.0 drops row
                                    // 2, because 2.9995 - 2 = 0.9995 is not below 0.999. Partially
                                    // covered rows that pass count fully, without weighting, and
                                    // noDataThresh is not used.
                                    if (sourceColumn - r < 0.999 && r + 1 - sourceRow < 0.999)
                                    {
                                        isValid = true;
                                        val = func(val, val2);
                                    }
                                }
                            }
                            // isValid records whether any row passed both checks. Without such a
                            // row the slot becomes no-data rather than the infinite start value.
                            interimValues[col - sourceStartCol] = isValid ? val : source.DoubleNoDataValue;
                        }
                        #endregion

                        #region final results: resample on columns
                        for (int col = targetExtent.Start.X; col <= targetExtent.End.X; ++col)
                        {
                            // Column span in interimValues indices: the start is in sourceColumn
                            // and the end is in sourceRow.
                            sourceColumn = col * sourceCellRatioX + startCellColumnOffset - sourceStartCol;
                            sourceRow = (col + 1) * sourceCellRatioX + startCellColumnOffset - sourceStartCol;
                            // source extent
                            startIndex = Math.Max((int)Math.Floor(sourceColumn), 0);
                            endIndex = Math.Min((int)Math.Ceiling(sourceRow), interimValues.Length);
                            // init
                            isValid = false;
                            val = setValue;
                            for (int c = startIndex; c < endIndex; ++c)
                            {
                                val2 = interimValues[c];
                                if (val2 != source.DoubleNoDataValue)
                                {
                                    // Same 0.001-of-a-cell overlap filter, applied along interim
                                    // columns.
                                    if (sourceColumn - c < 0.999 && c + 1 - sourceRow < 0.999)
                                    {
                                        isValid = true;
                                        val = func(val, val2);
                                    }
                                }
                            }
                            // Cells with no valid column receive no-data regardless of
                            // insertNoData, as in the area-mean branch.
                            if (isValid)
                            {
                                targetBlock[col, row] = converter.ToPixelType(val);
                            }
                            else
                            {
                                targetBlock[col, row] = noData;
                            }
                        }
                        #endregion
                    }
                }
                #endregion
                else
                {
                    // Reached for any type not handled above. The accessor's using block disposes
                    // it as the exception propagates.
                    throw new Exception("ResamplingType not supported");
                }
            }

        }

        /// <summary>
        /// Fills targetBlock from a source band that may use another coordinate system.
        /// projectionQuality chooses between exact per-pixel transformation and a tiled
        /// approximation. In the tiled case the block is cut into square tiles of
        /// (int)projectionQuality pixels, and each tile gets a fast approximate transform built
        /// from its four corners. When the approximation fails or misbehaves, the tile falls back
        /// to the full transform. The tile, or the whole block, is then filled by the per-pixel
        /// overload that takes an IndexExtent.
        /// </summary>
        public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(this RasterInformation targetInfo, TConverter converter, RasterBlockPixels<TPixelType> targetBlock,
            ProjectionQuality projectionQuality, ICoordTransform transf, ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType,
                RasterBand<TSourcePixelType, TSourceBandData> source)
                where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
                where TConverter : struct, IToPixelTypeConverter<TPixelType>
                where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
                where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            #region no transform
            // With no transform the rasters share coordinates, so the call goes straight to
            // InsertResampled. This is also the only route here to the area-based resampling
            // types, which the per-pixel overloads throw on.
            if (transf == null)
            {
                RasterBlockDataHelpers.InsertResampled(converter, targetBlock, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
                return;
            }
            #endregion

            // Exact quality, or a transform that cannot build an approximation, sends the whole
            // block through transf pixel by pixel in a single call.
            if (projectionQuality == ProjectionQuality.Exact || !transf.CanCreateFasterApproxTransform)
            {
                targetInfo.InsertTransformed(converter, targetBlock, targetBlock.IndexExtent, transf, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
                return;
            }
            IndexExtent targetIndexExtent = targetBlock.IndexExtent;
            // The quality enum's numeric value is the tile edge in pixels; Exact has already
            // returned above. Example: a 100-pixel-wide block with step 32 gives Ceiling(100 / 32)
            // = 4 tile columns starting 0, 32, 64 and 96 pixels in. The last tile is clipped to
            // the block end and is 4 pixels wide.
            int approxStep = (int)projectionQuality;
            int approxStepsHor = (int)Math.Ceiling((double)targetIndexExtent.Width / approxStep);
            int approxStepsVer = (int)Math.Ceiling((double)targetIndexExtent.Height / approxStep);
            IndexExtent approxIndexExtent = new IndexExtent();
            DVector2[] mapExtent;
            // Corner buffer reused for every tile. Its slots hold, in order, the (start column,
            // start row), (end column, start row), (end column, end row) and (start column, end
            // row) corners in target map coordinates.
            DVector2[] approxMapExtent = new DVector2[4];

            for (int r = 0; r < approxStepsVer; r++)
            {
                // Tile rows advance by approxStep from the block's Start.Y. Math.Min clips the
                // last tile to End.Y so no tile reaches past the block.
                approxIndexExtent.Start.Y = targetIndexExtent.Start.Y + r * approxStep;
                approxIndexExtent.End.Y = Math.Min(targetIndexExtent.End.Y, approxIndexExtent.Start.Y + approxStep - 1);
                for (int c = 0; c < approxStepsHor; c++)
                {
                    approxIndexExtent.Start.X = targetIndexExtent.Start.X + c * approxStep;
                    approxIndexExtent.End.X = Math.Min(targetIndexExtent.End.X, approxIndexExtent.Start.X + approxStep - 1);

                    // Corners are taken half a pixel outside the tile's first and last column and
                    // row indices, so the approximation covers an area that extends past the
                    // outermost indices the tile fills.
                    approxMapExtent[0] = targetInfo.DPixelToMap(approxIndexExtent.Start.X - 0.5, approxIndexExtent.Start.Y - 0.5);
                    approxMapExtent[1] = targetInfo.DPixelToMap(approxIndexExtent.End.X + 0.5, approxIndexExtent.Start.Y - 0.5);
                    approxMapExtent[2] = targetInfo.DPixelToMap(approxIndexExtent.End.X + 0.5, approxIndexExtent.End.Y + 0.5);
                    approxMapExtent[3] = targetInfo.DPixelToMap(approxIndexExtent.Start.X - 0.5, approxIndexExtent.End.Y + 0.5);

                    // Builds an approximate transform for this tile's corners. If it also returns
                    // their transformed positions in mapExtent, those are used as they are;
                    // otherwise they are computed below. Only the approximation is disposed at the
                    // end of this block, after the tile is filled; transf itself is left alone.
                    using (ICoordTransform coordTransform = transf.CreateFastApproxTransform(approxMapExtent, out mapExtent))
                    {
                        bool isInProjSys = true;
                        #region first create mapping
                        // When no corner positions came back, each corner is pushed through the
                        // approximate transform. The first failure marks the tile as not mappable
                        // and stops the loop, so later slots stay unset.
                        if (mapExtent == null)
                        {
                            mapExtent = new DVector2[approxMapExtent.Length];
                            for (int i = 0; i < approxMapExtent.Length; i++)
                            {
                                if (!coordTransform.TryTransform(approxMapExtent[i], out mapExtent[i]))
                                {
                                    isInProjSys = false;
                                    break;
                                }
                            }
                        }
                        #endregion

                        ICoordTransform cT2Use;
                        // The approximation is used only if every corner mapped and the tile keeps
                        // its orientation. Both the start-row and end-row edges must run toward
                        // increasing X, and both end-row corners must have smaller Y than their
                        // start-row counterparts. isInProjSys is tested first, so a partly filled
                        // mapExtent is never compared. A tile that fails any test is filled with
                        // the full transform instead.
                        if (isInProjSys && mapExtent[0].X < mapExtent[1].X && mapExtent[3].X < mapExtent[2].X && mapExtent[3].Y < mapExtent[0].Y
                           && mapExtent[2].Y < mapExtent[1].Y)
                        {
                            cT2Use = coordTransform;
                        }
                        else
                        {
                            cT2Use = transf;
                        }
                        // Fills only this tile's index range. The call sits inside the using
                        // block, so the approximate transform is still alive while it runs.
                        targetInfo.InsertTransformed(converter, targetBlock, approxIndexExtent, cT2Use, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
                    }
                }
            }
        }

        /// <summary>
        /// Multi-band counterpart of the tiled InsertTransformed. converter, targetBlocks and
        /// sourceBands are parallel arrays indexed by band, and all target blocks are written over
        /// the index extent of targetBlocks[0]. Tiling and the corner check match the single-band
        /// version. Each tile is filled for all bands in one pass, so every transformed position is
        /// computed once and shared by the bands.
        /// </summary>
        public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(this RasterInformation targetInfo, 
            TConverter[] converter, RasterBlockPixels<TPixelType>[] targetBlocks,
                ProjectionQuality projectionQuality, ICoordTransform transf, ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType,
                RasterBand<TSourcePixelType, TSourceBandData>[] sourceBands)
                where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
                where TConverter : struct, IToPixelTypeConverter<TPixelType>
                where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
                where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            #region no transform
            // Without a transform each band is resampled separately, pairing converter[band],
            // targetBlocks[band] and sourceBands[band]. The loop count comes from targetBlocks, so
            // the other arrays need at least as many entries.
            if (transf == null)
            {
                for (int band = 0; band < targetBlocks.Length; band++)
                {
                    RasterBlockDataHelpers.InsertResampled(converter[band], targetBlocks[band], type, noDataThresh, insertNoData, canCopyValuesSamePixelType, sourceBands[band]);
                }
                return;
            }
            #endregion

            if (projectionQuality == ProjectionQuality.Exact || !transf.CanCreateFasterApproxTransform)
            {
                // The extent is read from the first block only. The other blocks are written over
                // that same range, so they must cover it.
                targetInfo.InsertTransformedMultiBand(converter, targetBlocks, targetBlocks[0].IndexExtent, transf, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, sourceBands);
                return;
            }
            IndexExtent targetIndexExtent = targetBlocks[0].IndexExtent;
            // Same tiling as the single-band overload: the tile edge is (int)projectionQuality
            // pixels, and the last tile in each direction is clipped to the block end.
            int approxStep = (int)projectionQuality;
            int approxStepsHor = (int)Math.Ceiling((double)targetIndexExtent.Width / approxStep);
            int approxStepsVer = (int)Math.Ceiling((double)targetIndexExtent.Height / approxStep);
            IndexExtent approxIndexExtent = new IndexExtent();
            DVector2[] mapExtent;
            DVector2[] approxMapExtent = new DVector2[4];

            for (int r = 0; r < approxStepsVer; r++)
            {
                approxIndexExtent.Start.Y = targetIndexExtent.Start.Y + r * approxStep;
                approxIndexExtent.End.Y = Math.Min(targetIndexExtent.End.Y, approxIndexExtent.Start.Y + approxStep - 1);
                for (int c = 0; c < approxStepsHor; c++)
                {
                    approxIndexExtent.Start.X = targetIndexExtent.Start.X + c * approxStep;
                    approxIndexExtent.End.X = Math.Min(targetIndexExtent.End.X, approxIndexExtent.Start.X + approxStep - 1);

                    // Corners half a pixel outside the tile's outer indices, in the same order as
                    // the single-band overload.
                    approxMapExtent[0] = targetInfo.DPixelToMap(approxIndexExtent.Start.X - 0.5, approxIndexExtent.Start.Y - 0.5);
                    approxMapExtent[1] = targetInfo.DPixelToMap(approxIndexExtent.End.X + 0.5, approxIndexExtent.Start.Y - 0.5);
                    approxMapExtent[2] = targetInfo.DPixelToMap(approxIndexExtent.End.X + 0.5, approxIndexExtent.End.Y + 0.5);
                    approxMapExtent[3] = targetInfo.DPixelToMap(approxIndexExtent.Start.X - 0.5, approxIndexExtent.End.Y + 0.5);

                    // One approximation per tile, shared by every band and disposed once that tile
                    // is filled for all bands.
                    using (ICoordTransform coordTransform = transf.CreateFastApproxTransform(approxMapExtent, out mapExtent))
                    {
                        bool isInProjSys = true;
                        #region first create mapping
                        if (mapExtent == null)
                        {
                            mapExtent = new DVector2[approxMapExtent.Length];
                            for (int i = 0; i < approxMapExtent.Length; i++)
                            {
                                if (!coordTransform.TryTransform(approxMapExtent[i], out mapExtent[i]))
                                {
                                    isInProjSys = false;
                                    break;
                                }
                            }
                        }
                        #endregion

                        ICoordTransform cT2Use;
                        // Same orientation test as the single-band overload. Tiles whose corners
                        // fail to map, wrap or flip fall back to the full transform.
                        if (isInProjSys && mapExtent[0].X < mapExtent[1].X && mapExtent[3].X < mapExtent[2].X && mapExtent[3].Y < mapExtent[0].Y
                           && mapExtent[2].Y < mapExtent[1].Y)
                        {
                            cT2Use = coordTransform;
                        }
                        else
                        {
                            cT2Use = transf;
                        }
                        // Fills this tile's range in every band through the per-pixel multi-band
                        // overload.
                        targetInfo.InsertTransformedMultiBand(converter, targetBlocks, approxIndexExtent, cT2Use, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, sourceBands);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the cells of targetIndexExtent, which may be only part of the block. For each
        /// target pixel it takes the target map position, transforms that point with transf,
        /// converts the result to a fractional source pixel position and samples the source there.
        /// Each pixel costs one TryTransform call. A failed transform, like a no-data sample,
        /// writes no-data only when insertNoData is set. Only point-sampling types are handled;
        /// area-based types throw.
        /// </summary>
        public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(this RasterInformation targetInfo, TConverter converter, RasterBlockPixels<TPixelType> targetBlock,
            IndexExtent targetIndexExtent,
                ICoordTransform transf, ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType,
                RasterBand<TSourcePixelType, TSourceBandData> source)
                where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
                where TConverter : struct, IToPixelTypeConverter<TPixelType>
                where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
                where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            DVector2 tPoint;
            double val;
            TPixelType noDataTarget;
            // Target no-data comes from targetInfo rather than from the block: its double value
            // converted to TPixelType when one is set, otherwise the pixel type's default no-data.
            if (targetInfo.HasNoDataVal)
                noDataTarget = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
            else
                noDataTarget = NumericConverter<TPixelType>.DefaultNoDataValue;

            using (RasterBandPixels<TSourcePixelType, TSourceBandData> sourcePixels = source.GetPixels())
            {
                #region bicubic
                if (type == ResamplingTypes.Bicubic)
                {
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            // tPoint passes through three spaces in turn: the target map position
                            // of pixel (c, r), that point in the source's coordinates, and finally
                            // the fractional source pixel position.
                            tPoint = targetInfo.PixelToMap(c, r);
                            // When the transform fails, the out value is not used and the pixel
                            // goes to the insertNoData branch below.
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = source.MapToDPixel(tPoint);
                                val = sourcePixels.GetBicubic(tPoint.X, tPoint.Y);
                                if (val == source.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                    {
                                        targetBlock[c, r] = noDataTarget;
                                    }
                                }
                                else
                                {
                                    targetBlock[c, r] = converter.ToPixelType(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                targetBlock[c, r] = noDataTarget;
                            }
                        }
                    }
                }
                #endregion

                #region bilinear
                else if (type == ResamplingTypes.Bilinear)
                {

                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = source.MapToDPixel(tPoint);
                                // noDataThresh goes only to the bilinear sampler; the other
                                // branches ignore it.
                                val = sourcePixels.GetBilinear(tPoint.X, tPoint.Y, noDataThresh);
                                if (val == source.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                    {
                                        targetBlock[c, r] = noDataTarget;
                                    }
                                }
                                else
                                {
                                    targetBlock[c, r] = converter.ToPixelType(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                targetBlock[c, r] = noDataTarget;
                            }
                        }
                    }
                }
                #endregion

                #region nearest neighbour
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    // Copy path with the same precondition as in InsertResampled: TPixelType must
                    // equal TSourcePixelType, or the as-cast yields null and the first write
                    // throws.
                    if (canCopyValuesSamePixelType)
                    {
                        var targetBlockSourcePixelType = targetBlock as RasterBlockPixels<TSourcePixelType>;
                        TSourcePixelType valTemp;
                        TSourcePixelType noDataTemp;
                        // No-data for the copy path is expressed in the source pixel type, derived
                        // from the target's double no-data value when one is set.
                        if (targetInfo.HasNoDataVal)
                            noDataTemp = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else
                            noDataTemp = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                        {
                            for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                            {
                                tPoint = targetInfo.PixelToMap(c, r);
                                // A failed transform and a missing valid source value both lead to
                                // noDataTemp, and only when insertNoData is set.
                                if (transf.TryTransform(tPoint, out tPoint))
                                {
                                    tPoint = source.MapToDPixel(tPoint);
                                    if (sourcePixels.TryGetNearestValidValue(tPoint.X, tPoint.Y, out valTemp))
                                    {
                                        targetBlockSourcePixelType[c, r] = valTemp;
                                    }
                                    else if (insertNoData)
                                    {
                                        targetBlockSourcePixelType[c, r] = noDataTemp;
                                    }
                                }
                                else if (insertNoData)
                                {
                                    targetBlockSourcePixelType[c, r] = noDataTemp;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Conversion path: nearest values pass through the converter as doubles,
                        // so the pixel types may differ.
                        for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                        {
                            for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                            {
                                tPoint = targetInfo.PixelToMap(c, r);
                                if (transf.TryTransform(tPoint, out tPoint))
                                {
                                    tPoint = source.MapToDPixel(tPoint);
                                    val = sourcePixels.GetNearestNeighbor(tPoint.X, tPoint.Y);
                                    if (val == source.DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                        {
                                            targetBlock[c, r] = noDataTarget;
                                        }
                                    }
                                    else
                                    {
                                        targetBlock[c, r] = converter.ToPixelType(val);
                                    }
                                }
                                else if (insertNoData)
                                {
                                    targetBlock[c, r] = noDataTarget;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region max neighbourhood
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    // Largest neighbourhood value at the transformed position, with the same
                    // no-data rules as the other branches.
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = source.MapToDPixel(tPoint);
                                val = sourcePixels.GetMaxInNeigh(tPoint.X, tPoint.Y);
                                if (val == source.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                    {
                                        targetBlock[c, r] = noDataTarget;
                                    }
                                }
                                else
                                {
                                    targetBlock[c, r] = converter.ToPixelType(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                targetBlock[c, r] = noDataTarget;
                            }
                        }
                    }
                }
                #endregion

                #region min neighbourhood
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    // Smallest neighbourhood value at the transformed position, with the same
                    // no-data rules.
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = source.MapToDPixel(tPoint);
                                val = sourcePixels.GetMinInNeigh(tPoint.X, tPoint.Y);
                                if (val == source.DoubleNoDataValue)
                                {
                                    if (insertNoData)
                                    {
                                        targetBlock[c, r] = noDataTarget;
                                    }
                                }
                                else
                                {
                                    targetBlock[c, r] = converter.ToPixelType(val);
                                }
                            }
                            else if (insertNoData)
                            {
                                targetBlock[c, r] = noDataTarget;
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    // Any other type throws here, including the area-based types that
                    // InsertResampled supports. The using block still disposes the accessor.
                    throw new Exception("ResamplingType not supported");
                }
            }
        }

        /// <summary>
        /// Multi-band form of the per-pixel overload. Each target pixel is transformed once, and
        /// the resulting source position is sampled in every band, so the number of transform calls
        /// does not grow with the band count. The map-to-pixel step uses sourceBands[0]'s geometry
        /// for all bands, so every source band must share that georeferencing. Source no-data
        /// checks use each band's own value, and the target no-data value from targetInfo is the
        /// same for all bands.
        /// </summary>
        public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(this RasterInformation targetInfo, 
                    TConverter[] converter, RasterBlockPixels<TPixelType>[] targetBlocks,
            IndexExtent targetIndexExtent,
                ICoordTransform transf, ResamplingTypes type, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType,
                RasterBand<TSourcePixelType, TSourceBandData>[] sourceBands)
                where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
                where TConverter : struct, IToPixelTypeConverter<TPixelType>
                where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
                where TSourceBandData : struct, IRasterBandData<TSourcePixelType>
        {
            DVector2 tPoint;
            double val;
            TPixelType noDataTarget;
            if (targetInfo.HasNoDataVal)
                noDataTarget = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
            else
                noDataTarget = NumericConverter<TPixelType>.DefaultNoDataValue;

            // The first band's raster information serves as the geometry for every band's pixel
            // positions.
            RasterInformation sourceInfo = sourceBands[0];

            // One accessor per source band, opened up front. The finally block disposes them,
            // whether the loops finish or an exception is thrown.
            RasterBandPixels<TSourcePixelType, TSourceBandData>[] sourcePixels = new RasterBandPixels<TSourcePixelType, TSourceBandData>[sourceBands.Length];
            for (int i = 0; i < sourceBands.Length; i++)
            {
                sourcePixels[i] = sourceBands[i].GetPixels();
            }

            try
            {
                #region bicubic
                if (type == ResamplingTypes.Bicubic)
                {
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = sourceInfo.MapToDPixel(tPoint);
                                // The band loop runs over targetBlocks, so sourcePixels,
                                // sourceBands and converter need at least that many entries.
                                for (int i = 0; i < targetBlocks.Length; ++i)
                                {
                                    val = sourcePixels[i].GetBicubic(tPoint.X, tPoint.Y);
                                    // Compared with band i's own source no-data value, so bands
                                    // may use different no-data values.
                                    if (val == sourceBands[i].DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                        {
                                            targetBlocks[i][c, r] = noDataTarget;
                                        }
                                    }
                                    else
                                    {
                                        targetBlocks[i][c, r] = converter[i].ToPixelType(val);
                                    }
                                }
                            }
                            else if (insertNoData)
                            {
                                // When the transform fails, every band's cell at (c, r) gets
                                // no-data if insertNoData is set.
                                for (int i = 0; i < targetBlocks.Length; i++)
                                {
                                    targetBlocks[i][c, r] = noDataTarget;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region bilinear
                else if (type == ResamplingTypes.Bilinear)
                {

                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = sourceInfo.MapToDPixel(tPoint);
                                for (int i = 0; i < targetBlocks.Length; ++i)
                                {
                                    // noDataThresh is forwarded to each band's bilinear sampler.
                                    val = sourcePixels[i].GetBilinear(tPoint.X, tPoint.Y, noDataThresh);
                                    if (val == sourceBands[i].DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                        {
                                            targetBlocks[i][c, r] = noDataTarget;
                                        }
                                    }
                                    else
                                    {
                                        targetBlocks[i][c, r] = converter[i].ToPixelType(val);
                                    }
                                }
                            }
                            else if (insertNoData)
                            {
                                for (int i = 0; i < targetBlocks.Length; i++)
                                {
                                    targetBlocks[i][c, r] = noDataTarget;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region nearest neighbour
                else if (type == ResamplingTypes.NearestNeighbor)
                {
                    if (canCopyValuesSamePixelType)
                    {
                        // Each target block is cast to the source pixel type. As in the
                        // single-band copy path, a block of another type becomes null and the
                        // first write to it throws.
                        RasterBlockPixels<TSourcePixelType>[] targetBlockSourcePixelType = new RasterBlockPixels<TSourcePixelType>[targetBlocks.Length];
                        TSourcePixelType valTemp;
                        TSourcePixelType noDataTemp;
                        for (int i = 0; i < targetBlocks.Length; i++)
                        {
                            targetBlockSourcePixelType[i] = targetBlocks[i] as RasterBlockPixels<TSourcePixelType>;
                        }
                        if (targetInfo.HasNoDataVal)
                            noDataTemp = Generic.FromDouble<TSourcePixelType>(targetInfo.DoubleNoDataValue);
                        else
                            noDataTemp = NumericConverter<TSourcePixelType>.DefaultNoDataValue;

                        for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                        {
                            for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                            {
                                tPoint = targetInfo.PixelToMap(c, r);
                                if (transf.TryTransform(tPoint, out tPoint))
                                {
                                    tPoint = sourceInfo.MapToDPixel(tPoint);
                                    for (int i = 0; i < targetBlocks.Length; ++i)
                                    {
                                        // Each band is tested separately, so one band can receive
                                        // a copied value while another at the same pixel receives
                                        // no-data.
                                        if (sourcePixels[i].TryGetNearestValidValue(tPoint.X, tPoint.Y, out valTemp))
                                        {
                                            targetBlockSourcePixelType[i][c, r] = valTemp;
                                        }
                                        else if (insertNoData)
                                        {
                                            targetBlockSourcePixelType[i][c, r] = noDataTemp;
                                        }
                                    }
                                }
                                else if (insertNoData)
                                {
                                    for (int i = 0; i < targetBlocks.Length; i++)
                                    {
                                        targetBlockSourcePixelType[i][c, r] = noDataTemp;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                        {
                            for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                            {
                                tPoint = targetInfo.PixelToMap(c, r);
                                if (transf.TryTransform(tPoint, out tPoint))
                                {
                                    tPoint = sourceInfo.MapToDPixel(tPoint);
                                    for (int i = 0; i < targetBlocks.Length; ++i)
                                    {
                                        // Conversion path: each band's nearest value goes through
                                        // that band's converter.
                                        val = sourcePixels[i].GetNearestNeighbor(tPoint.X, tPoint.Y);
                                        if (val == sourceBands[i].DoubleNoDataValue)
                                        {
                                            if (insertNoData)
                                            {
                                                targetBlocks[i][c, r] = noDataTarget;
                                            }
                                        }
                                        else
                                        {
                                            targetBlocks[i][c, r] = converter[i].ToPixelType(val);
                                        }
                                    }
                                }
                                else if (insertNoData)
                                {
                                    for (int i = 0; i < targetBlocks.Length; i++)
                                    {
                                        targetBlocks[i][c, r] = noDataTarget;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region max neighbourhood
                else if (type == ResamplingTypes.MaxValueNeighbor)
                {
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = sourceInfo.MapToDPixel(tPoint);
                                for (int i = 0; i < targetBlocks.Length; ++i)
                                {
                                    // Largest neighbourhood value per band at the shared source
                                    // position.
                                    val = sourcePixels[i].GetMaxInNeigh(tPoint.X, tPoint.Y);
                                    if (val == sourceBands[i].DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                        {
                                            targetBlocks[i][c, r] = noDataTarget;
                                        }
                                    }
                                    else
                                    {
                                        targetBlocks[i][c, r] = converter[i].ToPixelType(val);
                                    }
                                }
                            }
                            else if (insertNoData)
                            {
                                for (int i = 0; i < targetBlocks.Length; i++)
                                {
                                    targetBlocks[i][c, r] = noDataTarget;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region min neighbourhood
                else if (type == ResamplingTypes.MinValueNeighbor)
                {
                    for (int r = targetIndexExtent.Start.Y; r <= targetIndexExtent.End.Y; r++)
                    {
                        for (int c = targetIndexExtent.Start.X; c <= targetIndexExtent.End.X; c++)
                        {
                            tPoint = targetInfo.PixelToMap(c, r);
                            if (transf.TryTransform(tPoint, out tPoint))
                            {
                                tPoint = sourceInfo.MapToDPixel(tPoint);
                                for (int i = 0; i < targetBlocks.Length; ++i)
                                {
                                    // Smallest neighbourhood value per band at the shared source
                                    // position.
                                    val = sourcePixels[i].GetMinInNeigh(tPoint.X, tPoint.Y);
                                    if (val == sourceBands[i].DoubleNoDataValue)
                                    {
                                        if (insertNoData)
                                        {
                                            targetBlocks[i][c, r] = noDataTarget;
                                        }
                                    }
                                    else
                                    {
                                        targetBlocks[i][c, r] = converter[i].ToPixelType(val);
                                    }
                                }
                            }
                            else if (insertNoData)
                            {
                                for (int i = 0; i < targetBlocks.Length; i++)
                                {
                                    targetBlocks[i][c, r] = noDataTarget;
                                }
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    // Any other type, including the area-based ones, throws; the finally block
                    // still disposes every accessor.
                    throw new Exception("ResamplingType not supported");
                }
            }
            finally
            {
                // Disposes each accessor opened above; the null-conditional call skips any null
                // slot.
                foreach (RasterBandPixels<TSourcePixelType, TSourceBandData> rb in sourcePixels)
                    rb?.Dispose();

            }

        }

        #endregion


    }
}
