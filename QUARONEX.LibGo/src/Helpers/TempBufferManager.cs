/*
 * A pool of byte buffers shared by all threads under one lock. It keeps a single large buffer and
 * a stack of small buffers, each exactly SmallBufferSize long. AcquireBuffer removes a buffer from
 * the pool, and ReturnBuffer puts one back if it fits the pool's rules, so a buffer is never held
 * by the pool and a caller at once.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Threadsafe
    /// </summary>
    public static class TempBufferManager
    {
        public static int MaxLargeBufferSize = 200 * 1024 * 1024;
        public static int SmallBufferSize = 6 * 1024 * 1024;

        private static readonly object lockObject = new object();

        private static byte[] largeBuffer;

        private static int smallBufferCount;
        private static byte[][] smallBuffers;

        /// <summary>
        /// Tries three sources in turn. First, the large buffer when preferLarge is set and it is
        /// long enough. Second, a pooled small buffer when minLength fits in SmallBufferSize. Last,
        /// the large buffer or null passed to MiscHelpers.CheckCapacity for at least
        /// SmallBufferSize bytes. A request under 6 MB therefore gets at least a 6 MB buffer.
        /// </summary>
        public static byte[] AcquireBuffer(int minLength, bool preferLarge = false)
        {
            lock (lockObject)
            {
                byte[] result;
                if (preferLarge && largeBuffer is object && largeBuffer.Length >= minLength)
                {
                    result = largeBuffer;
                    largeBuffer = null;
                    return result;
                }
                else if (minLength <= SmallBufferSize && smallBufferCount > 0)
                {
                    smallBufferCount--;
                    result = smallBuffers[smallBufferCount];
                    smallBuffers[smallBufferCount] = null;
                    return result;
                }
                else
                {
                    result = largeBuffer;
                    largeBuffer = null;
                    // The large slot is emptied before this call, so the buffer handed out is no
                    // longer pooled.
                    MiscHelpers.CheckCapacity(ref result, Math.Max(SmallBufferSize, minLength));
                    return result;
                }
            }
        }

        /// <summary>
        /// Buffers shorter than SmallBufferSize are dropped. A buffer of exactly that size joins
        /// the stack if there is room. A longer buffer of up to MaxLargeBufferSize replaces the
        /// large slot only if it is larger. For example, returning 50 MB while 80 MB is held drops
        /// the 50 MB buffer.
        /// </summary>
        public static void ReturnBuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length < SmallBufferSize)
                return;
            lock (lockObject)
            {
                if (buffer.Length == SmallBufferSize)
                {
                    if (smallBuffers == null)
                    {
                        // Capacity is twice the worker thread count, fixed when the first small
                        // buffer is returned.
                        smallBuffers = new byte[ApplicationInfo.WorkerThreadCount * 2][];
                    }

                    if (smallBufferCount < smallBuffers.Length)
                    {
                        smallBuffers[smallBufferCount] = buffer;
                        smallBufferCount++;
                        return;
                    }
                }
                else if (buffer.Length <= MaxLargeBufferSize)
                {
                    if (largeBuffer == null || largeBuffer.Length < buffer.Length)
                    {
                        largeBuffer = buffer;
                    }
                }
            }
        }

        /// <summary>
        /// Total length of all pooled buffers, computed under the lock.
        /// </summary>
        public static long BufferByteCount
        {
            get
            {
                lock (lockObject)
                {
                    long result = 0;
                    if (largeBuffer != null)
                    {
                        result += largeBuffer.Length;
                    }
                    if (smallBuffers != null)
                    {
                        foreach (var buf in smallBuffers)
                        {
                            if (buf != null)
                                result += buf.Length;
                        }
                    }
                    return result;
                }
            }
        }
    }
}
