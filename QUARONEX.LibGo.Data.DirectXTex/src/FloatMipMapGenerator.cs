/*
 * Fills one mip level of an image with one float per pixel, using the larger level passed as
 * prevLevelImage. If the source halves exactly, or is one pixel wide or high, each output is the
 * plain mean of a 2x2 block. Other ratios give a bilinear blend of four source pixels around the
 * output pixel's centre. Unlike the integer generators, results are stored as computed, with no
 * truncation or rounding.
 */
using DirectXTexNet;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    public class FloatMipMapGenerator : MipMapGenerator
    {
        public override void ComputeLevel(Image levelImage, Image prevLevelImage)
        {
            var level = levelImage.GetPinnedSpan2D<float>();
            var prevLevel = prevLevelImage.GetPinnedSpan2D<float>();
            if ((prevLevel.Size.X == level.Size.X * 2 && prevLevel.Size.Y == level.Size.Y * 2) ||
                (prevLevel.Size.X == 1 || prevLevel.Size.Y == 1))
            {
                // With a one-pixel source dimension the step is 0, so the same sample is read
                // twice in that direction and the mean still divides by 4. For example, a 2x1
                // source holding 1.0 and 3.0 gives (1+3+1+3)/4 = 2.0.
                int stepX = prevLevel.Size.X == 1 ? 0 : 1;
                int stepY = prevLevel.Size.Y == 1 ? 0 : 1;
                // Rows run in parallel once the output has UseParallelStartHeight rows, and each
                // iteration writes a different row.
                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, y =>
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref float tr = ref prevLevel[2 * x, 2 * y];
                            ref float tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref float br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref float bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            // Float division keeps the exact mean: 1, 2, 2, 2 gives 1.75 rather
                            // than 1.
                            level[x, y] = (tr + tl + br + bl) / 4;
                        }
                    });
                }
                else
                {
                    for (int y = 0; y < level.Size.Y; y++)
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref float tr = ref prevLevel[2 * x, 2 * y];
                            ref float tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref float br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref float bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            level[x, y] = (tr + tl + br + bl) / 4;
                        }
                    }
                }
            }
            else
            {
                float fX = prevLevel.Size.X / (float) level.Size.X;
                float fY = prevLevel.Size.Y / (float) level.Size.Y;
                // The offset places the centre of output pixel x at source coordinate
                // (x+0.5)*fX-0.5, so pixel centres line up rather than pixel corners.
                float oX = fX / 2 - 0.5f;
                float oY = fY / 2 - 0.5f;

                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, _y =>
                    {
                        float faY = _y * fY + oY;
                        // For faY above -1, adding 1 before the truncating cast yields
                        // floor(faY)+1, so rows aY-1 and aY bracket faY.
                        int aY = (int) (faY + 1);

                        float dY = aY - faY;
                        float dY1 = 1f - dY;

                        for (int x = 0; x < level.Size.X; x++)
                        {
                            float faX = x * fX + oX;
                            int aX = (int) (faX + 1);

                            // dX is the weight of column aX-1 and dX1 the weight of column aX, so
                            // the nearer column gets the larger share. For example, faX 2.2 gives
                            // aX 3, with 0.8 on column 2 and 0.2 on column 3.
                            float dX = aX - faX;
                            float dX1 = 1f - dX;

                            ref float tl = ref prevLevel[aX - 1, aY - 1];
                            ref float tr = ref prevLevel[aX, aY - 1];
                            ref float dl = ref prevLevel[aX - 1, aY];
                            ref float dr = ref prevLevel[aX, aY];

                            // With weights summing to 1, the unrounded result lies between the
                            // smallest and largest of the four samples.
                            level[x, _y] = dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr;
                        }
                    });
                }
                else
                {
                    // Single-threaded path for outputs below the row threshold, with the same
                    // arithmetic.
                    for (int _y = 0; _y < level.Size.Y; _y++)
                    {
                        float faY = _y * fY + oY;
                        int aY = (int) (faY + 1);

                        float dY = aY - faY;
                        float dY1 = 1f - dY;

                        for (int x = 0; x < level.Size.X; x++)
                        {
                            float faX = x * fX + oX;
                            int aX = (int) (faX + 1);

                            float dX = aX - faX;
                            float dX1 = 1f - dX;

                            ref float tl = ref prevLevel[aX - 1, aY - 1];
                            ref float tr = ref prevLevel[aX, aY - 1];
                            ref float dl = ref prevLevel[aX - 1, aY];
                            ref float dr = ref prevLevel[aX, aY];

                            level[x, _y] = dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr;
                        }
                    }
                }
            }
        }
    }
}
