using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening
{
    public static partial class PanSharpeningHelpers
    {
        /// <summary>
        /// The 23-coefficient polynomial interpolation kernel for one doubling, from the centre
        /// outwards (the other half is its mirror); it sums to 2, the gain a zero insertion needs.
        /// </summary>
        private static readonly float[] poly23HalfKernel =
        {
            1f, 0.61066818237f, 0f, -0.145397186478f, 0f, 0.043619155884f, 0f, -0.010385513306f, 0f, 0.001615524292f, 0f, -0.000120162964f
        };

        /// <summary>
        /// True for the PXT/CXT pixel pattern: the ms cell is a power-of-two multiple (the step) of
        /// the pan cell on both axes and the centre of ms pixel (0,0) lies on the centre of pan
        /// pixel (step / 2, step / 2), so ms pixel i covers pan pixel i * step + step / 2. The
        /// ratio is the ms to pan cell size ratio in X, given also when the pattern does not fit.
        /// </summary>
        public static bool IsSpecialPattern(RasterInformation ms, RasterInformation pan, out float panToMsRatio, out int panToMsStep)
        {
            panToMsRatio = (float)(ms.CellSize.X / pan.CellSize.X);
            panToMsStep = (int)Math.Round(panToMsRatio);
            if (panToMsStep < 2 || !BitOperations.IsPow2(panToMsStep)
                || Math.Abs(ms.CellSize.X - panToMsStep * pan.CellSize.X) > 0.01 * pan.CellSize.X
                || Math.Abs(ms.CellSize.Y - panToMsStep * pan.CellSize.Y) > 0.01 * pan.CellSize.Y)
            {
                return false;
            }
            return Math.Abs(ms.PixelToMapX(0) - pan.PixelToMapX(panToMsStep / 2)) < 0.01 * pan.CellSize.X
                && Math.Abs(ms.PixelToMapY(0) - pan.PixelToMapY(panToMsStep / 2)) < 0.01 * pan.CellSize.Y;
        }

        /// <summary>
        /// Upscales the ms bands of a special pattern (see <see cref="IsSpecialPattern"/>) onto the pan
        /// grid: per doubling, the pixels are spread onto a grid of twice the size (first to the odd,
        /// then to the even positions) and the gaps are filled by the 23-coefficient kernel, rows then
        /// columns. Nodata pixels take no part; a pixel with too little valid weight stays nodata
        /// (float.MinValue, as the output's nodata).
        /// </summary>
        public static DataRaster<float, TBandData> UpscaleImageSpecial<TBandData>(ProcessInfo processInfo,
            DataRaster<float, TBandData> orig, RasterInformation targetInfo, bool needsStats)
            where TBandData : struct, IBandData<float>
        {
            IsSpecialPattern(orig, targetInfo, out _, out int step);

            var newInformation = new RasterInformation(targetInfo.Width, targetInfo.Height, RasterPixelType.PT_FLOAT,
                float.MinValue, orig.BandCount, targetInfo.Origin, targetInfo.CellSize, targetInfo.SpatRef);
            var newRaster = RasterCreator.CreateRaster<float, TBandData>(null, newInformation);
            if (needsStats)
            {
                newRaster.EnableComputeBlockStatsWhenUnloadingBlock();
            }

            float noData = (float)orig.DoubleNoDataValue;
            using var origPixels = orig.GetPixels();
            using var newPixels = newRaster.GetPixels();
            for (int b = 0; b < orig.BandCount; b++)
            {
                processInfo.ThrowIfCancellationRequested();
                int width = orig.Width;
                int height = orig.Height;
                // value times weight and weight; the weight is 1 for valid and 0 for nodata pixels
                var values = new float[width * height];
                var weights = new float[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        float v = origPixels[b][x, y];
                        if (v != noData)
                        {
                            values[y * width + x] = v;
                            weights[y * width + x] = 1f;
                        }
                    }
                }

                for (int level = 0; (1 << level) < step; level++)
                {
                    int phase = level == 0 ? 1 : 0;
                    values = doubleWithPoly23(values, width, height, phase);
                    weights = doubleWithPoly23(weights, width, height, phase);
                    width *= 2;
                    height *= 2;
                }

                for (int y = 0; y < newRaster.Height; y++)
                {
                    for (int x = 0; x < newRaster.Width; x++)
                    {
                        float result = float.MinValue;
                        if (x < width && y < height && weights[y * width + x] > 0.5f)
                        {
                            result = values[y * width + x] / weights[y * width + x];
                        }
                        newPixels[b][x, y] = result;
                    }
                }
            }

            return newRaster;
        }

        /// <summary>
        /// Spreads the image onto a grid of twice the size (pixel i to 2 * i + phase) and filters
        /// rows and then columns with the 23-coefficient kernel.
        /// </summary>
        private static float[] doubleWithPoly23(float[] image, int width, int height, int phase)
        {
            int newWidth = 2 * width;
            int newHeight = 2 * height;
            int radius = poly23HalfKernel.Length - 1;
            // rows: only the rows that hold pixels are filtered
            var rowFiltered = new float[newWidth * newHeight];
            for (int y = 0; y < height; y++)
            {
                int newY = 2 * y + phase;
                for (int x = 0; x < newWidth; x++)
                {
                    float sum = 0f;
                    for (int k = -radius; k <= radius; k++)
                    {
                        int source = x + k - phase;
                        // only even offsets from the spread pixels hold values
                        if (source >= 0 && source < newWidth && (source & 1) == 0)
                        {
                            sum += poly23HalfKernel[Math.Abs(k)] * image[y * width + source / 2];
                        }
                    }
                    rowFiltered[newY * newWidth + x] = sum;
                }
            }
            var result = new float[newWidth * newHeight];
            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    float sum = 0f;
                    for (int k = -radius; k <= radius; k++)
                    {
                        int sourceY = y + k;
                        if (sourceY >= 0 && sourceY < newHeight && ((sourceY - phase) & 1) == 0)
                        {
                            sum += poly23HalfKernel[Math.Abs(k)] * rowFiltered[sourceY * newWidth + x];
                        }
                    }
                    result[y * newWidth + x] = sum;
                }
            }
            return result;
        }
    }
}
