namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Head marker of the cache list. Start.next is always the least recently used block.
    /// </summary>
    public sealed class CacheBlockSentinelStart : BaseCacheBlock
    {
        public override int SizeInBytes => 1;
    }

    /// <summary>
    /// Tail marker of the cache list. End.prev is always the most recently used block.
    /// </summary>
    public sealed class CacheBlockSentinelEnd : BaseCacheBlock
    {
        public override int SizeInBytes => 2;
    }

    /// <summary>
    /// Node of a doubly linked LRU list that sits between the two sentinels. A block is in the list
    /// only while next and prev are both set.
    /// </summary>
    public abstract class BaseCacheBlock
    {
        /// <summary>
        /// Maximum value of <see cref="usage"/>
        /// </summary>
        public const byte BlockUsageMax = 255;

        /// <summary>
        /// Minimum value of <see cref="usage"/>
        /// </summary>
        public const byte BlockUsageNone = 0;

        public BaseCacheBlock next;
        public BaseCacheBlock prev;

        public abstract int SizeInBytes { get; }

        /// <summary>
        /// Appends the block just before End, so it becomes the most recently used. The block must
        /// not already be in a list.
        /// </summary>
        public virtual void loadData(CacheBlockSentinelEnd end)
        {
            // set neighbors
            prev = end.prev;
            next = end;

            // set neighbors of neighbors
            prev.next = this;
            end.prev = this;
        }

        /// <summary>
        /// Unlinks the block and clears its links. Calling this again throws, because prev is then
        /// null.
        /// </summary>
        public virtual void unloadData()
        {
            // remove me from the neighbors
            prev.next = next;
            next.prev = prev;
            prev = null;
            next = null;
        }

        /// <summary>
        /// Moves a block that is already linked to the tail, so it is now the most recently used.
        /// The order of steps matters: unlink first, then relink before End.
        /// </summary>
        public void access(CacheBlockSentinelEnd end)
        {
            // remove me from the neighbors
            prev.next = next;
            next.prev = prev;

            // set neighbors
            prev = end.prev;
            next = end;

            // set neighbors of neighbors
            prev.next = this;
            end.prev = this;
        }
    }
}
