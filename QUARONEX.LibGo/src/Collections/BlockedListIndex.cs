namespace QUARONEX.LibGo.Collections;

/// <summary>
/// A position in a SortedBlockedList: the block and the element inside that block.
/// </summary>
public readonly struct BlockedListIndex
{
	public readonly int Block;
	public readonly int Element;

	public BlockedListIndex(int block, int element)
	{
		Block = block;
		Element = element;
	}
}
