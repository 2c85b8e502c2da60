/*
 * Keeps a locked pool of up to 50 block-sized pixel arrays per pixel type. GetArray takes the most
 * recently returned array or allocates a new QSIZE one, and ReturnBlock stores an array while
 * there is room and drops it otherwise.
 */
using System;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class CachedBlocks<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        private static readonly TPixelType[][] cachedBlocks = new TPixelType[50][];
        static Int32 count = 0;


        public static TPixelType[] GetArray()
        {
            lock (cachedBlocks)
            {
                if (count > 0)
                {
                    count--;
                    TPixelType[] arr = cachedBlocks[count]!;
                    // Reused arrays keep their old contents, and the slot is cleared so the pool
                    // holds no reference to an array that is handed out.
                    cachedBlocks[count] = null;
                    return arr;
                }
                else
                {
                    return new TPixelType[Blocks<TPixelType>.QSIZE];
                }
            }
        }

        public static void ReturnBlock(TPixelType[] block)
        {
            if (block != null)
            {
                lock (cachedBlocks)
                {
                    if (count < cachedBlocks.Length)
                    {
                        cachedBlocks[count] = block;
                        count++;
                    }

                    //else drop the block
                }
            }
        }
    }

}
