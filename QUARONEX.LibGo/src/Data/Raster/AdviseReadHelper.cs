/*
 * Gathers the tiled blocks that cover a set of index extents for one band, keeping blocks already
 * in the cache and listing those that still need loading. CheckForMissingTiles must run first,
 * because it creates both lists that MissingTileCount, EnumerateIndexExtentsOfMissingTiles and
 * ReadMissingTiles read. ReadMissingTiles then loads the listed blocks in parallel into the same
 * found list. Dispose releases every block gathered by either step.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.Raster
{
    public class AdviseReadHelper<TPixelType, TBandData> : IAdviseReadHelper, IDisposable
        where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        public readonly BaseTiledBandDataClass<TPixelType, TBandData> DataClass;
        /// <summary>
        /// Blocks held by this helper. The parallel loader also writes to it, so those writes go
        /// through lockObject, and Dispose sets it to null.
        /// </summary>
        private List<BlockPixels<TPixelType>> foundTiles;
        private List<Index2> missingTiles;

        public int MissingTileCount => missingTiles.Count;

        private readonly object lockObject = new object();

        public AdviseReadHelper(BaseTiledBandDataClass<TPixelType, TBandData> dataClass)
        {
            this.DataClass = dataClass;
        }

        public void CheckForMissingTiles(List<IndexExtent> indexExtents)
        {
            foundTiles = new List<BlockPixels<TPixelType>>();
            missingTiles = new List<Index2>();

            // Only the first band's data index is used for every block lookup, both here and in
            // ReadMissingTiles.
            int dataIndex = DataClass.BandIndices[0].DataIndex;

            // Skips block indices repeated across overlapping extents. For relevant ranges
            // (0,0)-(1,1) and (1,1)-(2,2), block (1,1) is looked up once, so seven distinct blocks
            // are checked rather than eight.
            UniqueList<Index2> checkedTiles = new UniqueList<Index2>();

            foreach (IndexExtent extent in indexExtents)
            {
                IndexExtent relevantExtent = DataClass.GetRelevantBlockIndexExtent(extent);

                if (!relevantExtent.isEmpty)
                {
                    for (int by = relevantExtent.Start.Y; by <= relevantExtent.End.Y; by++)
                    {
                        for (int bx = relevantExtent.Start.X; bx <= relevantExtent.End.X; bx++)
                        {
                            Index2 bindex = new Index2(bx, by);

                            if (!checkedTiles.Contains(bindex))
                            {
                                checkedTiles.Add(bindex);

                                BlockPixels<TPixelType> blockPixels = DataClass.GetBlockPixelsIfCached(bindex, dataIndex, out bool failed);

                                if (blockPixels != null)
                                {
                                    foundTiles.Add(blockPixels);
                                }
                                else
                                {
                                    // An uncached block goes on the missing list only when the out
                                    // flag is set; otherwise it ends up in neither list.
                                    if (failed)
                                    {
                                        missingTiles.Add(bindex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public IEnumerable<IndexExtent> EnumerateIndexExtentsOfMissingTiles()
        {
            foreach (Index2 bindex in missingTiles)
            {
                yield return DataClass.GetIndexExtentOfBlock(bindex);
            }
        }

        public void ReadMissingTiles(ProcessInfo processInfo)
        {
            int firstDataBandIndex = DataClass.BandIndices[0].DataIndex;

            // Loads run concurrently, and List is not thread-safe, so each Add is made under the
            // lock.
            Parallel.ForEach(missingTiles, processInfo.CreateParallelOptions(), bindex =>
            {
                BlockPixels<TPixelType> blockPixels= DataClass.GetBlockPixels(bindex, firstDataBandIndex);

                lock (lockObject)
                {
                    foundTiles.Add(blockPixels);
                }
            }
            );
        }

        public void Dispose()
        {
            List<BlockPixels<TPixelType>> createdTiles;

            // Swapping the list out under the lock means a second Dispose finds null and disposes
            // nothing.
            lock (lockObject)
            {
                createdTiles = foundTiles;
                foundTiles = null;
            }

            if (createdTiles != null)
            {
                foreach (BlockPixels<TPixelType> blockPixels in createdTiles)
                {
                    blockPixels.Dispose();
                }
            }
        }
    }
}
