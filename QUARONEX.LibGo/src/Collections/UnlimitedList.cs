using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// An ArrayList that accepts long indexes and does not follow an actual ICollection API.
/// It is comprised of smaller arrays and as such doesn't allocate one large array that can sometimes be hard on garbage collection.
/// </summary>
public abstract class UnlimitedList<T> : IDisposable where T : unmanaged
{
	#region private data
	/// <summary>
	/// One spare array per thread, reused by the next block that needs data so that unloading and
	/// reloading does not allocate each time.
	/// </summary>
	[ThreadStatic] private static T[] unusedData;
	#endregion

	public static void ClearStaticCache()
	{
		unusedData = null;
	}

	#region static private methods
	/// <summary>
	/// refCount meaning: above 0 the block is pinned, 0 it is registered with the manager and can
	/// be unloaded, -1 its data is not in memory.
	/// </summary>
	private bool TryUnloadBlock(UnlimitedListBlock block)
	{
		// Uses TryEnter so the manager never blocks on a list that currently holds this block's
		// lock; a busy block just reports that it was not unloaded.
		if (Monitor.TryEnter(block.lockObject))
		{
			try
			{
				if (block.refCount == 0)
				{
					manager.UnregisterBlock(block);
					// Data that has not changed since it was last saved is not written again.
					if (!block.wasSaved)
					{
						saveData(block);
						block.wasSaved = true;
					}
					unusedData = block.data;
					block.data = null;
					block.refCount = -1; // so we know we can do without locks in some places
					return true;
				}
				return false;
			}
			finally
			{
				Monitor.Exit(block.lockObject);
			}
		}
		return false;
	}

	protected abstract void restoreData(UnlimitedListBlock block);

	protected abstract void saveData(UnlimitedListBlock block);

	public abstract void Dispose();

	#endregion

	#region private data
	protected readonly QUARONEX.LibGo.Helpers.ThreadSafeCacheManager manager;
	/// <summary>
	/// An index splits into block number (idx &gt;&gt; 16) and offset (idx &amp; 0xFFFF), e.g.
	/// 70000 is block 1, offset 4464.
	/// </summary>
	protected const int SHIFT = 16;
	protected const int BLOCKSIZE = 65536;
	protected const int MASK = BLOCKSIZE - 1;
	protected readonly int blockSizeInBytes;

	// holds our blocks of "extra" unallocated entries
	protected readonly List<UnlimitedListBlock> blocks;

	UnlimitedListBlock currentBlock;
	#endregion

	#region constructor
	/// <summary>
	/// Constructor, required to specify the object or value type we are contained within this list.
	/// You can specify a shared ThreadSafeCacheManager instance if desired.
	/// </summary>
	protected UnlimitedList(QUARONEX.LibGo.Helpers.ThreadSafeCacheManager manager, int elementSizeInBytes)
	{
		if (manager == null)
		{
			manager = new QUARONEX.LibGo.Helpers.ThreadSafeCacheManager("UnlimitedList", 50);
		}
		this.manager = manager;
		Count = 0;
		blockSizeInBytes = BLOCKSIZE * elementSizeInBytes;

		blocks = [];
		currentBlock = new UnlimitedListBlock(this, 0, blockSizeInBytes);
		initBlockData(currentBlock);
		blocks.Add(currentBlock);
		Capacity = BLOCKSIZE;
	}
	#endregion

	#region public properties

	/// <summary>
	/// How many items we have, not counting the "extra" ones which always start at Count and up.
	/// WARNING: "Count" here does not match the standard ICollection.Count since this is not a ICollection
	/// Instead, you would use the ICollection Count as Capacity which is just Count + Extra
	/// </summary>
	public long Count { get; private set; }

	/// <summary>
	/// Return how many elements we can hold in total, including "extras"
	/// </summary>
	public long Capacity { get; private set; }

	/// <summary>
	/// Override this to allocate an empty array for this block.
	/// </summary>
	public virtual void initBlockData(UnlimitedListBlock block)
	{
		// Takes this thread's spare array if there is one; the spare is not cleared, so
		// restoreData or the caller must fill every slot that will be read.
		block.data = unusedData;
		unusedData = null;
		if (block.data == null) block.data = new T[BLOCKSIZE];
	}
	#endregion

	#region public methods

	/// <summary>
	/// Add a new item to the end of the list
	/// </summary>
	public void Add(T val)
	{
		var idx = Count;
		Count++;
		// Count is raised first, so the setter below can reach the new block through
		// setCurrentBlock.
		if (Count > Capacity) addNewBlock();
		this[idx] = val;
	}


