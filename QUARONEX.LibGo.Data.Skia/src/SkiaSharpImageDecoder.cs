/*
 * Holds the layout of decoded pixel data: the number of data bands, the bytes per band and the
 * Skia color type. It also builds a band index table that maps each index to itself, except under
 * Bgra8888, where bands 0 and 2 swap. With Bgra8888, bandCount must be at least 3, or the swap
 * throws IndexOutOfRangeException.
 */
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Skia
{
    public partial class SkiaSharpImageDecoder : Helpers.IImageDecoder
    {
        public readonly int DataBandCount;
        public readonly int BytesPerPixelPerBand;
        public readonly SKColorType ColorType;

        public int BandCount => bandMapping.Length;

        private readonly int[] bandMapping;

        public int GetBandMapping(int bandIndex) => bandMapping[bandIndex];

        public SkiaSharpImageDecoder(int bandCount, int dataBandCount, int bytesPerPixelPerBand, SKColorType colorType)
        {
            this.DataBandCount = dataBandCount;
            this.BytesPerPixelPerBand = bytesPerPixelPerBand;
            this.ColorType = colorType;

            bandMapping = new int[bandCount];
            
            for (int i = 0; i < bandMapping.Length; i++)
            {
                bandMapping[i] = i;
            }

            // BGRA8888 mapping, swap R and B...
            if (ColorType == SKColorType.Bgra8888)
            {
                // Example: bandCount 4 gives the mapping {2, 1, 0, 3}, so GetBandMapping(0)
                // returns 2.
                bandMapping[0] = 2;
                bandMapping[2] = 0;
            }
        }
    }
}
