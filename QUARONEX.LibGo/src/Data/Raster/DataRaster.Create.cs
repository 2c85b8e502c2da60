using QUARONEX.LibGo.Helpers;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed partial class DataRaster<TPixelType, TBandData>
    {
        /// <summary>
        /// Fills bandArray with the bands of the reader. Bands the reader stores together in one
        /// block (its native CombinedChannelIndices) share one band data, each at its data index;
        /// every other band gets its own. hasData false starts the bands without reading.
        /// </summary>
        public DataRaster(IRasterReaderWriter<TPixelType> rasterReaderWriter, ThreadSafeCacheManager cacheManager,
            Band<TPixelType, TBandData>[] bandArray, bool hasData)
            : base(rasterReaderWriter, cacheManager, bandArray)
        {
            bands = bandArray;
            bandDatas = new TBandData[bandArray.Length];
            var combined = rasterReaderWriter.NativeBlockSetup?.CombinedChannelIndices ?? default;
            for (int i = 0; i < bandArray.Length; i++)
            {
                if (bands[i] != null)
                    continue;
                if (!combined.IsDefaultOrEmpty && combined.Any(p => p.BandIndex == i))
                {
                    var bandData = BandDataCreator.Create(this, hasData, i);
                    foreach (var pair in combined)
                    {
                        bandDatas[pair.BandIndex] = bandData;
                        bands[pair.BandIndex] = new Band<TPixelType, TBandData>(this, pair.BandIndex, pair.DataIndex, bandData);
                    }
                }
                else
                {
                    bandDatas[i] = BandDataCreator.Create(this, hasData, i);
                    bands[i] = new Band<TPixelType, TBandData>(this, i, 0, bandDatas[i]);
                }
            }
            trackInstance();
        }
    }
}
