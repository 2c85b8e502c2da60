/*
 * Builds a RoArray<T> or IntelligentArrayList<T> by filling a plain array in place and then
 * handing that array over without a copy. Callers size it with the constructor or StartNew, write
 * through the indexer or SetRange overloads, and finish with Create or CreateList, which detach
 * the array and leave an empty one behind so later writes through this builder can't reach the
 * finished result.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections
{
    public sealed class RoArrayCreator<T>
    {
        public T[] InternalArray { get; private set; }

        public RoArrayCreator(int length) {
            StartNew(length);
        }

        /// <summary>
        /// A zero length reuses the shared empty array; after Create or CreateList, StartNew must
        /// be called before writing again, since the empty array has no slots.
        /// </summary>
        public void StartNew(int length) {
            if (length == 0) {
                InternalArray = RoArray<T>.Empty.array;
                return;
            }

            InternalArray = new T[length];
        }

        public int Length => InternalArray.Length;

        public T this[int i] {
            get => InternalArray[i];
            set => InternalArray[i] = value;
        }

        public void SetRange(T[] arr, int destinationIndex) {
            Array.Copy(arr, 0, InternalArray, destinationIndex, arr.Length);
        }

        public void SetRange(T[] arr, int sourceIndex, int destinationIndex, int length) {
            Array.Copy(arr, sourceIndex, InternalArray, destinationIndex, length);
        }

        public void SetRange(RoArray<T> arr, int destinationIndex) {
            Array.Copy(arr.array, 0, InternalArray, destinationIndex, arr.Length);
        }

        public void SetRange(RoArray<T> arr, int sourceIndex, int destinationIndex, int length) {
            Array.Copy(arr.array, sourceIndex, InternalArray, destinationIndex, length);
        }

        public void SetRange(ICollection<T> collection, int destinationIndex) {
            collection.CopyTo(InternalArray, destinationIndex);
        }

        /// <summary>
        /// For destinationIndex 2 and length 3, slots 2, 3 and 4 are set to val.
        /// </summary>
        public void SetRange(T val, int destinationIndex, int length) {
            for (int j = destinationIndex + length, i = destinationIndex; i < j; i++) {
                InternalArray[i] = val;
            }
        }

        public RoArray<T> Create() {
            var createdArray = InternalArray;
            InternalArray = RoArray<T>.Empty.array;
            return new RoArray<T>(createdArray);
        }

        public IntelligentArrayList<T> CreateList() {
            var createdList = InternalArray;
            InternalArray = RoArray<T>.Empty.array;
            return new IntelligentArrayList<T>(createdList, false);
        }
    }
}
