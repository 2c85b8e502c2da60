/*
 * Pools equal-sized pinned blocks for reuse. GetBlock pops the most recently returned block, or
 * allocates a new one through PinnedAllocator with the stored mode when the cache is empty.
 * ReturnBlock and ReturnBlocks check each block's size and push it back. ClearCache, and Dispose
 * through it, dispose every idle block. The list is the only shared state, and every access locks
 * on it.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// Allocates pinned data for fixed sizes, and reuses the allocated memory (essentially like a memory pool).
/// </summary>
public class PinnedDataCache : IDisposable
{
    /// <summary>
    /// Blocks are allocated as bytes, so this is both the element count and the byte size that
    /// every returned block must report.
    /// </summary>
    public readonly int SizePerBlock;
    private readonly PinnedAllocatorMode allocatorMode;
    private readonly List<PinnedData> cache = new();

    public PinnedDataCache(int sizePerBlock, PinnedAllocatorMode allocatorMode)
    {
        SizePerBlock = sizePerBlock;
        this.allocatorMode = allocatorMode;
    }

    public PinnedData GetBlock()
    {
        lock (cache) {
            if (cache.Count > 0) {
                // Taking from the end means RemoveAt shifts nothing, and reuse is last-in,
                // first-out.
                var idx = cache.Count-1;
                var data = cache[idx];
                cache.RemoveAt(idx);
                return data;
            }
        }
        // This runs outside the lock, so concurrent misses each allocate their own block.
        return PinnedAllocator.Allocate<byte>(SizePerBlock, false, allocatorMode);
    }

    public void ReturnBlock(PinnedData block)
    {
        if (block.SizeInBytes != SizePerBlock)
            throw new Exception("Returned block must have matching size.");
        lock (cache) {
            cache.Add(block);
        }
    }

    public void ReturnBlocks<TL>(TL blocks) where TL : IEnumerable<PinnedData> {
        lock (cache) {
            foreach (var block in blocks) {
                // If a block's size does not match, the exception leaves the earlier blocks of the
                // sequence in the cache.
                if (block.SizeInBytes != SizePerBlock)
                        throw new Exception("Returned block must have matching size.");
                cache.Add(block);
            }
        }
    }

    public void ClearCache()
    {
        lock (cache) {
            // Only idle blocks are disposed; the cache does not know about blocks that callers
            // still hold.
            foreach (var data in cache)
                data.Dispose();
            cache.Clear();
        }
    }

    public void Dispose()
    {
        ClearCache();
    }
}
