/*
 * Grayscale dilation and erosion of one image row over a square window, repeating border pixels by
 * clamping coordinates. The same routines drive the host benchmark and give the device kernels
 * their names.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public static unsafe class MorphOpKernels
    {
        public static void dilate(IndexStartEnd xRange, int y, byte* inData, int width, int height, int size, byte* outData)
        {
            for (int x = xRange.Start; x <= xRange.End; ++x)
            {
                byte maxValue = 0;
                // The window spans 2*size+1 pixels on each axis, e.g. 43 by 43 = 1849 reads per
                // output pixel for size 21.
                for (int offsetX = -size; offsetX <= size; ++offsetX)
                {
                    for (int offsetY = -size; offsetY <= size; ++offsetY)
                    {
                        // Clamping repeats edge pixels, so a window reaching x = -5 reads column 0
                        // instead.
                        maxValue = KernelHelpers.max(maxValue, inData[KernelHelpers.clamp(x + offsetX, 0, width - 1) + KernelHelpers.clamp(y + offsetY, 0, height - 1) * width]);
                    }
                }

                outData[x + y * width] = maxValue;
            }
        }

        public static void erode(IndexStartEnd xRange, int y, byte* inData, int width, int height, int size, byte* outData)
        {
            for (int x = xRange.Start; x <= xRange.End; ++x)
            {
                // 255 is the largest byte value, so each pixel in the window can only lower or
                // keep it.
                byte minValue = 255;
                for (int offsetX = -size; offsetX <= size; ++offsetX)
                {
                    for (int offsetY = -size; offsetY <= size; ++offsetY)
                    {
                        minValue = KernelHelpers.min(minValue, inData[KernelHelpers.clamp(x + offsetX, 0, width - 1) + KernelHelpers.clamp(y + offsetY, 0, height - 1) * width]);
                    }
                }

                outData[x + y * width] = minValue;
            }
        }
    }
}
