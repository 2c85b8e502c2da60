/*
 * Reverses a list by index arithmetic instead of copying it, and reads the wrapped list on every
 * access, so later changes to that list show through.
 */
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections
{
    /// <summary>
    /// A read-only view of a list in reverse order; nothing is copied.
    /// </summary>
    public sealed class ReversedReadOnlyList<T> : IReadOnlyList<T>
    {
        private readonly IReadOnlyList<T> list;

        public ReversedReadOnlyList(IReadOnlyList<T> list)
        {
            this.list = list;
        }

        /// <summary>
        /// With Count 5, index 0 reads item 4 and index 4 reads item 0.
        /// </summary>
        public T this[int index] => list[list.Count - 1 - index];

        public int Count => list.Count;

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = list.Count - 1; i >= 0; i--)
                yield return list[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
