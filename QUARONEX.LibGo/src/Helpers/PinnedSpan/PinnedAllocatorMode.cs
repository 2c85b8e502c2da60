using System;

namespace QUARONEX.LibGo.Helpers.PinnedSpan
{
	/// <summary>
	/// The low three bits choose the allocator and the higher bits add pressure and alignment
	/// options.
	/// </summary>
	[Flags]
	public enum PinnedAllocatorMode
	{
		/// <summary>
		/// Maps to UnmanagedPooled
		/// </summary>
		Default = 0 ,

		/// <summary>
		/// Faster than unmanaged allocation for new allocated memory, may lead to performance penalty for repeated allocations and freeing.
		/// Memory not freed is deallocated at gc or application close. 
		/// Unmanaged memory is not overcommitted.
		/// Can cause image load failure.
		/// Used if during create of span a new span is necessary.
		/// If the creator was a pooled span, the new memory gets also pooled, otherwise directly freed.  
		/// </summary>
		Managed = 1 ,

		/// <summary>
		/// Pooled uncommitted Memory.
		/// Same as Unmanaged, but pooled.
		/// </summary>
		ManagedPooled = 2 ,

		/// <summary>
		/// Fastest allocator, slower for cyclic deallocation of memory, but reallocation benefits of LibGoMemoryPool.
		/// Memory not freed is deallocated at gc or application close. 
		/// Unmanaged memory is overcommitted.
		/// Can cause out-of-memory exception.
		/// Used if during create of span a new span is necessary.
		/// The span is pooled or directly freed (useful for one-time load).
		/// On Windows the execution is slow (see https://www.reddit.com/r/golang/comments/5rph8t/why_is_go_so_damn_slow_to_start_up_on_windows/)
		/// </summary>
		Native = 4 ,

		/// <summary>Masks Managed, ManagedPooled, Native</summary>
		BaseModeMask  = 7 ,
		/// <summary>
		/// Shares the Native bit, so BaseModeMask still yields Native while bit eight adds GC
		/// memory pressure.
		/// </summary>
		NativeWithMemoryPressure = Native | 8,

		/// <summary>Aligns the start address to 16 byte</summary>
		Aligned16 = 16 ,

		/// <summary>Aligns the start address to 32 byte</summary>
		Aligned32 = 32 ,

		/// <summary>Aligns the start address to 64 byte</summary>
		Aligned64 = 64 ,

		/// <summary>
		/// Masks Aligned16, Aligned32, Aligned64 </summary>
		AlignedMask  = Aligned16 | Aligned32 | Aligned64,

		Align16 = Aligned16,
		Align32 = Aligned32,
		Align64 = Aligned64,
		ExtraModeMask = AlignedMask,

		/// <summary>
		/// Asks the creator of a texture's memory to keep it addressable by Direct3D.
		/// </summary>
		EnsureAddressingIsPossibleInD3D = 128
	}
}
