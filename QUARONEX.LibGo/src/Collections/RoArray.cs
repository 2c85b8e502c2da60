/*
 * Factory and extension methods that produce RoArray<T> values, reaching the wrapped array through
 * its array field. Methods taking an outside T[] copy it before wrapping, while slices and
 * projections build a new array of exact length; empty results reuse RoArray<T>.Empty. Some paths
 * wrap an existing array without copying: full-range slices of a RoArray, the covariant Create<T,
 * TDerived>, and arrays produced here by ToArray. The BinarySearch extensions run
 * Array.BinarySearch directly over the wrapped array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Validation;

namespace QUARONEX.LibGo.Collections
{
    public static class RoArray
    {
        public static RoArray<T> Create<T>() {
            return RoArray<T>.Empty;
        }

        /// <summary>
        /// Every slot gets the same item, so for reference types all slots hold one reference. A
        /// count of zero yields a new empty array rather than Empty.
        /// </summary>
        public static RoArray<T> CreateRepeated<T>(int count, T item) {
            var array = new T[count];
            for (var i = 0; i < array.Length; i++) {
                array[i] = item;
            }
            return new RoArray<T>(array);
        }

        public static RoArray<T> Create<T>(T item) {
            return new RoArray<T>(new[] { item });
        }

        public static RoArray<T> Create<T>(T item1, T item2) {
            return new RoArray<T>(new[] { item1, item2 });
        }

        public static RoArray<T> Create<T>(T item1, T item2, T item3) {
            return new RoArray<T>(new[] { item1, item2, item3 });
        }

        public static RoArray<T> Create<T>(T item1, T item2, T item3, T item4) {
            return new RoArray<T>(new[] { item1, item2, item3, item4 });
        }

        public static RoArray<T> Create<T>(T item1, T item2, T item3, T item4, T item5) {
            return new RoArray<T>(new[] { item1, item2, item3, item4, item5 });
        }

        /// <summary>
        /// A null array gives Empty rather than a default wrapper; otherwise the contents are
        /// copied, so later writes to items don't show through.
        /// </summary>
        public static RoArray<T> Create<T>(T[] items) {
            if (items == null) {
                return Create<T>();
            }
            return CreateDefensiveCopy(items);
        }

        public static RoArray<T> Create<T>(T[] items, int start, int length) {
            Requires.NotNull(items, nameof(items));
            // start may equal the length and length may be zero, so on a 5-element array start 5,
            // length 0 passes and returns Empty.
            Requires.Range(start >= 0 && start <= items.Length, nameof(start), null);
            Requires.Range(length >= 0 && start + length <= items.Length, nameof(length), null);

            if (length == 0) {
                return Create<T>();
            }

            var newArr = new T[length];
            for (var i = 0; i < length; i++) {
                newArr[i] = items[start + i];
            }
            return new RoArray<T>(newArr);
        }

        public static RoArray<T> Create<T>(RoArray<T> items, int start, int length) {
            Requires.Range(start >= 0 && start <= items.Length, nameof(start), null);
            Requires.Range(length >= 0 && start + length <= items.Length, nameof(length), null);

            if (length == 0) {
                return Create<T>();
            }

            // The whole range returns the same RoArray, since its contents can't be changed
            // through it; any other range is copied.
            if (start == 0 && length == items.Length) {
                return items;
            }

            var newArr = new T[length];
            Array.Copy(items.array, start, newArr, 0, length);
            return new RoArray<T>(newArr);
        }

        public static RoArray<TResult> CreateRange<TSource, TResult>(RoArray<TSource> items, Func<TSource, TResult> selector) {
            Requires.NotNull(selector, nameof(selector));

            var length = items.Length;
            if (length == 0) {
                return Create<TResult>();
            }

            var newArray = new TResult[length];
            for (var i = 0; i < length; i++) {
                newArray[i] = selector(items[i]);
            }
            return new RoArray<TResult>(newArray);
        }

        /// <summary>
        /// Maps items[start] through items[start + length - 1] in order; start 2, length 3 maps
        /// elements 2, 3 and 4 into positions 0 to 2.
        /// </summary>
        public static RoArray<TResult> CreateRange<TSource, TResult>(RoArray<TSource> items, int start, int length, Func<TSource, TResult> selector) {
            var arrayLen = items.Length;

            Requires.Range(start >= 0 && start <= arrayLen, nameof(start), null);
            Requires.Range(length >= 0 && start + length <= arrayLen, nameof(length), null);
            Requires.NotNull(selector, nameof(selector));

            if (length == 0) {
                return Create<TResult>();
            }

            var newArray = new TResult[length];
            for (var i = 0; i < length; i++) {
                newArray[i] = selector(items[i + start]);
            }
            return new RoArray<TResult>(newArray);
        }

        /// <summary>
        /// The same arg is passed to every selector call alongside each element.
        /// </summary>
        public static RoArray<TResult> CreateRange<TSource, TArg, TResult>(RoArray<TSource> items, Func<TSource, TArg, TResult> selector, TArg arg) {
            Requires.NotNull(selector, nameof(selector));

            var length = items.Length;
            if (length == 0) {
                return Create<TResult>();
            }

            var newArray = new TResult[length];
            for (var i = 0; i < length; i++) {
                newArray[i] = selector(items[i], arg);
            }
            return new RoArray<TResult>(newArray);
        }

        public static RoArray<TResult> CreateRange<TSource, TArg, TResult>(RoArray<TSource> items, int start, int length, Func<TSource, TArg, TResult> selector, TArg arg) {
            var arrayLen = items.Length;

            Requires.Range(start >= 0 && start <= arrayLen, nameof(start), null);
            Requires.Range(length >= 0 && start + length <= arrayLen, nameof(length), null);
            Requires.NotNull(selector, nameof(selector));

            if (length == 0) {
                return Create<TResult>();
            }

            var newArray = new TResult[length];
            for (var i = 0; i < length; i++) {
                newArray[i] = selector(items[i + start], arg);
            }
            return new RoArray<TResult>(newArray);
        }

        /// <summary>
        /// The class constraint lets array covariance treat the TDerived[] as a T[], so no copy is
        /// made and both wrappers share one array.
        /// </summary>
        public static RoArray<T> Create<T, TDerived>(RoArray<TDerived> items) where TDerived : class, T {
            T[] arr = items.array;
            return new RoArray<T>(arr);
        }

        /// <summary>
        /// Array.BinarySearch needs the array sorted by the same ordering; a negative result is the
        /// bitwise complement of the index where value would be inserted.
        /// </summary>
        public static int BinarySearch<T>(this RoArray<T> array, T value) {
            return Array.BinarySearch(array.array, value);
        }

        public static int BinarySearch<T>(this RoArray<T> array, T value, IComparer<T> comparer) {
            return Array.BinarySearch(array.array, value, comparer);
        }

        public static int BinarySearch<T>(this RoArray<T> array, int index, int length, T value) {
            return Array.BinarySearch(array.array, index, length, value);
        }

        public static int BinarySearch<T>(this RoArray<T> array, int index, int length, T value, IComparer<T> comparer) {
            return Array.BinarySearch(array.array, index, length, value, comparer);
        }

        /// <summary>
        /// An empty list yields the shared Empty; otherwise ToArray copies the contents, leaving
        /// the list free to change afterwards.
        /// </summary>
        public static RoArray<T> ToRoArray<T>(this List<T> items) {
            if (items.Count == 0) {
                return Create<T>();
            }
            return new RoArray<T>(items.ToArray());
        }

        /// <summary>
        /// Unlike the List overload, there is no empty shortcut here.
        /// </summary>
        public static RoArray<T> ToRoArray<T>(this IEnumerable<T> items) {
            return new RoArray<T>(items.ToArray());
        }

        /// <summary>
        /// null gives the default wrapper, not Empty; Create(T[]) checks for null first, so from
        /// there only non-null arrays arrive.
        /// </summary>
        internal static RoArray<T> CreateDefensiveCopy<T>(T[] items) {
            if (items == null) {
                return default;
            }

            if (items.Length == 0) {
                return RoArray<T>.Empty;
            }

            var newArr = new T[items.Length];
            Array.Copy(items, newArr, items.Length);
            return new RoArray<T>(newArr);
        }
    }
}
