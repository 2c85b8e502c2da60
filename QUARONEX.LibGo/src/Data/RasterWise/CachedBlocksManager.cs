using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.RasterWise
{
    /// <summary>
    /// A node in a doubly linked list of cached blocks; next and prev are maintained by the owning
    /// list.
    /// </summary>
    public abstract class BaseCachedBlock
    {
        public BaseCachedBlock next;
        public BaseCachedBlock prev;
        public readonly int SizeInBytes;
        protected BaseCachedBlock(int sizeInBytes)
        {
            SizeInBytes = sizeInBytes;
        }
        /// <summary>
        /// only call from CachedBlocks, from within the implace lock!
        /// always returns false when the block currently cannot be unset
        /// </summary>
        public abstract bool TryUnloadBlock();
    }
    /// <summary>
    /// The start and end sentinels bound the list and are never unloaded, so unloading them throws.
    /// </summary>
    public sealed class CachedBlockSentinelStart : BaseCachedBlock
    {
        public CachedBlockSentinelStart() : base(0) { }
        public override bool TryUnloadBlock() { throw new NotSupportedException(); }
    }
    public sealed class CachedBlockSentinelEnd : BaseCachedBlock
    {
        public CachedBlockSentinelEnd() : base(0) { }
        public override bool TryUnloadBlock() { throw new NotSupportedException(); }
    }
}
