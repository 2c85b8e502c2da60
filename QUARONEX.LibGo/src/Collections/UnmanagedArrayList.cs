/*
 * Keeps a growable list of unmanaged values in one array, where only the first Count slots hold
 * live items and the rest is spare capacity. Every append path checks for room first and, when
 * short, calls resizeArray with the larger of the needed size and double the current length, so
 * repeated appends copy rarely. Insertion grows by half on its own instead, and removal shifts
 * later items down. Copies out, as arrays or as a reversed list, take only the live prefix, while
 * Buffer exposes the whole backing array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections
{
    public sealed class UnmanagedArrayList<T> : ICollection<T> where T : unmanaged
    {
        public T[] Buffer { get; private set; }
        public int Count { get; private set; }

        /// <summary>
        /// Adopts the given array itself as the backing store without copying it, so later writes
        /// through either reference are seen by both; the list starts full.
        /// </summary>
        public UnmanagedArrayList(T[] data)
        {
            this.Buffer = data;
            this.Count = data.Length;
        }
        public UnmanagedArrayList() : this(1) { }
        /// <summary>
        /// A start capacity of zero still works, since each append grows the buffer to at least the
        /// needed count.
        /// </summary>
        public UnmanagedArrayList(int startCapacity)
        {
            this.Buffer = new T[startCapacity];
            this.Count = 0;
        }
        /// <summary>
        /// Only resets Count; old values stay in the buffer until later appends overwrite them.
        /// </summary>
        public void Clear() => this.Count = 0;

        #region add
        public void Add(T item) => this.Add(in item);
        public void Add(in T item)
        {
            // Example: with Count and length both 4, the buffer grows to Max(5, 8) = 8.
            if (this.Count == this.Buffer.Length)
                this.resizeArray(Math.Max(this.Count+1, 2*this.Buffer.Length));
            this.Buffer[this.Count] = item;
            this.Count++;
        }
        public void AddMultiple(in T item, int cnt)
        {
            if (cnt <= 0) return;
            if (this.Count+cnt > this.Buffer.Length)
                this.resizeArray(Math.Max(this.Count+cnt, 2*this.Buffer.Length));
            for (int a = 0; a < cnt; a++)
            {
                this.Buffer[this.Count] = item;
                this.Count++;
            }
        }
        public void AddRange(T[] items) => this.AddRange(items, items.Length);
        public void AddRange(RoArray<T> items) => this.AddRange(items.array, items.Length);
        public void AddRange(T[] items, int cnt)
        {
            if (cnt <= 0) return;
            // Example: adding 10 items when Count and length are both 4 grows the buffer to
            // Max(14, 8) = 14, so a single resize is enough for the whole range.
            if (this.Count+cnt > this.Buffer.Length)
                this.resizeArray(Math.Max(this.Count+cnt, 2*this.Buffer.Length));
            Array.Copy(items, 0, this.Buffer, this.Count, cnt);
            this.Count += cnt;
        }
        public void AddRangeReversed(RoArray<T> items) => this.AddRangeReversed(items.array);
        /// <summary>
        /// Appends the items in reverse order, so [1, 2, 3] is added as 3, 2, 1.
        /// </summary>
        public void AddRangeReversed(T[] items)
        {
            int count = items.Length;
            if (count <= 0) return;
            if (this.Count+count > this.Buffer.Length)
                this.resizeArray(Math.Max(this.Count+count, 2*this.Buffer.Length));
            for (int a = count-1; a >= 0; a--)
            {
                this.Buffer[this.Count] = items[a];
                this.Count++;
            }
        }
        public void AddRange(List<T> items)
        {
            int count = items.Count;
            if (count <= 0) return;
            if (this.Count+count > this.Buffer.Length)
                this.resizeArray(Math.Max(this.Count+count, 2*this.Buffer.Length));
            foreach (var item in items)
            {
                this.Buffer[this.Count] = item;
                this.Count++;
            }
        }
        #endregion

        public T this[int idx]
        {
            get => this.Buffer[idx];
            set => this.Buffer[idx] = value;
        }

        public int Capacity
        {
            get => this.Buffer.Length;
            set
            {
                // Requests below Count or equal to the current length are ignored without error.
                if (value != this.Buffer.Length && value >= this.Count)
                    this.resizeArray(value);
            }
        }
        
        public void RemoveAt(int idx)
        {
            if (idx < 0 || idx >= this.Count)
                throw new IndexOutOfRangeException();
            
            // Count drops first so the loop, which reads a + 1, stops at the old last item; that
            // last slot keeps a stale copy.
            this.Count--;
            for (int a = idx; a < this.Count; a++)
                this.Buffer[a] = this.Buffer[a + 1];
        }
        
        public void InsertAt(int idx, in T item)
        {
            if (idx < 0 || idx > this.Count)
                throw new IndexOutOfRangeException();
            
            // Count grows before the check, so it already holds the new size. When the buffer is
            // full, a new array of Max(Count, 3*Count/2) is built, for example 7 when Count
            // becomes 5. Items before idx keep their slots and those from idx on move up one.
            this.Count++;
            if (this.Count > this.Buffer.Length)
            {
                T[] arr = new T[Math.Max(this.Count, 3*this.Count/2)];
                for (int a = 0; a < idx; a++)
                    arr[a] = this.Buffer[a];
                for (int a = idx+1; a < this.Count; a++)
                    arr[a] = this.Buffer[a-1];
                // place the inserted item
                arr[idx] = item;
                this.Buffer = arr;
            }
            else
            {
                // Shifts from the end downward so that no item is overwritten before it has moved.
                for (int a = this.Count-1; a > idx; a--)
                    this.Buffer[a] = this.Buffer[a - 1];
                this.Buffer[idx] = item;
            }
        }
        
        private void resizeArray(int newSize)
        {
            T[] arr = new T[newSize];
            Array.Copy(this.Buffer, arr, this.Count);
            this.Buffer = arr;
        }

        /// <summary>
        /// Shrinks the buffer to exactly Count; an empty list gets a zero-length array, which a
        /// later Add grows to one slot.
        /// </summary>
        public void Trim()
        {
            if (this.Count != this.Buffer.Length)
                this.resizeArray(this.Count);
        }

        public RoArray<T> ToRoArray()
        {
            T[] array = new T[this.Count];
            Array.Copy(this.Buffer, array, this.Count);
            return new RoArray<T>(array);
        }

        public T[] ToArray()
        {
            T[] array = new T[this.Count];
            Array.Copy(this.Buffer, array, this.Count);
            return array;
        }

        public UnmanagedArrayList<T> GetReversedCopy()
        {
            T[] reversedData = new T[this.Count];
            for (int a = 0; a < reversedData.Length; a++)
                reversedData[a] = this.Buffer[this.Count-1-a];
            var listReversed = new UnmanagedArrayList<T>(reversedData);
            return listReversed;
        }

        /// <summary>
        /// Reads Count and Buffer at every step, so changes made during iteration show up in it.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (int a = 0; a < this.Count; a++)
                yield return this.Buffer[a];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #region ICollection<T> implementation
        public bool IsReadOnly => false;
        public bool Contains(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int a = 0; a < Count; a++)
                if (comparer.Equals(this.Buffer[a], item))
                    return true;
            return false;
        }
        public void CopyTo(T[] array, int arrayIndex) => Array.Copy(this.Buffer, 0, array, arrayIndex, Count);
        /// <summary>
        /// Removes only the first match, shifting later items down through RemoveAt.
        /// </summary>
        public bool Remove(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int a = 0; a < Count; a++)
                if (comparer.Equals(this.Buffer[a], item))
                {
                    this.RemoveAt(a);
                    return true;
                }
            return false;
        }
        #endregion
    }
}
