/*
 * Fills one mip level of an image with one 16-bit unsigned integer per pixel, reading
 * prevLevelImage and writing every pixel of levelImage. A source that halves exactly in both
 * dimensions, or is one pixel wide or high, is reduced by a truncated 2x2 mean. Any other ratio
 * uses a bilinear blend rounded to nearest. Rows run through Parallel.For when the output is at
 * least UseParallelStartHeight rows high, and in plain loops otherwise.
 */
using DirectXTexNet;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    public class UShortMipMapGenerator : MipMapGenerator
    {
        public override void ComputeLevel(Image levelImage, Image prevLevelImage)
        {
            var level = levelImage.GetPinnedSpan2D<ushort>();
            var prevLevel = prevLevelImage.GetPinnedSpan2D<ushort>();
            if ((prevLevel.Size.X == level.Size.X * 2 && prevLevel.Size.Y == level.Size.Y * 2) ||
                (prevLevel.Size.X == 1 || prevLevel.Size.Y == 1))
            {
                // Step 0 for a one-pixel dimension keeps the reads at index 0 there. For example,
                // a 1x2 source holding 100 and 200 yields (100+100+200+200)/4 = 150.
                int stepX = prevLevel.Size.X == 1 ? 0 : 1;
                int stepY = prevLevel.Size.Y == 1 ? 0 : 1;
                // The parallel split is by output row, so no two iterations write the same pixel.
                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, y =>
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref ushort tr = ref prevLevel[2 * x, 2 * y];
                            ref ushort tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref ushort br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref ushort bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            // Adding ushort values promotes them to int, so the sum of four is at
                            // most 262140 and cannot overflow. The division truncates.
                            level[x, y] = (ushort) ((tr + tl + br + bl) / 4);
                        }
                    });
                }
                else
                {
                    for (int y = 0; y < level.Size.Y; y++)
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref ushort tr = ref prevLevel[2 * x, 2 * y];
                            ref ushort tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref ushort br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref ushort bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            level[x, y] = (ushort) ((tr + tl + br + bl) / 4);
                        }
                    }
                }
            }
            else
            {
                // fX and fY are how many source pixels each output pixel covers, and oX and oY
                // align output pixel centres with source pixel centres. For example, 7 down to 3
                // gives fX 7/3 and oX about 0.667.
                float fX = prevLevel.Size.X / (float) level.Size.X;
                float fY = prevLevel.Size.Y / (float) level.Size.Y;
                float oX = fX / 2 - 0.5f;
                float oY = fY / 2 - 0.5f;

                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, _y =>
                    {
                        // Computed once per row: aY-1 and aY are the source rows around faY,
                        // weighted dY and dY1. A faY sitting exactly on a row, such as 2.0, gives
                        // aY 3 and full weight to row 2.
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

                            // tl and tr come from row aY-1 and dl and dr from row aY; tl and dl
                            // come from column aX-1.
                            ref ushort tl = ref prevLevel[aX - 1, aY - 1];
                            ref ushort tr = ref prevLevel[aX, aY - 1];
                            ref ushort dl = ref prevLevel[aX - 1, aY];
                            ref ushort dr = ref prevLevel[aX, aY];

                            // Every 16-bit value is exact in float and the weights sum to 1, so
                            // the result stays within 0 to 65535, and the 0.5 makes the truncating
                            // cast round to nearest.
                            level[x, _y] = (ushort) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr +
                                                     0.5f);
                        }
                    });
                }
                else
                {
                    // Serial version for outputs below the row threshold, with identical per-pixel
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

                            ref ushort tl = ref prevLevel[aX - 1, aY - 1];
                            ref ushort tr = ref prevLevel[aX, aY - 1];
                            ref ushort dl = ref prevLevel[aX - 1, aY];
                            ref ushort dr = ref prevLevel[aX, aY];

                            level[x, _y] = (ushort) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr +
                                                     0.5f);
                        }
                    }
                }
            }
        }
    }
}