	/// <summary>
	/// Get or set the item at long index 'idx'
	/// </summary>
	public T this[long idx]
	{
		get
		{
			var newBlockIdx = (int)(idx >> SHIFT);
			// this check is only to improve performance
			if (newBlockIdx != currentBlock.blockIdx) setCurrentBlock(newBlockIdx);
			return currentBlock.data[(int)(idx & MASK)];
		}
		set
		{
			var newBlockIdx = (int)(idx >> SHIFT);
			// this check is only to improve performance
			if (newBlockIdx != currentBlock.blockIdx) setCurrentBlock(newBlockIdx);
			currentBlock.data[(int)(idx & MASK)] = value;
			// Any write marks the block dirty so that unloading saves it.
			currentBlock.wasSaved = false;
		}
	}

	/// <summary>
	/// Allocate 65,536 entries with X data per entry, so we don't have to do this too
	/// often.
	/// </summary>
	void addNewBlock()
	{
		var newBlock = new UnlimitedListBlock(this, blocks.Count, blockSizeInBytes);
		initBlockData(newBlock);
		blocks.Add(newBlock);
		Capacity += BLOCKSIZE;

		// The previous current block gives up its pin; it becomes unloadable only once nothing
		// else holds it.
		var blockToStealFrom = currentBlock;

		currentBlock = newBlock;
		lock (blockToStealFrom.lockObject)
		{
			blockToStealFrom.refCount--;
			if (blockToStealFrom.refCount == 0) manager.RegisterBlock(blockToStealFrom);
		}
	}

	/// <summary>
	/// This method attaches 'currentBlock' to the specified block 'blockIdx' if it is not already doing so.
	/// </summary>
	void setCurrentBlock(int blockIdx)
	{
		// reload this entry into memory, and pin it since ref count is now 1.
		var newBlock = blocks[blockIdx];
		lock (newBlock.lockObject)
		{
			// The block was unloaded: give it an array, read its data back, and pin it for this
			// list.
			if (newBlock.refCount == -1)
			{
				initBlockData(newBlock);
				restoreData(newBlock);
				newBlock.refCount = 1;
			}
			else
			{
				// A block at 0 is listed with the manager as unloadable; it has to leave that list
				// before it is pinned again.
				if (newBlock.refCount == 0) manager.UnregisterBlock(newBlock);
				// increment ref count so newBlock stays pinned to memory
				newBlock.refCount++;
			}
		}

		// pin currentBlock, release control of newBlock by decrementing ref count
		var blockToStealFrom = currentBlock;
		currentBlock = newBlock;
		lock (blockToStealFrom.lockObject)
		{
			blockToStealFrom.refCount--;
			if (blockToStealFrom.refCount == 0)
			{
				manager.RegisterBlock(blockToStealFrom);
			}
		}
	}
	#endregion

	/// <summary>
	/// Leaves currentBlock null, so the indexer cannot be used again after this call.
	/// </summary>
	protected void UnloadBlocks(bool discard)
	{
		// This is safe in all cases. We are either:
		// A) using currentBlock and are the ONLY ones using that set of objects
		//		so releasing it means any other threads wanting to use those objects will have to wait.
		// B) releasing currentBlock AND all other blocks in half a second.
		//		So any waiting threads will eventually get their stuff back.
		if (discard)
		{
			// if we are going to set the ref count to -1 (free) we need to mark them as saved.
			foreach (var block in blocks)
			{
				// With everything marked as saved, TryUnloadBlock drops the data without writing
				// it.
				block.wasSaved = true;
			}
		}
		var block1 = currentBlock;
		currentBlock = null;
		lock (block1.lockObject)
		{
			block1.refCount--;
			if (block1.refCount == 0) manager.RegisterBlock(block1);
		}

		var badBlocks = 0;
		foreach (var block in blocks)
		{
			// if for some reason there are badBlocks that weren't actually HELD, then we need to ignore them OR error out.
			if (block.data != null && !TryUnloadBlock(block))
			{
				badBlocks++;
			}
		}
		if (badBlocks > 0)
		{
			GlobalLog.LogError(LoggingStackTrace.Create(), $"{nameof(UnlimitedList<T>)}: could not unload {badBlocks} blocks.");
		}
	}

	#region unlimitedDataBlock
	/// <summary>
	/// Holds a block of data
	/// </summary>
	public sealed class UnlimitedListBlock : BaseCachedBlock
	{
		public int blockIdx;
		public readonly object lockObject = new();

		public int refCount = 1;
		readonly UnlimitedList<T> list;
		public T[] data;
		public bool wasSaved = false;
		public UnlimitedListBlock(UnlimitedList<T> list, int blockIdx, int sizeInBytes) : base(sizeInBytes)
		{
			this.list = list;
			this.blockIdx = blockIdx;
		}

		public override bool TryUnloadBlock()
		{
			return list.TryUnloadBlock(this);
		}
	}
	#endregion
}
