using System.Collections;

namespace QUARONEX.LibGo.Collections
{
    /// <summary>
    /// Read-only view of an array that nobody else writes to; <see cref="RoArray"/> creates it.
    /// </summary>
    public readonly struct RoArray<T> : IReadOnlyList<T>
    {
        public static readonly RoArray<T> Empty = new RoArray<T>(Array.Empty<T>());

        internal readonly T[] array;

        internal RoArray(T[] array) {
            this.array = array;
        }

        public int Length => array.Length;

        int IReadOnlyCollection<T>.Count => array.Length;

        public T this[int index] => array[index];

        public IEnumerator<T> GetEnumerator() {
            return ((IEnumerable<T>)array).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return array.GetEnumerator();
        }
    }
}
