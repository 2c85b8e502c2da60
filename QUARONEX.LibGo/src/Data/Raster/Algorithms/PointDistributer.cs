/*
 * Hands out raster cells for callers to try, ranked by their distance to points already found, and
 * keeps mask and distances current as results come back. Every public method takes one lock. A
 * cell is claimed with TryGetNextPossibleIndex or TryPossibleIndex and settled with
 * SetIndexResult. Successes are buffered and flooded into the main raster on the next lookup, or
 * on Dispose if main has file paths. While any claim assumes success, lookups use a second raster
 * copied from main in which those pending cells already count as found, so later picks keep their
 * distance from them.
 */
#nullable enable

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public class PointDistributer : IDisposable
    {
        private readonly object lockObject = new();

        private readonly DistanceRaster main;
        /// <summary>
        /// Allocated on first need with no file paths and reused afterwards; its contents are
        /// recopied from main whenever isTempValid is false.
        /// </summary>
        private          DistanceRaster? temp;

        public DistanceRaster Main => main;
        public int FoundPointCount
        {
            get
            {
                lock (lockObject)
                    return foundPointCount;
            }
        }

        /// <summary>
        /// isTempValid holds while temp equals main plus every assumed-success claim flooded as
        /// found. sortedIndicesValid holds while sortedIndices matches the raster used for lookups.
        /// </summary>
        private bool isTempValid;
        private bool sortedIndicesValid;

        private readonly SortedIndices sortedIndices = new SortedIndices();
        private readonly UniqueList<Index2> tryingIndicesAssumingSuccess = new();
        /// <summary>
        /// Holds the assumed-success claims not yet flooded into a valid temp.
        /// </summary>
        private readonly UniqueList<Index2> newIndicesAssumingSuccess = new();
        private readonly UniqueList<Index2> tryingIndicesAssumingFailure = new();
        private readonly List<Index2> newlyFoundIndices = new();

        /// <summary>
        /// Kept between calls so successive lookups continue one enumeration. It is replaced when
        /// the set is rebuilt or a different minDist is asked for.
        /// </summary>
        private IEnumerator<Index2>? sortedIndicesEnumerator;
        private int sortedIndicesEnumeratorMinDist;
        private int foundPointCount;

        public PointDistributer(int width, int height, Extent extent, ISpatRef spatRef, string? maskFilePath = null, string? distFilePath = null)
        {
            main = new DistanceRaster(width, height, extent, spatRef, maskFilePath, distFilePath);
        }

        public bool TryPossibleIndex(Index2 index, bool assumeSuccess)
        {
            lock (lockObject)
                return tryPossibleIndex(index, assumeSuccess);
        }

        /// <summary>
        /// Claims the cell only if main's mask says possible, setting the trying state there. It
        /// returns false for a cell already claimed, found or failed.
        /// </summary>
        private bool tryPossibleIndex(Index2 index, bool assumeSuccess)
        {
            ref var maskRef = ref main.MaskPixels.GetRefValue(index);

            bool isPossible = (maskRef == DistanceRaster.MaskPossible);

            if (isPossible)
            {
                if (assumeSuccess)
                {
                    maskRef = DistanceRaster.MaskTryingAssumingSuccess;

                    tryingIndicesAssumingSuccess.Add(index);
                    newIndicesAssumingSuccess.Add(index);

                    //handle first index change by copying main to temp
                    if (tryingIndicesAssumingSuccess.Count == 1)
                    {
                        // The first assumed-success claim needs a fresh copy of main. The next
                        // lookup rebuilds temp and floods every pending claim, including this one.
                        isTempValid = false;
                        return isPossible;
                    }
                }
                else
                {
                    maskRef = DistanceRaster.MaskTryingAssumingFailure;

                    // An assumed-failure claim is no distance source, so temp needs only its mask
                    // changed to stop offering the cell.
                    tryingIndicesAssumingFailure.Add(index);

                    //only update if temp is valid
                    if (isTempValid)
                        temp!.MaskPixels.GetRefValue(index) = DistanceRaster.MaskTryingAssumingFailure;
                }
            }

            return isPossible;
        }

        /// <summary>
        /// The sorted set is marked stale only when something was actually applied.
        /// </summary>
        private void applyFoundIndices()
        {
            if (newlyFoundIndices.Count > 0)
            {
                main.FoundPoints(newlyFoundIndices);
                newlyFoundIndices.Clear();

                sortedIndicesValid = false;
            }
        }

        /// <summary>
        /// Uses main when nothing assumes success, and temp otherwise. Temp is either fully rebuilt
        /// or only has the newer claims flooded in. The method then reuses or rebuilds the sorted
        /// set and enumerator. It returns false with a default index once the enumeration runs out.
        /// </summary>
        public bool TryGetNextPossibleIndex(int minDist, bool assumeSuccess, [MaybeNullWhen(false)] out Index2 nextIndex)
        {
            lock (lockObject)
            {
                DistanceRaster? raster;

                if (tryingIndicesAssumingSuccess.Count > 0)
                {
                    //if no temp raster exists, copy main to temp
                    if (!isTempValid)
                    {
                        if (temp == null)
                        {
                            var ri = main.RasterInfo;
                            temp = new DistanceRaster(ri.Width, ri.Height, ri.Extent, ri.SpatRef);
                        }

                        //apply first
                        applyFoundIndices();

                        //copy main to temp

                        var srcDist = main.DistPixels.GetSpan();
                        // Buffered successes were just applied, so copying main and then flooding
                        // every pending claim gives temp a complete picture.
                        var tarDist = temp.DistPixels.GetSpan(true);
                        srcDist.CopyTo(tarDist);

                        var srcMask = main.MaskPixels.GetSpan();
                        var tarMask = temp.MaskPixels.GetSpan(true);
                        srcMask.CopyTo(tarMask);

                        isTempValid = true;

                        //update temp
                        temp.FoundPoints(tryingIndicesAssumingSuccess.ToList());
                        newIndicesAssumingSuccess.Clear();

                        sortedIndicesValid = false;
                    }
                    else if (newIndicesAssumingSuccess.Count > 0)
                    {
                        //update mask so it agrees with the check indices
                        var mask = temp!.MaskPixels;
                        // These claims were marked only in main's mask; without the trying state
                        // here, temp would still show them possible, and FoundPoints would not
                        // move them to success.
                        foreach (var index in newIndicesAssumingSuccess)
                        {
                            mask.GetRefValue(index) = DistanceRaster.MaskTryingAssumingSuccess;
                        }

                        //update temp
                        temp.FoundPoints(newIndicesAssumingSuccess.ToList());
                        newIndicesAssumingSuccess.Clear();

                        sortedIndicesValid = false;
                    }

                    raster = temp!;
                }
                else
                {
                    applyFoundIndices();
                    raster = main;
                }

                // A rebuilt set makes any enumerator over the old one stale.
                if (!sortedIndicesValid)
                {
                    raster.UpdateSortedIndices(sortedIndices);

                    sortedIndicesValid = true;
                    sortedIndicesEnumerator = null;
                }

                if (sortedIndicesEnumerator == null
                    || sortedIndicesEnumeratorMinDist != minDist)
                {
                    sortedIndicesEnumerator = sortedIndices.EnumerateDownShuffled(minDist).GetEnumerator();
                    sortedIndicesEnumeratorMinDist = minDist;
                }

                while (sortedIndicesEnumerator.MoveNext())
                {
                    nextIndex = sortedIndicesEnumerator.Current;
                    // The enumerated cell may have been taken since the set was built, so only a
                    // cell that is still possible is marked, recorded in the lists and returned.
                    if (tryPossibleIndex(nextIndex, assumeSuccess))
                        return true;
                }

                nextIndex = default;
                return false;
            }
        }

        /// <summary>
        /// An assumed-success claim that works is already flooded in temp, so temp stays valid
        /// until main catches up through applyFoundIndices. A failure marks main's mask at once.
        /// </summary>
        public void SetIndexResult(Index2 index, bool worked)
        {
            lock (lockObject)
            {
                tryingIndicesAssumingSuccess.Remove(index);
                bool wasAssumingFailure = tryingIndicesAssumingFailure.Remove(index);
                newIndicesAssumingSuccess.Remove(index);

                if (worked)
                {
                    foundPointCount++;
                    newlyFoundIndices.Add(index);

                    //temp does not yet count this cell as found
                    if (wasAssumingFailure)
                        isTempValid = false;
                }
                else
                {
                    main.MarkTriedButFailed(index);

                    //in case we are assuming success, the temp needs to be updated
                    isTempValid = false;
                }
            }
        }

        /// <summary>
        /// Buffered successes are flooded into main only when main has file paths. A temporary main
        /// is disposed without them.
        /// </summary>
        public void Dispose()
        {
            lock (lockObject)
            {
                if (!main.IsTempRaster)
                    applyFoundIndices();

                main.Dispose();
                temp?.Dispose();
            }
        }

        /// <summary>
        /// Turns every failed cell in main, under either assumption, back into possible so it can
        /// be offered again. Temp is recopied before its next use.
        /// </summary>
        public void ResetFailed()
        {
            lock (lockObject)
            {
                var mask = main.MaskPixels.GetSpan(true);

                for (int y = 0; y < mask.Size.Y; y++)
                {
                    for (int x = 0; x < mask.Size.X; x++)
                    {
                        ref var maskRef = ref mask.GetRefValue(new Index2(x, y));

                        if (maskRef == DistanceRaster.MaskFailedAssumedSuccess
                            || maskRef == DistanceRaster.MaskFailedAssumedFailure)
                        {
                            maskRef = DistanceRaster.MaskPossible;
                        }
                    }
                }

                isTempValid = false;
            }
        }
    }
}
