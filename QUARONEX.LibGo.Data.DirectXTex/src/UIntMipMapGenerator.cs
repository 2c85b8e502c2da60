/*
 * Fills one mip level of an image with one 32-bit unsigned integer per pixel, using the larger
 * level passed as prevLevelImage. If the source halves exactly or has a one-pixel dimension, each
 * output is a 2x2 box mean. Otherwise each output is a bilinear blend at the output pixel's
 * centre, rounded to nearest. Rows go to Parallel.For with the base class's ParallelOptions once
 * the output height reaches UseParallelStartHeight.
 */
using DirectXTexNet;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    public class UIntMipMapGenerator : MipMapGenerator
    {
        public override void ComputeLevel(Image levelImage, Image prevLevelImage)
        {
            var level = levelImage.GetPinnedSpan2D<uint>();
            var prevLevel = prevLevelImage.GetPinnedSpan2D<uint>();
            if ((prevLevel.Size.X == level.Size.X * 2 && prevLevel.Size.Y == level.Size.Y * 2) ||
                (prevLevel.Size.X == 1 || prevLevel.Size.Y == 1))
            {
                // A one-pixel source dimension makes the step 0, so that dimension reads its only
                // row or column twice. For example, 4x1 down to 2x1 gives output x the mean of
                // columns 2x and 2x+1.
                int stepX = prevLevel.Size.X == 1 ? 0 : 1;
                int stepY = prevLevel.Size.Y == 1 ? 0 : 1;
                if (level.Size.Y >= UseParallelStartHeight)
                {
                    // Each iteration writes a different output row, and the source is only read.
                    Parallel.For(0, level.Size.Y, ParallelOptions, y =>
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref uint tr = ref prevLevel[2 * x, 2 * y];
                            ref uint tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref uint br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref uint bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            // The sum is taken in ulong arithmetic and the division by 4 truncates.
                            level[x, y] = (uint) (((ulong) tr + tl + br + bl) / 4);
                        }
                    });
                }
                else
                {
                    for (int y = 0; y < level.Size.Y; y++)
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref uint tr = ref prevLevel[2 * x, 2 * y];
                            ref uint tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref uint br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref uint bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            // Four values near 4294967295 would overflow a uint sum, so the sum is
                            // widened before dividing. For example, 5, 6, 6, 6 gives 23/4 = 5.
                            level[x, y] = (uint) (((ulong) tr + tl + br + bl) / 4);
                        }
                    }
                }
            }
            else
            {
                // Size ratios between source and output. For example, 10 rows down to 4 gives fY
                // 2.5 and oY 0.75.
                float fX = prevLevel.Size.X / (float) level.Size.X;
                float fY = prevLevel.Size.Y / (float) level.Size.Y;
                float oX = fX / 2 - 0.5f;
                float oY = fY / 2 - 0.5f;

                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, _y =>
                    {
                        // Row 0 with fY 2.5: faY is 0.75, aY is 1 and dY is 0.25, so source row 0
                        // gets weight 0.25 and row 1 gets 0.75.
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

                            // When the source is larger in both dimensions, faX and faY lie
                            // strictly between 0 and the last index, so these four indices stay
                            // inside it.
                            ref uint tl = ref prevLevel[aX - 1, aY - 1];
                            ref uint tr = ref prevLevel[aX, aY - 1];
                            ref uint dl = ref prevLevel[aX - 1, aY];
                            ref uint dr = ref prevLevel[aX, aY];

                            // The blend is done in float, which holds integers exactly only up to
                            // 16777216, so larger samples lose their low bits. The added 0.5 makes
                            // the cast round to nearest.
                            level[x, _y] = (uint) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr + 0.5f);
                        }
                    });
                }
                else
                {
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

                            ref uint tl = ref prevLevel[aX - 1, aY - 1];
                            ref uint tr = ref prevLevel[aX, aY - 1];
                            ref uint dl = ref prevLevel[aX - 1, aY];
                            ref uint dr = ref prevLevel[aX, aY];

                            level[x, _y] = (uint) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr + 0.5f);
                        }
                    }
                }
            }
        }
    }
}
