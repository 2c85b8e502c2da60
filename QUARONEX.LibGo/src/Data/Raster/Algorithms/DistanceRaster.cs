/*
 * Keeps two single-band rasters of the same size and extent: a byte mask holding each cell's state
 * in a try, succeed or fail cycle, and an int grid holding each cell's step distance to the
 * nearest found point. FoundPoints moves trying cells to a success state and floods distances
 * outward from them. UpdateSortedIndices then collects the still-possible cells keyed by those
 * distances. Every method reads and writes through the pixel accessors taken in the constructor.
 */
#nullable enable

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public class DistanceRaster : IDisposable
    {
        /// <summary>
        /// Trying, failed and success states each have two variants that keep the assumption made
        /// when the cell was claimed. UpdateSortedIndices picks up only MaskPossible cells.
        /// </summary>
        public const byte MaskNotPossible = 0;
        public const byte MaskPossible = 1;
        public const byte MaskTryingAssumingSuccess = 2;
        public const byte MaskTryingAssumingFailure = 3;
        public const byte MaskFailedAssumedSuccess = 4;
        public const byte MaskFailedAssumedFailure = 5;
        public const byte MaskSuccessAssumedSuccess = 6;
        public const byte MaskSuccessAssumedFailure = 7;

        public readonly bool IsTempRaster;

        private readonly DataRaster<byte, SimpleBandData<byte>> maskRaster;
        private readonly DataRaster<int, SimpleBandData<int>> distRaster;

        public Band<byte, SimpleBandData<byte>> MaskBand => maskRaster[0];
        public RasterInformation RasterInfo => maskRaster;

        private readonly BlockPixels<byte> maskPixels;
        private readonly BlockPixels<int> distPixels;

        public BlockPixels<byte> MaskPixels => maskPixels;
        public BlockPixels<int> DistPixels => distPixels;

        public DistanceRaster(int width, int height, Extent extent, ISpatRef spatRef, string? maskFilePath = null, string? distFilePath = null)
        {
            IsTempRaster = string.IsNullOrEmpty(maskFilePath) && string.IsNullOrEmpty(distFilePath);
            maskRaster = RasterCreator.CreateRaster<byte, SimpleBandData<byte>>(maskFilePath, new RasterInformation(
                width, height, RasterPixelType.PT_UCHAR, assumedMaxValue: 0, 1, extent, spatRef), RasterCreationOptions.Optimal);
            distRaster = RasterCreator.CreateRaster<int, SimpleBandData<int>>(distFilePath, new RasterInformation(
                width, height, RasterPixelType.PT_LONG, assumedMaxValue: width + height, 1, extent, spatRef), RasterCreationOptions.Optimal);

            maskPixels = maskRaster[0].GetSingleBlockPixels();
            distPixels = distRaster[0].GetSingleBlockPixels();
        }

        /// <summary>
        /// Breadth-first flood: each cell in the current ring whose stored distance exceeds dist
        /// takes dist and queues its neighbours for the next ring at dist + 1. A cell already
        /// holding an equal or smaller value stops the wave there, so a duplicate costs only a
        /// lookup. For example, input (5,5) with dist 0 writes 0 there, then 1 at its four
        /// neighbours, then 2 one step further, until a ring changes nothing. The input is copied,
        /// so the caller's list is left untouched.
        /// </summary>
        public void UpdateDistances(List<Index2> input, int dist)
        {
            var indexExtent = distPixels.GetIndexExtent();
            var curList = input.ToList();
            var nextList = new List<Index2>();
            while (curList.Count > 0)
            {
                foreach (var p in curList)
                {
                    ref var distRef = ref distPixels.GetRefValue(p);

                    if (dist < distRef)
                    {
                        distRef = dist;
                        AddNeighbourIndices(ref indexExtent, p, nextList);
                    }
                }

                curList.Clear();

                // Reuses the cleared list as the buffer for the next ring, so no list is allocated
                // per ring.
                MiscHelpers.Swap(ref curList, ref nextList);
                dist++;
            }
        }

        /// <summary>
        /// End is inclusive, so a cell on the last column or row gets no neighbour beyond it.
        /// </summary>
        public static void AddNeighbourIndices(ref IndexExtent indexExtent, Index2 index, List<Index2> list)
        {
            if (index.X > indexExtent.Start.X)
                list.Add(new Index2(index.X - 1, index.Y));

            if (index.X < indexExtent.End.X)
                list.Add(new Index2(index.X + 1, index.Y));

            if (index.Y > indexExtent.Start.Y)
                list.Add(new Index2(index.X, index.Y - 1));

            if (index.Y < indexExtent.End.Y)
                list.Add(new Index2(index.X, index.Y + 1));
        }

        /// <summary>
        /// Rebuilds the set from scratch, keyed by current distance. Cells in any trying, failed or
        /// success state are left out.
        /// </summary>
        public void UpdateSortedIndices(SortedIndices sortedIndices)
        {
            sortedIndices.Clear();

            var extent = distPixels.GetIndexExtent();

            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                for (int x = extent.Start.X; x <= extent.End.X; x++)
                {
                    var index = new Index2(x, y);

                    if (maskPixels[index] == MaskPossible)
                        sortedIndices.Add(index, distPixels[index]);
                }
            }
        }

        public void FoundPoint(Index2 index)
        {
            FoundPoints(new List<Index2>(1) { index });
        }

        /// <summary>
        /// Trying cells move to the success variant that matches their assumption. Cells in any
        /// other state keep their mask but still become distance sources at 0.
        /// </summary>
        public void FoundPoints(List<Index2> indices)
        {
            foreach (var index in indices)
            {
                ref byte maskRef = ref maskPixels.GetRefValue(index);


                if (maskRef == MaskTryingAssumingSuccess)
                {
                    maskRef = MaskSuccessAssumedSuccess;
                }
                else if (maskRef == MaskTryingAssumingFailure)
                {
                    maskRef = MaskSuccessAssumedFailure;
                }
            }

            UpdateDistances(indices, 0);
        }

        /// <summary>
        /// Only trying cells change; any other state is left as it is.
        /// </summary>
        public void MarkTriedButFailed(Index2 index)
        {
            ref byte maskRef = ref maskPixels.GetRefValue(index);

            if (maskRef == MaskTryingAssumingSuccess)
            {
                maskRef = MaskFailedAssumedSuccess;
            }
            else if (maskRef == MaskTryingAssumingFailure)
            {
                maskRef = MaskFailedAssumedFailure;
            }
        }

        public void Dispose()
        {
            maskPixels.Dispose();
            distPixels.Dispose();

            //only dispose of the rasters, because they manage the blocks
            maskRaster.Dispose();
            distRaster.Dispose();
        }
    }
}
