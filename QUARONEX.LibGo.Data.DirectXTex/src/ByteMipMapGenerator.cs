/*
 * Fills one mip level of an image with one byte per pixel, reading the larger level passed as
 * prevLevelImage and writing every pixel of levelImage. If the source halves exactly or is one
 * pixel wide or high, each output is the truncated mean of a 2x2 block. Otherwise each output is a
 * rounded bilinear blend around the output pixel's centre. Rows run under Parallel.For from
 * UseParallelStartHeight output rows upward.
 */
using DirectXTexNet;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    public class ByteMipMapGenerator : MipMapGenerator
    {
        public override void ComputeLevel(Image levelImage, Image prevLevelImage)
        {
            var level = levelImage.GetPinnedSpan2D<byte>();
            var prevLevel = prevLevelImage.GetPinnedSpan2D<byte>();
            if ((prevLevel.Size.X == level.Size.X * 2 && prevLevel.Size.Y == level.Size.Y * 2) ||
                (prevLevel.Size.X == 1 || prevLevel.Size.Y == 1))
            {
                int stepX = prevLevel.Size.X == 1 ? 0 : 1;
                int stepY = prevLevel.Size.Y == 1 ? 0 : 1;
                // Each parallel iteration owns one output row and only reads the source, so the
                // rows need no locking.
                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, y =>
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref byte tr = ref prevLevel[2 * x, 2 * y];
                            ref byte tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref byte br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref byte bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            // The int sum of four bytes is at most 1020. Dividing by 4 truncates,
                            // so 1, 2, 2, 2 gives 7/4 = 1.
                            level[x, y] = (byte) ((tr + tl + br + bl) / 4);
                        }
                    });
                }
                else
                {
                    for (int y = 0; y < level.Size.Y; y++)
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref byte tr = ref prevLevel[2 * x, 2 * y];
                            ref byte tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref byte br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref byte bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            level[x, y] = (byte) ((tr + tl + br + bl) / 4);
                        }
                    }
                }
            }
            else
            {
                // fX and fY are source-to-output size ratios. For example, width 3 down to 2 gives
                // fX 1.5 and offset oX 0.25.
                float fX = prevLevel.Size.X / (float) level.Size.X;
                float fY = prevLevel.Size.Y / (float) level.Size.Y;
                float oX = fX / 2 - 0.5f;
                float oY = fY / 2 - 0.5f;

                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, _y =>
                    {
                        // faY and its weights depend only on the row, so they are worked out once
                        // per row. dY is the share given to row aY-1, and dY1 the share given to
                        // row aY.
                        float faY = _y * fY + oY;
                        int aY = (int) (faY + 1);

                        float dY = aY - faY;
                        float dY1 = 1f - dY;

                        for (int x = 0; x < level.Size.X; x++)
                        {
                            // Width 3 down to 2: at x = 0, faX is 0.25, so columns 0 and 1 get
                            // 0.75 and 0.25. At x = 1, faX is 1.75, so columns 1 and 2 get 0.25
                            // and 0.75.
                            float faX = x * fX + oX;
                            int aX = (int) (faX + 1);

                            float dX = aX - faX;
                            float dX1 = 1f - dX;

                            // When the source is larger than the output in both dimensions, faX
                            // and faY lie strictly between 0 and the last index, so all four reads
                            // fall inside the source.
                            ref byte tl = ref prevLevel[aX - 1, aY - 1];
                            ref byte tr = ref prevLevel[aX, aY - 1];
                            ref byte dl = ref prevLevel[aX - 1, aY];
                            ref byte dr = ref prevLevel[aX, aY];

                            // The weights sum to 1, so the blend stays within 0 to 255, and the
                            // added 0.5 turns the cast's truncation into rounding to nearest.
                            level[x, _y] = (byte) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr + 0.5f);
                        }
                    });
                }
                else
                {
                    // Single-threaded version of the loop above, for outputs shorter than
                    // UseParallelStartHeight.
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

                            ref byte tl = ref prevLevel[aX - 1, aY - 1];
                            ref byte tr = ref prevLevel[aX, aY - 1];
                            ref byte dl = ref prevLevel[aX - 1, aY];
                            ref byte dr = ref prevLevel[aX, aY];

                            level[x, _y] = (byte) (dX * dY * tl + dX1 * dY * tr + dX * dY1 * dl + dX1 * dY1 * dr + 0.5f);
                        }
                    }
                }
            }
        }
    }
}
