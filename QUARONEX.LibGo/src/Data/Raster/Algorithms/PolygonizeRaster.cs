/*
 * Traces the edges between regions of equal pixel values across one or more bands and returns them
 * as closed polygon rings, optionally writing them to a new feature table. CreateFeatureTable
 * calls the dissolve overload of ComputePolygons, which runs the raster scan and keeps only outer
 * rings, with their holes attached. The scan walks each row, and wherever the value changes and
 * the edge has not been traced yet, it calls ComputeRingAndSetMask to follow the whole boundary.
 * During the trace it records the ring's index in a ring-index mask raster, so each ring is traced
 * once. A stack records which outer rings the scan is currently inside, so that a hole ring can be
 * given to its enclosing ring. CheckPixels reads the band values and treats cells outside the
 * extent as a value that differs from the region being traced.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using System.Data;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public static class PolygonizeRaster
    {
        const int StepUp = 0;
        const int StepDown = 1;
        const int StepRight = 2;
        const int StepLeft = 3;

        /// <summary>
        /// Each pixel value array has one entry per band, and field i takes entry i. So fieldNames
        /// must not have more names than there are bands. The new table is created at filePath with
        /// the first band's spatial reference.
        /// </summary>
        public static FeatureTable CreateFeatureTable(ProcessInfo processInfo, IBand[] bands, IndexExtent? indexExtent, string[] fieldNames, string filePath, bool dissolve)
        {
            //Define field types
            List<DataColumn> featColDefs = new List<DataColumn>();
            foreach (string fieldName in fieldNames)
            {
                featColDefs.Add(DataTableHelpers.CreateColumn(fieldName, typeof(double)));
            }

            //Create feature set
            FeatureTable processedOutFeatures = FeatureTableLoader.CreateLoader(filePath).CreateNew(GeometryType.Polygon,
                false, featColDefs, bands[0].Info.SpatRef);
            // The columns are looked up again on the created table, so assignments use the table's
            // own column objects.
            DataColumn[] fieldCols = new DataColumn[fieldNames.Length];
            for (int i = 0; i < fieldCols.Length; i++) {
                fieldCols[i] = processedOutFeatures.Columns[fieldNames[i]];
            }

            //Process data
            processedOutFeatures.StartEditing();
            foreach (var pair in ComputePolygons(processInfo, bands, indexExtent, dissolve))
            {
                FeatureRow newFeature = processedOutFeatures.CreateAndAttachNewFeature();

                newFeature.Geometry = pair.Item1;
                for (int i = 0; i < fieldCols.Length; i++) {
                    newFeature[fieldCols[i]] = pair.Item2[i];
                }
            }
            processedOutFeatures.StopEditing(processInfo);

            return processedOutFeatures;
        }

        /// <summary>
        /// Only outer rings become features, because inner rings are already holes of their outer
        /// ring. With dissolve, all rings that have exactly the same value in every band go into
        /// one multipolygon. Without it, each outer ring gives its own single-part multipolygon.
        /// </summary>
        public static List<Tuple<DMultiPolygon, double[]>> ComputePolygons(ProcessInfo processInfo, IBand[] bands, IndexExtent? indexExtentNullable, bool dissolve)
        {
            //Polygonize raster
            List<FoundRing> dataRing = ComputePolygons(processInfo, bands, indexExtentNullable);

            if (dissolve) {
                //Combine together outer and inner boundaries
                return dataRing.Where(p => p.IsOuter)
                    .GroupBy(p => p.PixelValue, p => p, new PixelValueComparer())
                    .Select(g =>
                        new Tuple<DMultiPolygon, double[]>(new DMultiPolygon(g.Select(p => p.GetPolygon()).ToImmutableArray()), g.Key)
                    )
                    .ToList();
            }
            return dataRing.Where(p => p.IsOuter).Select(p => new Tuple<DMultiPolygon, double[]>(new DMultiPolygon(p.GetPolygon()), p.PixelValue))
                .ToList();
        }
        
        /// <summary>
        /// Compares the per-band value arrays element by element, using the first array's length,
        /// so that rings are grouped only when every band matches exactly.
        /// </summary>
        class PixelValueComparer : IEqualityComparer<double[]>
        {
            public bool Equals(double[] val, double[] valPrev)
            {
                for (int i = 0; i < val.Length; i++) {
                    if (val[i] != valPrev[i]) {
                        return false;
                    }
                }
                return true;
            }

            public int GetHashCode(double[] val)
            {
                int hash = val[0].GetHashCode();
                for (int i = 1; i < val.Length; i++) {
                    hash ^= val[1].GetHashCode();
                }
                return hash;
            }
        }

        /// <summary>
        /// One traced boundary with the band values of the region on its inner side. RingIndex is
        /// the value written into the ring-index mask, and it equals the ring's position in the
        /// list that is returned.
        /// </summary>
        public class FoundRing
        {
            public readonly int RingIndex;
            public readonly double[] PixelValue;
            public readonly DRing Ring;
            public readonly bool IsOuter;
            public List<FoundRing> InnerRings;

            public FoundRing(int index, double[] val, DRing ring)
            {
                RingIndex = index;
                // The caller keeps reusing and swapping its value buffer after this, so the values
                // are copied.
                PixelValue = new double[val.Length];
                val.CopyTo(PixelValue, 0);
                Ring = ring;
                // The tracer always keeps the region on the right-hand side of its path. An outer
                // boundary and a hole boundary therefore wind in opposite directions, and only
                // outer boundaries give a positive area.
                IsOuter = ring.Area > 0;
            }

            public void AddInnerRing(FoundRing innerRing)
            {
                if (InnerRings == null) {
                    InnerRings = new List<FoundRing>();
                }
                InnerRings.Add(innerRing);
            }

            public DSinglePolygon GetPolygon()
            {
                // Hole rings are exposed only through the outer ring they were added to.
                if (!IsOuter) throw new Exception("Cannot create polygon for inner ring");
                if (InnerRings != null) {
                    ImmutableArrayFixedSizeBuilder<DRing> innerBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InnerRings.Count);
                    for (int i = 0;i < InnerRings.Count;i++) {
                        innerBuilder[i] = InnerRings[i].Ring;
                    }
                    return new DSinglePolygon(Ring, innerBuilder.MoveToImmutable());
                }
				return new DSinglePolygon(Ring);
            }
		}

        /// <summary>
        /// Uses two mask slots per pixel and keeps vertices where the neighbour value changes. The
        /// mask is created with no file path and is thrown away, so only the rings are returned.
        /// </summary>
        public static List<FoundRing> ComputePolygons(ProcessInfo processInfo, IBand[] bands, IndexExtent? indexExtentNullable)
        {
            List<FoundRing> rings = ComputePolygons(processInfo, bands, indexExtentNullable, true, false, null, RasterCreationOptions.Optimal, out DataRaster<int, ArrBandData<int>> outputRing);
            outputRing.Discard();
            return rings;
        }

        /// <summary>
        /// Scans the extent row by row and returns every ring, outer and inner. On success the
        /// caller owns ringIndexRaster. On any exception the mask is discarded before the exception
        /// is rethrown. If processInfo is canceled, the scan stops after the current row and the
        /// rings found so far are returned.
        /// </summary>
        public static List<FoundRing> ComputePolygons(ProcessInfo processInfo, IBand[] bands, IndexExtent? indexExtentNullable, 
            bool setUpDownOnly, bool ignoreOtherVal, string filePathRingIndexRaster, RasterCreationOptions creationOptions, out DataRaster<int, ArrBandData<int>> ringIndexRaster)
        {
            using var progress = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous);

            double[] val = new double[bands.Length];
            double[] nextVal = new double[bands.Length];
            double[] currVal = new double[bands.Length];
            double[] prevVal = new double[bands.Length];
            double[] workVal = new double[bands.Length];
            List<DVector2> ringVertices = new List<DVector2>(4);

            RasterInformation rasterInfo = bands[0].Info;
            // Per pixel, slot 0 holds the ring that passes upward along its left edge, and slot 1
            // the ring that passes downward along its right edge. With four slots, slot 2 is the
            // edge toward the row above and slot 3 the edge toward the row below. Each slot is
            // written on the pixel inside the ring.
            int masksPerPixel = setUpDownOnly ? 2 : 4;
            DVector2 maskCellSize = rasterInfo.CellSize;
            // The mask raster has masksPerPixel columns for each source column. Dividing the cell
            // width keeps its extent the same as the source raster's.
            maskCellSize.X /= masksPerPixel;

			// This code treats -1 in the mask as "no ring recorded".
			DataRaster ringIndexMaskRaster = RasterCreator.CreateRaster(filePathRingIndexRaster,
                new RasterInformation(masksPerPixel * rasterInfo.Width, rasterInfo.Height, RasterPixelType.PT_LONG, -1, 1, 
                    rasterInfo.Origin, maskCellSize, rasterInfo.SpatRef), 
                creationOptions, manager: null, mode: BandDataMode.Cached);

            try
            {
                ringIndexRaster = (DataRaster<int, ArrBandData<int>>)ringIndexMaskRaster;
				Band<int, ArrBandData<int>> ringIndexMaskBand = ringIndexRaster[0];
				using var ringIndexMaskBandPix = ringIndexMaskBand.GetPixels();

				using Disposer dispose = new Disposer();

                IBandPixels[] bandPixels = new IBandPixels[bands.Length];
                for (int i = 0;i < bands.Length;i++) {
                    bandPixels[i] = dispose.Register(bands[i].GetPixels());
                }

                // With no extent given, the whole raster is scanned (for example, width 100 gives
                // X from 0 to 99).
                IndexExtent indexExtent = indexExtentNullable ?? new IndexExtent(0, 0, rasterInfo.Width - 1, rasterInfo.Height - 1);
                CheckPixels checkPixels = new CheckPixels(bandPixels, indexExtent);
                List<FoundRing> arrayRing = new List<FoundRing>();

                // Holds the indices of the outer rings that enclose the current pixel, with the
                // innermost one on top. Each row must start and end with it balanced.
                Stack<int> insideOf = new Stack<int>();

				for (int y = indexExtent.Start.Y;y <= indexExtent.End.Y;y++)
                {
                    // Sets the "previous" value so that the first pixel of the row always counts
                    // as a change. Only entry 0 needs to differ for the comparison to fail.
                    nextVal[0] = bandPixels[0].GetDouble(indexExtent.Start.X, y) == 0 ? 1 : 0;

                    for (int x = indexExtent.Start.X;x <= indexExtent.End.X;x++)
                    {
                        checkPixels.GetValues(x, y, val);
                        // After the swap at the end of each step, nextVal holds the previous
                        // pixel's values.
                        bool equalToPrev = CheckPixels.AreEqual(val, nextVal);
                        if (!equalToPrev)
                        {
                            //Check that insideOf matches value already computed
                            if (x > indexExtent.Start.X)
                            {
                                // Slot 1 of the pixel on the left names the ring whose right edge
                                // lies between the two pixels. If that ring is outer, the scan is
                                // leaving it, so it must be the top of the stack.
                                int testIndex = ringIndexMaskBandPix[masksPerPixel * (x - 1) + 1, y];
                                if (testIndex != -1 && arrayRing[testIndex].IsOuter)
                                {
                                    int popped = insideOf.Pop();
                                    if (popped != testIndex) throw new Exception("Popped insideOf value does not match expected value.");
                                }
                            }

                            //Is there a condition where we need to further process this pixel?
                            //Have we done this already?
                            int foundIndex = ringIndexMaskBandPix[masksPerPixel * x, y];
                            // Slot 0 of this pixel is set only once a ring has gone up its left
                            // edge.
                            if (foundIndex == -1)
                            {
                                //Found new ring which has not been processed yet
                                int nextRingIndex = arrayRing.Count;
                                // This stores a reference, not a copy. That is fine because val
                                // does not change until the trace returns.
                                checkPixels.SetCurrentValue(val);
                                ringVertices.Clear();
                                // The trace starts at the lower-left corner of pixel x, which is
                                // corner index (x - 1, y), going up its left edge with pixel x on
                                // the right.
                                ComputeRingAndSetMask(rasterInfo, checkPixels, currVal, prevVal, workVal, ignoreOtherVal, ringIndexMaskBand, nextRingIndex,
									x - 1, y, DataMasks.Step.Up, ringVertices);
                                FoundRing foundRing = new FoundRing(nextRingIndex, val, new DRing(ringVertices.ToImmutableArray(), rasterInfo.SpatRef));
                                arrayRing.Add(foundRing);
                                // A new outer ring is entered and pushed. An inner ring is the
                                // hole side of the region that contains pixel x. That region's
                                // outer ring is on top of the stack, because the ring of the area
                                // just left was popped above.
                                if (foundRing.IsOuter)
                                {
                                    insideOf.Push(nextRingIndex);
                                }
                                else
                                {
                                    arrayRing[insideOf.Peek()].AddInnerRing(foundRing);
                                }
                            }
                            else if (arrayRing[foundIndex].IsOuter)
                            {
                                //Outer ring has already been visited
                                insideOf.Push(foundIndex);
                            }
                        }
                        // The swap makes the current values the next pixel's "previous" values
                        // without allocating.
                        MiscHelpers.Swap(ref val, ref nextVal);
                    }

                    //Check that insideOf matches value already computed at end of line
                    int temp = insideOf.Pop();
                    int testIndexEnd = ringIndexMaskBandPix[masksPerPixel * indexExtent.End.X + 1, y];
                    if (temp != testIndexEnd) throw new Exception("Last popped insideOf value does not match expected value.");
                    if (insideOf.Count > 0) throw new Exception("InsideOf stack is not empty.");

					// Progress is the fraction of rows done, for example row 50 of a 200-row
					// extent starting at 0 gives 0.25.
					if (progress != null) progress.SetProgress(((double)y - indexExtent.Start.Y) / indexExtent.Height);
                    if (processInfo.Canceled) break;
                }

                return arrayRing;
            } catch {
				ringIndexMaskRaster.Discard();
                throw;
			}
		}

        /// <summary>
        /// Follows one boundary with the current value always on the right. At each corner it turns
        /// right if it can, otherwise goes straight, otherwise turns left. A pixel that touches the
        /// region only at a corner is never joined to it. For each edge it writes ringIndex into
        /// the matching mask slot and adds the corner vertices to verts. The three value arrays are
        /// scratch buffers that are rotated locally.
        /// </summary>
        public static void ComputeRingAndSetMask(RasterInformation rasterInfo, CheckPixels checkPixels,
            double[] nextOtherVal, double[] currOtherVal, double[] prevOtherVal, bool ignoreOtherVal,
			Band<int, ArrBandData<int>> ringIndexMaskBand, int ringIndex,
            int startX, int startY, DataMasks.Step startStep, List<DVector2> verts)
        {
            // Corner (cx, cy) is shared by pixels cx and cx+1 in rows cy and cy+1. It maps to x =
            // Origin.X + (cx+1)·CellSize.X and y = Origin.Y + (Height-1-cy)·CellSize.Y. For
            // example, with origin (0,0), cell size 1 and height 10, corner (0,0) is (1,9) and
            // corner (-1,-1) is (0,10).
            double cellDimX = rasterInfo.CellSize.X;
            double cellDimY = -rasterInfo.CellSize.Y;
            double startingMinX = rasterInfo.Origin.X + cellDimX;
            double startingMaxY = rasterInfo.Origin.Y - cellDimY * (rasterInfo.Height - 1);

            DataMasks.Step step, newStep;
            DataMasks.Step oldStep = startStep;

            using BandPixels<int, ArrBandData<int>> maskPix = ringIndexMaskBand.GetPixels();

            // The mask band has 2 or 4 columns per source column, so dividing gives back the slot
            // count.
            int masksPerPixel = ringIndexMaskBand.Width / rasterInfo.Width;

            //Setup start
            int cellX = startX;
            int cellY = startY;

            // The pre-loop steps work out the direction by which the trace would have arrived at
            // the start corner and store it in newStep. They also put the pixel across that edge
            // into prevOtherVal, so the first vertex is judged like any later one.
            if (oldStep == DataMasks.Step.Right)
            {
                checkPixels.GetValuesSafe(cellX + 1, cellY, currOtherVal);
                checkPixels.GetValuesSafe(cellX, cellY + 1, prevOtherVal);
                if (checkPixels.IsCurrentValue(prevOtherVal)) {
                    checkPixels.GetValuesSafe(cellX, cellY, prevOtherVal);
                    if (checkPixels.IsCurrentValue(prevOtherVal)) {
                        currOtherVal.CopyTo(prevOtherVal, 0);
                        newStep = DataMasks.Step.Down;
                    }
                    else {
                        newStep = DataMasks.Step.Right;
                    }
                }
                else {
                    newStep = DataMasks.Step.Up;
                }
            }
            else if (oldStep == DataMasks.Step.Down)
            {
                checkPixels.GetValuesSafe(cellX + 1, cellY + 1, currOtherVal);
                checkPixels.GetValuesSafe(cellX, cellY, prevOtherVal);
				if (checkPixels.IsCurrentValue(prevOtherVal)) {
                    checkPixels.GetValuesSafe(cellX + 1, cellY, prevOtherVal);
                    if (checkPixels.IsCurrentValue(prevOtherVal)) {
                        currOtherVal.CopyTo(prevOtherVal, 0);
                        newStep = DataMasks.Step.Left;
                    }
                    else {
                        newStep = DataMasks.Step.Down;
                    }
                }
                else {
                    newStep = DataMasks.Step.Right;
                }
            }
            else if (oldStep == DataMasks.Step.Left)
            {
                checkPixels.GetValuesSafe(cellX, cellY + 1, currOtherVal);
                checkPixels.GetValuesSafe(cellX + 1, cellY, prevOtherVal);
				if (checkPixels.IsCurrentValue(prevOtherVal)) {
                    checkPixels.GetValuesSafe(cellX + 1, cellY + 1, prevOtherVal);
                    if (checkPixels.IsCurrentValue(prevOtherVal)) {
                        currOtherVal.CopyTo(prevOtherVal, 0);
                        newStep = DataMasks.Step.Up;
                    }
                    else {
                        newStep = DataMasks.Step.Left;
                    }
                }
                else {
                    newStep = DataMasks.Step.Down;
                }
            }
            else if (oldStep == DataMasks.Step.Up)
            {
                // Going up from corner (x-1, y), currOtherVal is the pixel on the left of the
                // edge. If the pixel below the start is part of the region, the trace arrived
                // going right, or going up if the lower-left pixel is not in the region. Otherwise
                // it arrived going left.
                checkPixels.GetValuesSafe(cellX, cellY, currOtherVal);
                checkPixels.GetValuesSafe(cellX + 1, cellY + 1, prevOtherVal);
				if (checkPixels.IsCurrentValue(prevOtherVal)) {
                    checkPixels.GetValuesSafe(cellX, cellY + 1, prevOtherVal);
                    if (checkPixels.IsCurrentValue(prevOtherVal)) {
                        currOtherVal.CopyTo(prevOtherVal, 0);
                        newStep = DataMasks.Step.Right;
                    }
                    else {
                        newStep = DataMasks.Step.Up;
                    }
                }
                else {
                    newStep = DataMasks.Step.Left;
                }
            }
            else throw new ArgumentException("Invalid start step");
            // The index of the first vertex added by this call, used to close the ring at the end.
            int start = verts.Count;
            DVector2 curr = new DVector2(startingMinX + cellX * cellDimX, startingMaxY + cellY * cellDimY);
			verts.Add(curr);

			do
            {
                // After moving right, the pixel ahead on the right (row cellY+1) is checked first.
                // If it is outside the region, the trace turns down. If the pixel ahead on the
                // left is also in the region, the trace turns up. On a left turn, the pixel across
                // the next edge is still the current one, so its values are copied forward.
                if (oldStep == DataMasks.Step.Right)
                {
                    cellX++;
                    curr.X = startingMinX + cellX * cellDimX;

                    checkPixels.GetValuesSafe(cellX + 1, cellY + 1, nextOtherVal);
                    
                    if (checkPixels.IsCurrentValue(nextOtherVal)) {
                        checkPixels.GetValuesSafe(cellX + 1, cellY, nextOtherVal);
                        if (checkPixels.IsCurrentValue(nextOtherVal)) {
                            currOtherVal.CopyTo(nextOtherVal, 0);
                            step = DataMasks.Step.Up;
                        }
                        else {
                            step = DataMasks.Step.Right;
                        }
                    }
                    else {
                        step = DataMasks.Step.Down;
                    }

                    // Horizontal edges are recorded only in four-slot mode, here as the upper edge
                    // of the pixel below the path.
                    if (masksPerPixel == 4) {
                        maskPix[masksPerPixel * cellX + 2, cellY + 1] = ringIndex;
                    }
                }
                else if (oldStep == DataMasks.Step.Down)
                {
                    cellY++;
                    curr.Y = startingMaxY + cellY * cellDimY;

                    checkPixels.GetValuesSafe(cellX, cellY + 1, nextOtherVal);

                    if (checkPixels.IsCurrentValue(nextOtherVal)) {
                        checkPixels.GetValuesSafe(cellX + 1, cellY + 1, nextOtherVal);
                        if (checkPixels.IsCurrentValue(nextOtherVal)) {
                            currOtherVal.CopyTo(nextOtherVal, 0);
                            step = DataMasks.Step.Right;
                        }
                        else {
                            step = DataMasks.Step.Down;
                        }
                    }
                    else {
                        step = DataMasks.Step.Left;
                    }

                    // Every downward edge marks the right edge of the region pixel on its left.
                    maskPix[masksPerPixel * cellX + 1, cellY] = ringIndex;
                }
                else if (oldStep == DataMasks.Step.Left)
                {
                    cellX--;
                    curr.X = startingMinX + cellX * cellDimX;

                    checkPixels.GetValuesSafe(cellX, cellY, nextOtherVal);

                    if (checkPixels.IsCurrentValue(nextOtherVal)) {
                        checkPixels.GetValuesSafe(cellX, cellY + 1, nextOtherVal);
                        if (checkPixels.IsCurrentValue(nextOtherVal)) {
                            currOtherVal.CopyTo(nextOtherVal, 0);
                            step = DataMasks.Step.Down;
                        }
                        else {
                            step = DataMasks.Step.Left;
                        }
                    }
                    else {
                        step = DataMasks.Step.Up;
                    }

                    if (masksPerPixel == 4) {
                        // In four-slot mode, a leftward edge marks the lower edge of the pixel
                        // above it.
                        maskPix[masksPerPixel * (cellX + 1) + 3, cellY] = ringIndex;
                    }
                }
                else if (oldStep == DataMasks.Step.Up)
                {
                    cellY--;
                    curr.Y = startingMaxY + cellY * cellDimY;

                    checkPixels.GetValuesSafe(cellX + 1, cellY, nextOtherVal);

                    if (checkPixels.IsCurrentValue(nextOtherVal)) {
                        checkPixels.GetValuesSafe(cellX, cellY, nextOtherVal);
                        if (checkPixels.IsCurrentValue(nextOtherVal)) {
                            currOtherVal.CopyTo(nextOtherVal, 0);
                            step = DataMasks.Step.Left;
                        }
                        else {
                            step = DataMasks.Step.Up;
                        }
                    }
                    else {
                        step = DataMasks.Step.Right;
                    }

                    // Every upward edge marks the left edge of the region pixel on its right. The
                    // row scan checks this slot to skip rings it has already traced.
                    maskPix[masksPerPixel * (cellX + 1), cellY + 1] = ringIndex;
                }
                else throw new Exception("Invalid step");

                //Add vertex only when direction changes, or when value changes (when setting ignoreOtherVal to false)
                if (newStep == oldStep)
                {
                    // On a straight run, the last vertex is moved forward rather than a new one
                    // added. With ignoreOtherVal false, a vertex is kept wherever the neighbour
                    // across the edge changes, so the shared edges of adjacent polygons get
                    // matching vertices.
                    if (ignoreOtherVal || CheckPixels.AreEqual(prevOtherVal, currOtherVal))
					{
                        //Replace vertex, so that don't keep adding collinear vertices
                        verts[verts.Count - 1] = curr;
                    }
                    else {
                        verts.Add(curr);
                    }
                }
                else {
                    verts.Add(curr);
                }

				// newStep now holds the direction of the edge just walked, for the next vertex
				// decision. The loop stops when it returns to the start corner about to take the
				// start step again.
				newStep = oldStep;
                oldStep = step;
                // The buffers are rotated so the next pass reads into the oldest array, without
                // allocating.
                var temp = prevOtherVal;
                prevOtherVal = currOtherVal;
                currOtherVal = nextOtherVal;
                nextOtherVal = temp;

			} while (cellX != startX || cellY != startY || oldStep != startStep);
            // The final vertex is set to exactly the first one, so the ring closes without
            // floating-point drift.
            verts[verts.Count - 1] = verts[start];
        }

        /// <summary>
        /// Reads the per-band values of one pixel and compares them with the value of the region
        /// being traced.
        /// </summary>
        public class CheckPixels
        {
            readonly IBandPixels[] bands;
            readonly IndexExtent indexExtent;
            double[] currentVal;

            public CheckPixels(IBandPixels[] bands, IndexExtent indexExtent)
            {
                this.bands = bands;
                this.indexExtent = indexExtent;
            }

            /// <summary>
            /// Must be called before IsCurrentValue or GetValuesSafe. Both read this array.
            /// </summary>
            public void SetCurrentValue(double[] currentVal)
            {
                this.currentVal = currentVal;
            }

            public bool IsCurrentValue(double[] val)
            {
                return AreEqual(currentVal, val);
            }

            /// <summary>
            /// There is no bounds check. Callers use it only for coordinates inside the extent.
            /// </summary>
            public void GetValues(int x, int y, double[] val)
            {
                for (int i = 0;i < val.Length;i++) {
                    val[i] = bands[i].GetDouble(x, y);
                }
            }

            /// <summary>
            /// Outside the extent, the result is all zeros, with the first entry set to 1 when the
            /// current first value is 0. It therefore never equals the current value, and the
            /// extent border acts as a region boundary.
            /// </summary>
            public void GetValuesSafe(int x, int y, double[] val)
            {
                if (x < indexExtent.Start.X || y < indexExtent.Start.Y || x > indexExtent.End.X || y > indexExtent.End.Y)
                {
                    for (int i = 0; i < val.Length; i++) {
                        val[i] = 0;
                    }
                    if (currentVal[0] == 0) {
                        val[0] = 1;
                    }
                }
                else {
                    GetValues(x, y, val);
                }
            }

            /// <summary>
            /// The comparison is exact and element by element over a's length. b must be at least
            /// as long.
            /// </summary>
            public static bool AreEqual(double[] a, double[] b)
            {
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != b[i]) {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
