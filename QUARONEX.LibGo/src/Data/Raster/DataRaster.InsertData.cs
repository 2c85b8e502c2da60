/*
 * Copies pixel data from another raster into this one, band by band. Both methods turn the
 * optional bandMapping into a RasterBandMapping; when it is null, the default mapping for this
 * raster's band count is used. For each mapped target band, they pass the chosen source band to
 * that target band's own insert. That insert does the actual copy, using the same start, extent,
 * NoData and write-request arguments. The generic method converts pixels with the converter at the
 * target band's index, while the same-pixel-type method copies without conversion.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed partial class DataRaster<TPixelType, TBandData>
    {
        /// <summary>
        /// bandMapping[i] names the source band inserted into band i (null: same index); each band
        /// converts with its own converter.
        /// </summary>
        public void InsertData<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, TConverter[] converters,
            DataRaster<TSourcePixelType, TSourceBandData> source, int[] bandMapping, bool insertNoData, Index2 targetStart,
            IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
            where TSourcePixelType : unmanaged, IBinaryNumber<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            var mapping = new RasterBandMapping(bandMapping ?? RasterHelpers.GetDefaultMapping(this.BandCount), true);
            // Only target bands that the mapping lists receive data. Because converters is indexed
            // by target band, it needs an entry at each such index.
            foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                bands[targetBandIndex].InsertData(processInfo, converters[targetBandIndex], source[mapping.GetSourceBandIndex(targetBandIndex)],
                    insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
        }

        public void InsertDataSamePixelType<TSourceBandData>(ProcessInfo processInfo, DataRaster<TPixelType, TSourceBandData> source,
            int[] bandMapping, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
            where TSourceBandData : struct, IBandData<TPixelType>
        {
            var mapping = new RasterBandMapping(bandMapping ?? RasterHelpers.GetDefaultMapping(this.BandCount), true);
            foreach (int targetBandIndex in mapping.MappedTargetBandIndices)
                bands[targetBandIndex].InsertDataSamePixelType(processInfo, source[mapping.GetSourceBandIndex(targetBandIndex)],
                    insertNoData, targetStart, sourceIndexExtent, requestImmediateWrite);
        }
    }
}
