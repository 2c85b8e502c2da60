/*
 * Reorders raw pixel grids held in unmanaged memory and offers two plain byte copies. A grid is
 * stored row by row: the slow axis counts rows and the fast axis counts elements in a row, so
 * element (slow, fast) sits at fast + slow * fastLength. Each public reorder method only turns
 * bytesPerPixel into an element pointer type and forwards to one of four private overloads. Each
 * overload reads the source in a new order and writes the target strictly from index 0 upward. The
 * target needs room for slowLength * fastLength elements and must not overlap the source.
 */
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers
{
    public static class UnsafeDataCopier
    {
        /// <summary>
        /// Copies len bytes from src to dest through Buffer.MemoryCopy. It passes len as the
        /// destination size too, so the caller alone vouches that dest has room for len bytes.
        /// </summary>
        public static unsafe void CopyBytes(void* dest, void* src, int len)
        {
            // Buffer.MemoryCopy takes the source first, so the arguments appear swapped relative
            // to this method's own dest, src order.
            Buffer.MemoryCopy(src, dest, len, len);
        }

        /// <summary>
        /// Copies len bytes front to back with a hand-written loop: first as whole pointer-sized
        /// words, then the leftover bytes one at a time. Because it runs forward, ranges where dest
        /// starts inside src read bytes that were already overwritten.
        /// </summary>
        public static unsafe void CopyBytesDirect(void* dest, void* src, int len)
        {
            IntPtr* srcPtrPtr = (IntPtr*) src;
            IntPtr* destPtrPtr = (IntPtr*) dest;
            // Number of whole words. With IntPtr.Size 8, len 13 gives 1 word covering bytes 0 to
            // 7; with IntPtr.Size 4 it gives 3 words covering bytes 0 to 11. A zero or negative
            // len makes the word loop run zero times.
            var longLen = len / IntPtr.Size;
            for (uint i = 0; i < longLen; i++)
            {
                destPtrPtr[i] = srcPtrPtr[i];
            }

            // Despite its name, this is the count of bytes already copied. For len 13 with 8-byte
            // words it is 8, so the tail loop copies bytes 8 to 12. For a zero or negative len the
            // test fails and nothing is copied.
            var remainingLength = longLen * IntPtr.Size;
            if (remainingLength < len)
            {
                var srcBytePtr = (byte*) src;
                var destBytePtr = (byte*) dest;
                for (var i = remainingLength; i < len; i++)
                {
                    destBytePtr[i] = srcBytePtr[i];
                }
            }
        }

        /// <summary>
        /// Transposes the grid: each target row is one source column, so the target has
        /// sourceFastAxisLength rows of sourceSlowAxisLength elements. Rows [a b c] [d e f] become
        /// a d b e c f.
        /// </summary>
        public static unsafe void copyDataSwitchFastAxis(int sourceSlowAxisLength,
                                                         int sourceFastAxisLength,
                                                         int bytesPerPixel,
                                                         void* source,
                                                         void* target)
        {
            // The pixel size picks an element type of that width: 1 byte, 2 short, 4 float, 8
            // double. Each pixel then moves as a single element rather than byte by byte.
            if (bytesPerPixel == 1)
            {
                copyDataSwitchFastAxis(sourceSlowAxisLength, sourceFastAxisLength, (byte*) source, (byte*) target);
            }
            else if (bytesPerPixel == 2)
            {
                copyDataSwitchFastAxis(sourceSlowAxisLength, sourceFastAxisLength, (short*) source, (short*) target);
            }
            else if (bytesPerPixel == 4)
            {
                copyDataSwitchFastAxis(sourceSlowAxisLength, sourceFastAxisLength, (float*) source, (float*) target);
            }
            else if (bytesPerPixel == 8)
            {
                copyDataSwitchFastAxis(sourceSlowAxisLength, sourceFastAxisLength, (double*) source, (double*) target);
            }
            else
            {
                // Any other pixel size, such as 3 or 16, throws before either buffer is touched.
                throw new Exception("Bad PixelSizeInBytes");
            }
        }

        /// <summary>
        /// Keeps the row order but reverses the elements inside each row, mirroring the grid along
        /// the fast axis. Rows [a b c] [d e f] become c b a f e d.
        /// </summary>
        public static unsafe void copyDataReverseFastAxis(int slowAxisLength,
                                                          int fastAxisLength,
                                                          int bytesPerPixel,
                                                          void* source,
                                                          void* target)
        {
            // Same size-to-type dispatch as the transpose; the pointers are only reinterpreted,
            // nothing is converted.
            if (bytesPerPixel == 1)
            {
                copyDataReverseFastAxis(slowAxisLength, fastAxisLength, (byte*) source, (byte*) target);
            }
            else if (bytesPerPixel == 2)
            {
                copyDataReverseFastAxis(slowAxisLength, fastAxisLength, (short*) source, (short*) target);
            }
            else if (bytesPerPixel == 4)
            {
                copyDataReverseFastAxis(slowAxisLength, fastAxisLength, (float*) source, (float*) target);
            }
            else if (bytesPerPixel == 8)
            {
                copyDataReverseFastAxis(slowAxisLength, fastAxisLength, (double*) source, (double*) target);
            }
            else
            {
                throw new Exception("Bad PixelSizeInBytes");
            }
        }

        /// <summary>
        /// Reverses the row order while each row keeps its own order, flipping the grid along the
        /// slow axis. Rows [a b c] [d e f] become d e f a b c.
        /// </summary>
        public static unsafe void copyDataReverseSlowAxis(int slowAxisLength,
                                                          int fastAxisLength,
                                                          int bytesPerPixel,
                                                          void* source,
                                                          void* target)
        {
            if (bytesPerPixel == 1)
            {
                copyDataReverseSlowAxis(slowAxisLength, fastAxisLength, (byte*) source, (byte*) target);
            }
            else if (bytesPerPixel == 2)
            {
                copyDataReverseSlowAxis(slowAxisLength, fastAxisLength, (short*) source, (short*) target);
            }
            else if (bytesPerPixel == 4)
            {
                copyDataReverseSlowAxis(slowAxisLength, fastAxisLength, (float*) source, (float*) target);
            }
            else if (bytesPerPixel == 8)
            {
                copyDataReverseSlowAxis(slowAxisLength, fastAxisLength, (double*) source, (double*) target);
            }
            else
            {
                throw new Exception("Bad PixelSizeInBytes");
            }
        }

        /// <summary>
        /// Reverses both axes. For a contiguous grid this equals reversing the whole element
        /// sequence, so rows [a b c] [d e f] become f e d c b a.
        /// </summary>
        public static unsafe void copyDataReverseBothAxis(int slowAxisLength,
                                                          int fastAxisLength,
                                                          int bytesPerPixel,
                                                          void* source,
                                                          void* target)
        {
            if (bytesPerPixel == 1)
            {
                copyDataReverseBothAxis(slowAxisLength, fastAxisLength, (byte*) source, (byte*) target);
            }
            else if (bytesPerPixel == 2)
            {
                copyDataReverseBothAxis(slowAxisLength, fastAxisLength, (short*) source, (short*) target);
            }
            else if (bytesPerPixel == 4)
            {
                copyDataReverseBothAxis(slowAxisLength, fastAxisLength, (float*) source, (float*) target);
            }
            else if (bytesPerPixel == 8)
            {
                copyDataReverseBothAxis(slowAxisLength, fastAxisLength, (double*) source, (double*) target);
            }
            else
            {
                throw new Exception("Bad PixelSizeInBytes");
            }
        }

        //====================================================================================================
        private static unsafe void copyDataSwitchFastAxis(int sourceSlowAxisLength,
                                                          int sourceFastAxisLength,
                                                          byte* source,
                                                          byte* target)
        {
            // j is the running write position, so the target is filled densely from 0 to slow *
            // fast - 1 whatever order the source is read in. A zero length on either axis writes
            // nothing.
            var j = 0;
            for (var fast = 0; fast < sourceFastAxisLength; fast++)
            {
                for (var slow = 0; slow < sourceSlowAxisLength; slow++)
                {
                    // Reads down one source column. For 2 rows of 3, fast 0 reads indices 0 and 3,
                    // fast 1 reads 1 and 4, and fast 2 reads 2 and 5. The offset is computed in
                    // int, so slow * fast has to fit in an int.
                    target[j++] = source[fast + (slow * sourceFastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseSlowAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           byte* source,
                                                           byte* target)
        {
            // Rows are visited from the last one down to 0, and each row is copied left to right.
            // For 2 rows of 3, the source reads go 3, 4, 5, 0, 1, 2.
            var j = 0;
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = 0; fast < fastAxisLength; fast++)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseFastAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           byte* source,
                                                           byte* target)
        {
            // Rows go in order, but each row is read from its end. For 2 rows of 3, the source
            // reads go 2, 1, 0, 5, 4, 3.
            var j = 0;
            for (var slow = 0; slow < slowAxisLength; slow++)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseBothAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           byte* source,
                                                           byte* target)
        {
            // Both loops count down, so the source is read from its last element to index 0, for
            // example 5, 4, 3, 2, 1, 0 for 2 rows of 3, while j still counts up.
            var j = 0;
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] =  source[fast + (slow * fastAxisLength)];
                }
            }
        }

        //====================================================================================================
        //====================================================================================================
        //====================================================================================================
        private static unsafe void copyDataSwitchFastAxis(int sourceSlowAxisLength,
                                                          int sourceFastAxisLength,
                                                          short* source,
                                                          short* target)
        {
            // Same transpose as the byte overload with 2-byte pixels. Pointer arithmetic on short*
            // scales each index by 2, so the indices count pixels, not bytes.
            var j = 0;
            for (var fast = 0; fast < sourceFastAxisLength; fast++)
            {
                for (var slow = 0; slow < sourceSlowAxisLength; slow++)
                {
                    target[j++] =  source[fast + (slow * sourceFastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseSlowAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           short* source,
                                                           short* target)
        {
            var j = 0;
            // Row order reversed for 2-byte pixels; the last source row lands at target index 0.
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = 0; fast < fastAxisLength; fast++)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseFastAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           short* source,
                                                           short* target)
        {
            // Each row mirrored for 2-byte pixels, reading every row from fastAxisLength - 1 down
            // to 0.
            var j = 0;
            for (var slow = 0; slow < slowAxisLength; slow++)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] =  source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseBothAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           short* source,
                                                           short* target)
        {
            // Whole sequence reversed for 2-byte pixels; target index j receives source index slow
            // * fast - 1 - j.
            var j = 0;
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        //====================================================================================================
        //====================================================================================================
        //====================================================================================================
        private static unsafe void copyDataSwitchFastAxis(int sourceSlowAxisLength,
                                                          int sourceFastAxisLength,
                                                          float* source,
                                                          float* target)
        {
            // Transpose for 4-byte pixels. float* scales each index by 4, so source[fast + slow *
            // fastAxisLength] picks the same pixel position as in the byte version.
            var j = 0;
            for (var fast = 0; fast < sourceFastAxisLength; fast++)
            {
                for (var slow = 0; slow < sourceSlowAxisLength; slow++)
                {
                    target[j++] =  source[fast + (slow * sourceFastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseSlowAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           float* source,
                                                           float* target)
        {
            var j = 0;
            // Row order reversed for 4-byte pixels, with each row copied in its original order.
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = 0; fast < fastAxisLength; fast++)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseFastAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           float* source,
                                                           float* target)
        {
            var j = 0;
            // Each row mirrored for 4-byte pixels, with rows kept in their original order.
            for (var slow = 0; slow < slowAxisLength; slow++)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseBothAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           float* source,
                                                           float* target)
        {
            var j = 0;
            // Whole sequence reversed for 4-byte pixels. For 2 rows of 3, target 0 gets source 5
            // and target 5 gets source 0.
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] =source[fast + (slow * fastAxisLength)];
                }
            }
        }

        //====================================================================================================
        //====================================================================================================
        //====================================================================================================
        private static unsafe void copyDataSwitchFastAxis(int sourceSlowAxisLength,
                                                          int sourceFastAxisLength,
                                                          double* source,
                                                          double* target)
        {
            // Transpose for 8-byte pixels. double* scales each index by 8, and the target ends
            // with sourceFastAxisLength rows.
            var j = 0;
            for (var fast = 0; fast < sourceFastAxisLength; fast++)
            {
                for (var slow = 0; slow < sourceSlowAxisLength; slow++)
                {
                    target[j++] = source[fast + (slow * sourceFastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseSlowAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           double* source,
                                                           double* target)
        {
            var j = 0;
            // Row order reversed for 8-byte pixels; rows are walked from slowAxisLength - 1 down
            // to 0.
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = 0; fast < fastAxisLength; fast++)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseFastAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           double* source,
                                                           double* target)
        {
            var j = 0;
            // Each row mirrored for 8-byte pixels. The first element of each target row is the
            // last element of the matching source row.
            for (var slow = 0; slow < slowAxisLength; slow++)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] = source[fast + (slow * fastAxisLength)];
                }
            }
        }

        private static unsafe void copyDataReverseBothAxis(int slowAxisLength,
                                                           int fastAxisLength,
                                                           double* source,
                                                           double* target)
        {
            var j = 0;
            // Whole sequence reversed for 8-byte pixels. For a 1-row grid this matches
            // copyDataReverseFastAxis, and for a 1-column grid it matches copyDataReverseSlowAxis.
            for (var slow = slowAxisLength - 1; slow >= 0; slow--)
            {
                for (var fast = fastAxisLength - 1; fast >= 0; fast--)
                {
                    target[j++] =  source[fast + (slow * fastAxisLength)];
                }
            }
        }
    }
}
