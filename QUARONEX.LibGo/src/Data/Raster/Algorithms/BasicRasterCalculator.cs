/*
 * Performs per-pixel arithmetic on one raster band, either against a second band or against a
 * constant, and writes the result into a new temporary float raster. GetResultingRasterInfo picks
 * the output grid from the input with the finer X cell size over the requested extent. Calculate
 * builds that raster and hands its blocks to RunForBlocks, split into lines when more than one
 * worker thread is configured. For each output pixel, the map position is converted back into each
 * input's own pixel indices, so the two bands may differ in resolution. An optional condition on
 * the first band's value decides which pixels are computed and which pass that value through.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public static class BasicRasterCalculator
    {
        /// <summary>
        /// Without a second band, r1's grid over the extent is used. Otherwise the input with the
        /// smaller X cell size wins and ties go to r2: cell sizes 10 and 5 pick r2, and so do 5 and
        /// 5. The result is always PT_FLOAT with float.MinValue after the pixel type, and its
        /// extent comes from the chosen input's pixel range rather than from the raw extent.
        /// </summary>
        public static RasterInformation GetResultingRasterInfo(Extent extent, RasterInformation r1Info, RasterInformation r2Info)
        {
            if (r2Info == null)
            {
                IndexExtent ix = r1Info.getRelevantPixelRange(extent);
                return new RasterInformation(ix.Width, ix.Height, RasterPixelType.PT_FLOAT, float.MinValue, 1, r1Info.getExtent(ix), r1Info.SpatRef);
            }

            if (r1Info.CellSize.X < r2Info.CellSize.X)
            {
                IndexExtent ix = r1Info.getRelevantPixelRange(extent);
                return new RasterInformation(ix.Width, ix.Height, RasterPixelType.PT_FLOAT, float.MinValue, 1, r1Info.getExtent(ix), r1Info.SpatRef);
            }
            else
            {
                IndexExtent ix = r2Info.getRelevantPixelRange(extent);
                return new RasterInformation(ix.Width, ix.Height, RasterPixelType.PT_FLOAT, float.MinValue, 1, r2Info.getExtent(ix), r2Info.SpatRef);
            }
        }


        /// <summary>
        /// Combines the first band's value with the second band's value, or with constantValue when
        /// there is no second band. SetTo replaces the value outright and is the only operation
        /// that also writes where the first band is no-data.
        /// </summary>
        public enum Operation
        {
            //everything non predefined will be made null
            Add,
            Substract,
            Multiply,
            Divide,
            SetTo
        }

        /// <summary>
        /// Compares the first band's value against conditionValue; Calculate evaluates it only when
        /// conditionValue is non-null.
        /// </summary>
        public enum Condition
        {
            Equals,
            BiggerThan,
            EqualOrBiggerThan,
            SmallerThan,
            EqualOrSmallerThan,
            Not,
            IsNoData,
            IsNotNoData
        }

        /// <summary>
        /// Returns a new temporary raster that the caller owns. b2 may be null, in which case
        /// constantValue is the second operand. Pixels where the first band is no-data are not
        /// written unless the operation is SetTo.
        /// </summary>
        [Obsolete]

        public static DataRaster Calculate(ProcessInfo processInfo, IBand b1, IBand b2, Extent extent,
            Operation operation, Double constantValue, Condition condition, double? conditionValue, ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
        {
            //readers must be in correct order for speed, so we check which has the higher zoom level (number of pixels) to be the primary reader (counter)
            IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster);
            try
            {
                // b2?.Info passes null when there is no second band, so the result takes b1's
                // grid.
                RasterInformation resultingInfo = BasicRasterCalculator.GetResultingRasterInfo(extent, b1.Info, b2?.Info);
                var res_raster = RasterCreator.CreateTmpRaster(resultingInfo, cacheManager, bandDataMode);

                try
                {
                    var nd1 = b1.Info.DoubleNoDataValue;

                    // Without b2, nd2 keeps double.MinValue; it is only compared in branches that
                    // require b2.
                    double nd2 = double.MinValue;
                    RasterInformation i2I = null;
                    if (b2!=null)
                    { 
                         nd2 = b2.Info.DoubleNoDataValue;
                         i2I = b2.Info;
                    }
                    // Every written pixel starts from this value until an operation produces one,
                    // and it also replaces infinities and NaN.
                    var nd = res_raster.DoubleNoDataValue;

                    var b1Info = b1.Info;
                    var allRasterBlocks = res_raster.GetAllBlocks(processInfo.WorkerThreadCount>1 ? SplitBlockMode.Lines : SplitBlockMode.None); // no splitting if one thread
                    // Each finished part adds this share to the bar; for example, 8 parts add
                    // 0.125 each, which sums to 1.
                    float progressIncrement = 1.0f / allRasterBlocks.GetPartCount();
                    allRasterBlocks.RunForBlocks(processInfo, ((Index2 Pos, IndexExtent ExtentRes) targetBlock) =>
                    {

                        // The readers are opened inside the lambda, so each block gets its own and
                        // disposes them when that block is done.
                        using var b1Pixels = b1.GetPixels();
                        using var b2Pixels = b2?.GetPixels();

                        using var resBlockPixels = res_raster[0].GetBlockPixels(targetBlock.Pos);
                        //type sensitive, but that´s the cool part
                        for (int iy = targetBlock.ExtentRes.Start.Y; iy <= targetBlock.ExtentRes.End.Y; iy++)
                        {
                            for (int ix = targetBlock.ExtentRes.Start.X; ix <= targetBlock.ExtentRes.End.X; ix++)
                            {
                                // Converts the result pixel to map coordinates and then into each
                                // input's pixel indices, so each input is sampled by map position
                                // rather than by the result's index.
                                var mapPos = res_raster.PixelToMap(ix, iy);
                                var v1 = b1Pixels.GetDoubleSafe(b1Info.MapToPixelX(mapPos.X), b1Info.MapToPixelY(mapPos.Y));
                                bool conditionFulfilled = true;
                                // A null conditionValue lets every pixel pass; otherwise the flag
                                // starts false and the matching comparison decides.
                                if (conditionValue != null)
                                {
                                    conditionFulfilled = false;
                                    if (condition == Condition.Equals)
                                    {
                                        conditionFulfilled = v1 == conditionValue;
                                    }
                                    else if (condition == Condition.BiggerThan)
                                    {
                                        conditionFulfilled = v1 > conditionValue;
                                    }
                                    else if (condition == Condition.EqualOrBiggerThan)
                                    {
                                        conditionFulfilled = v1 >= conditionValue;
                                    }
                                    else if (condition == Condition.SmallerThan)
                                    {
                                        conditionFulfilled = v1 < conditionValue;
                                    }
                                    else if (condition == Condition.EqualOrSmallerThan)
                                    {
                                        conditionFulfilled = v1 <= conditionValue;
                                    }
                                    else if (condition == Condition.Not)
                                    {
                                        conditionFulfilled = v1 != conditionValue;
                                    }
                                }

                                if (v1 != nd1 || operation == Operation.SetTo)
                                {//no need to go for all constant calculations

                                    double v = nd;
                                    // A failed condition passes a valid first-band value through
                                    // unchanged. Only SetTo can reach here with a no-data v1, and
                                    // then the pixel stays nd.
                                    if (!conditionFulfilled)
                                    {
                                        if (v1 != nd1)
                                        {
                                            v = v1;
                                        }
                                    }
                                    else
                                    {
                                        // v2 is read only when b2 exists; without b2, every
                                        // operation uses constantValue, so this 0 is never used.
                                        double v2 = 0;
                                        if (b2 != null)
                                        {
                                            v2 = b2Pixels.GetDoubleSafe(i2I.MapToPixelX(mapPos.X), i2I.MapToPixelY(mapPos.Y));
                                        }

                                        if (operation == Operation.Add)
                                        {
                                            if (b2 == null)
                                            {
                                                v = v1 + constantValue;
                                            }
                                            else
                                            {
                                                // A no-data second-band pixel leaves v at nd, so for
                                                // the arithmetic operations either input being
                                                // no-data yields no-data.
                                                if (v2 != nd2)
                                                {
                                                    v = v1 + v2;
                                                }
                                            }
                                        }
                                        else if (operation == Operation.Substract)
                                        {
                                            if (b2 == null)
                                            {
                                                v = v1 - constantValue;
                                            }
                                            else
                                            {
                                                if (v2 != nd2)
                                                {
                                                    v = v1 - v2;
                                                }
                                            }
                                        }
                                        else if (operation == Operation.Divide)
                                        {
                                            if (b2 == null)
                                            {
                                                // A zero constant gives an infinity or NaN here,
                                                // which the check below turns into nd.
                                                v = v1 / constantValue;
                                            }
                                            else
                                            {
                                                if (v2 != nd2)
                                                {
                                                    v = v1 / v2;
                                                }
                                            }
                                        }
                                        else if (operation == Operation.Multiply)
                                        {
                                            if (b2 == null)
                                            {
                                                v = v1 * constantValue;
                                            }
                                            else
                                            {
                                                if (v2 != nd2)
                                                {
                                                    v = v1 * v2;
                                                }

                                            }
                                        }
                                        else if (operation == Operation.SetTo)
                                        {
                                            // With b2, SetTo copies the second band's value
                                            // wherever it has data, whatever v1 is.
                                            if (b2 == null)
                                            {
                                                v = constantValue;
                                            }
                                            else
                                            {
                                                if (v2 != nd2)
                                                {
                                                    v = v2;
                                                }
                                            }
                                        }
                                    }
                                    // For example, under Divide, v1 = 5 and v2 = 0 gives +infinity
                                    // and 0/0 gives NaN; both are written as nd.
                                    if (double.IsNegativeInfinity(v) || double.IsPositiveInfinity(v) || double.IsNaN(v))
                                    {
                                        v = nd;
                                    }

                                    // ix and iy are result-raster pixel coordinates, the same ones
                                    // mapped to map space above.
                                    resBlockPixels.SetDoubleUnsafe(ix, iy, v);
                                }
                            }
                        }
                        // Advances once per block, after all its pixels are written.
                        pb?.IncrementProgress(progressIncrement);
                    });


                    

                    return res_raster;
                }
                catch
                {
                    // Discards the partly filled temporary raster before the exception propagates,
                    // so the caller never receives it.
                    res_raster.Discard();
                    throw;
                }
            }
            finally
            {
                // Runs on both success and failure; pb is null when processInfo.Pbc is null.
                pb?.Dispose();
            }

        }
    }
}
