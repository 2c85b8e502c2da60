using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Simple container type to wraps an item of another type by adding a processed flag so we don't need to have an additional local Hashset that needs to be queried.
    /// </summary>
    /// <typeparam name="T">the item Type</typeparam>
    public class ProcessedEntry<T>
    {
        /// <summary>
        /// The wrapped item.
        /// </summary>
        public readonly T Item;
        /// <summary>
        /// Determines if the item was processed.
        /// </summary>
        public bool Processed;

        /// <summary>
        /// Create an instance and wrap a given item.
        /// </summary>
        /// <param name="item">The item to wrap</param>
        public ProcessedEntry(T item)
        {
            // Processed starts false.
            Item = item;
        }
    }
}
