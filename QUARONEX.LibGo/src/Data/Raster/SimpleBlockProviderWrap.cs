/*
 * Struct wrapper that lets a SimpleBlockProvider serve as the struct block-provider type argument.
 * Create builds a new provider and wraps it, and never reads this instance's provider, so it can
 * be called on a default value. Every member except CanRemoveBlock forwards to the wrapped
 * provider, and CanRemoveBlock ignores the block it is given.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct SimpleBlockProviderWrap<TPixelType, TBandData> : IBlockProvider<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>>
        where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        private readonly SimpleBlockProvider<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> provider;

        public IBlockProvider<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> Create(
            CachedBandDataClass<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> band,
            bool hasData, bool isNewRaster, BandBlockStats? bandBlockStats, bool checkIfOrigBlockHasData, IBand origBand, int blockCntW, int blockCntH)
        {
            return new SimpleBlockProviderWrap<TPixelType, TBandData>(new SimpleBlockProvider<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>>(band, hasData, isNewRaster, bandBlockStats, checkIfOrigBlockHasData, origBand, blockCntW, blockCntH));
        }
        private SimpleBlockProviderWrap(SimpleBlockProvider<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> provider)
        {
            this.provider = provider;
        }

        public CachedDataBlock<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> this[int bx, int by] => provider[bx, by];
        public bool BlockHasData(int bx, int by) => provider.BlockHasData(bx, by);
        public BandBlockStats? GetBlockStats() => provider.GetBlockStats();
        public void InvalidateBlockStats() => provider.InvalidateBlockStats();
        public long GetCachedBytes() => provider.GetCachedBytes();
        public void FlushCache() => provider.FlushCache();
        public void ClearCache(bool saveChanges) => provider.ClearCache(saveChanges);
        /// <summary>
        /// Unlike the other members, this one does not call the provider; the block is not passed
        /// on anywhere.
        /// </summary>
        public void CanRemoveBlock(CachedDataBlock<TPixelType, TBandData, SimpleBlockProviderWrap<TPixelType, TBandData>> block) { }
    }
}
