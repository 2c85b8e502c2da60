using QUARONEX.LibGo.Data.Raster;
using System;
using System.Threading;

namespace QUARONEX.LibGo.Helpers.PinnedSpan
{
    /// <summary>
    /// Requirements:
    ///
    /// - SimpleRasterBandMemoryReleaser and BlockData share the same data while this
    ///   object lives.
    /// - If the BlockData data gets removed from the cache, then
    ///   SimpleRasterBandMemoryReleaser no longer uses this data and may not write it after
    ///   disposation.
    /// - Accessing the Data outside the using block compiler errors.
    /// </summary>
    public sealed class SimpleRasterBandMemoryReleaser<TPixelType, TBandData> : PinnedManagedArray<TPixelType>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        private Band<TPixelType, TBandData> band;
        private BlockData<TPixelType> blockData;
        private bool edited;

        /// <summary>
        /// The base class takes the first block's array. Fetching the block again gives the same
        /// data, since Simple bands hold a single block.
        /// </summary>
        public SimpleRasterBandMemoryReleaser(Band<TPixelType, TBandData> band, bool setEditedOnDispose)
            : base(band.GetBlock(0, 0).InternalData)
        {
            if (band.BandDataMode != BandDataMode.Simple)
                throw new Exception("SimpleRasterBandMemoryReleaser can only be created for simple band data type");
            this.band = band;
            blockData = band.GetBlock(0, 0);
            edited = setEditedOnDispose;
        }

        public void SetEdited()
        {
            edited = true;
        }

        /// <summary>
        /// Releases the base class first. A write-back happens only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // ATOMIC ACCESS!
                Band<TPixelType, TBandData> dependant = Interlocked.Exchange(ref band, null);
                if (dependant is object)
                {
                    if (edited)
                    {
                        blockData.SetEdited();
                        dependant.AcceptBlockChanges(blockData);
                    }
                    blockData = null;
                }
            }
        }
    }
}
