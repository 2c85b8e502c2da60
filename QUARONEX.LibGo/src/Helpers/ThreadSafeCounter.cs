using System.Threading;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// A 64-bit counter updated with Interlocked, so increments from several threads are never
    /// lost.
    /// </summary>
    public sealed class ThreadSafeCounter
    {
        private long current;

        public ThreadSafeCounter(long startValue)
        {
            current = startValue;
        }

        /// <summary>
        /// Increments the counter and returns the new value
        /// </summary>
        /// <returns></returns>
        public long Increment()
        {
            return Interlocked.Increment(ref current);
        }

        public long GetCurrent()
        {
            return Interlocked.Read(ref current);
        }
    }
}
