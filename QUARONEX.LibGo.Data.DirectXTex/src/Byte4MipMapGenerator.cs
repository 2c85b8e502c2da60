/*
 * Fills one mip level of an image with four bytes per pixel, using the larger level passed as
 * prevLevelImage as its source. ComputeLevel only reads prevLevelImage, so that image must already
 * hold its data, and it writes every pixel of levelImage. If the source is exactly twice as large
 * in both dimensions, or is one pixel wide or high, each output pixel is the truncated mean of a
 * 2x2 block. Any other ratio gives a bilinear blend of four source pixels around the output
 * pixel's centre. Once the output height reaches the base class's UseParallelStartHeight, rows are
 * handed to Parallel.For.
 */
using DirectXTexNet;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    public class Byte4MipMapGenerator : MipMapGenerator
    {
        public override void ComputeLevel(Image levelImage, Image prevLevelImage)
        {
            var level = levelImage.GetPinnedSpan2D<Byte4>();
            var prevLevel = prevLevelImage.GetPinnedSpan2D<Byte4>();

            // The box average is used only for exact halving in both dimensions, or for a source
            // one pixel wide or high. Any other ratio, such as 6x6 down to 4x4 or 5x5 down to 2x2,
            // falls to the bilinear path below.
            if ((prevLevel.Size.X == level.Size.X * 2 && prevLevel.Size.Y == level.Size.Y * 2) ||
                (prevLevel.Size.X == 1 || prevLevel.Size.Y == 1))
            {
                // A step of 0 makes the second sample in that dimension repeat the first, because
                // a one-pixel-wide source has no column 1. For example, 1x8 down to 1x4 averages
                // rows 2y and 2y+1 of column 0, with each row counted twice.
                int stepX = prevLevel.Size.X == 1 ? 0 : 1;
                int stepY = prevLevel.Size.Y == 1 ? 0 : 1;

                // The threshold compares output rows only. Each Parallel.For iteration writes one
                // whole output row and only reads the source, so no two iterations write the same
                // pixel.
                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, y =>
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref var tr = ref prevLevel[2 * x, 2 * y];
                            ref var tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref var br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref var bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            ref var dest = ref level[x, y];
                            // The bytes are promoted to int, so the sum is at most 1020 and cannot
                            // overflow. The division truncates: 10, 11, 11, 11 sums to 43, which
                            // gives 10.
                            dest.R = (byte) ((tr.R + tl.R + br.R + bl.R) / 4);
                            dest.G = (byte) ((tr.G + tl.G + br.G + bl.G) / 4);
                            dest.B = (byte) ((tr.B + tl.B + br.B + bl.B) / 4);
                            dest.A = (byte) ((tr.A + tl.A + br.A + bl.A) / 4);
                        }
                    });
                }
                else
                {
                    for (int y = 0; y < level.Size.Y; y++)
                    {
                        for (int x = 0; x < level.Size.X; x++)
                        {
                            ref Byte4 tr = ref prevLevel[2 * x, 2 * y];
                            ref Byte4 tl = ref prevLevel[2 * x + stepX, 2 * y];
                            ref Byte4 br = ref prevLevel[2 * x, 2 * y + stepY];
                            ref Byte4 bl = ref prevLevel[2 * x + stepX, 2 * y + stepY];
                            ref var dest = ref level[x, y];
                            dest.R = (byte) ((tr.R + tl.R + br.R + bl.R) / 4);
                            dest.G = (byte) ((tr.G + tl.G + br.G + bl.G) / 4);
                            dest.B = (byte) ((tr.B + tl.B + br.B + bl.B) / 4);
                            dest.A = (byte) ((tr.A + tl.A + br.A + bl.A) / 4);
                        }
                    }
                }
            }
            else
            {
                float fX = prevLevel.Size.X / (float) level.Size.X;
                float fY = prevLevel.Size.Y / (float) level.Size.Y;
                // This offset puts the centre of output pixel x at source coordinate
                // (x+0.5)*fX-0.5. For fX 2.5 (width 5 down to 2) the offset is 0.75.
                float oX = fX / 2 - 0.5f;
                float oY = fY / 2 - 0.5f;

                if (level.Size.Y >= UseParallelStartHeight)
                {
                    Parallel.For(0, level.Size.Y, ParallelOptions, _y =>
                    {
                        float faY = _y * fY + oY;
                        // Adding 1 before the truncating cast gives floor(faY)+1 for any faY above
                        // -1, so aY-1 and aY are the source rows on either side of faY.
                        int aY = (int) (faY + 1);

                        float dY = aY - faY;
                        float dY1 = 1f - dY;

                        for (int x = 0; x < level.Size.X; x++)
                        {
                            // Worked case, width 5 down to 2. At x = 0, faX is 0.75, aX is 1 and
                            // dX is 0.25, so columns 0 and 1 get weights 0.25 and 0.75. At x = 1,
                            // faX is 3.25, so columns 3 and 4 get 0.75 and 0.25.
                            float faX = x * fX + oX;
                            int aX = (int) (faX + 1);

                            float dX = aX - faX;
                            float dX1 = 1f - dX;

                            ref var tl = ref prevLevel[aX - 1, aY - 1];
                            ref var tr = ref prevLevel[aX, aY - 1];
                            ref var dl = ref prevLevel[aX - 1, aY];
                            ref var dr = ref prevLevel[aX, aY];

                            ref var dest = ref level[x, _y];

                            float dXdY = dX * dY;
                            float dX1dY = dX1 * dY;
                            float dXdY1 = dX * dY1;
                            float dX1dY1 = dX1 * dY1;

                            // Adding 0.5 before the truncating cast rounds to the nearest value,
                            // so 127.6 becomes 128.
                            dest.R = (byte) (dXdY * tl.R + dX1dY * tr.R + dXdY1 * dl.R + dX1dY1 * dr.R + 0.5f);
                            dest.G = (byte) (dXdY * tl.G + dX1dY * tr.G + dXdY1 * dl.G + dX1dY1 * dr.G + 0.5f);
                            dest.B = (byte) (dXdY * tl.B + dX1dY * tr.B + dXdY1 * dl.B + dX1dY1 * dr.B + 0.5f);
                            dest.A = (byte) (dXdY * tl.A + dX1dY * tr.A + dXdY1 * dl.A + dX1dY1 * dr.A + 0.5f);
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

                            ref var tl = ref prevLevel[aX - 1, aY - 1];
                            ref var tr = ref prevLevel[aX, aY - 1];
                            ref var dl = ref prevLevel[aX - 1, aY];
                            ref var dr = ref prevLevel[aX, aY];

                            ref var dest = ref level[x, _y];

                            float dXdY = dX * dY;
                            float dX1dY = dX1 * dY;
                            float dXdY1 = dX * dY1;
                            float dX1dY1 = dX1 * dY1;

                            dest.R = (byte) (dXdY * tl.R + dX1dY * tr.R + dXdY1 * dl.R + dX1dY1 * dr.R + 0.5f);
                            dest.G = (byte) (dXdY * tl.G + dX1dY * tr.G + dXdY1 * dl.G + dX1dY1 * dr.G + 0.5f);
                            dest.B = (byte) (dXdY * tl.B + dX1dY * tr.B + dXdY1 * dl.B + dX1dY1 * dr.B + 0.5f);
                            dest.A = (byte) (dXdY * tl.A + dX1dY * tr.A + dXdY1 * dl.A + dX1dY1 * dr.A + 0.5f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Four one-byte fields read straight from the pixel data. Every field gets the same
        /// arithmetic, so the field names need not match the image's real channel order.
        /// </summary>
        private struct Byte4
        {
            public byte R;
            public byte G;
            public byte B;
            public byte A;
        }
    }
}
