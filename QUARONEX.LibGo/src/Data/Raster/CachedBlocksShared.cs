/*
 * Keeps a shared pool of up to 50 pixel arrays that cached blocks can reuse. ReturnBlock adds an
 * array under a lock on the pool, and an array that does not fit is left to the garbage collector.
 * ArrayHeader and ArrayInfo carry the length and type of the pooled arrays for each pixel type.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
#pragma warning disable 1591

namespace QUARONEX.LibGo.Data.Raster;

public static partial class CachedBlocksShared
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct ArrayHeader {
		public nuint type;
		public nuint length;
	}

	private static partial class ArrayInfo<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
	{
		public static readonly nuint ArrayLength = new UIntPtr((uint)Blocks<TPixelType>.QSIZE);
		public static readonly nuint ArrayType = determineArrayType();
	}

	internal static readonly object[] cachedBlocks = new object[50];
	internal static int count = 0;

	public static void ReturnBlock<TPixelType>(TPixelType[] block) where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>{
		if (block != null) 
			lock (cachedBlocks) {
				// Once all 50 slots are filled, further returned arrays are not kept.
				if (count < cachedBlocks.Length) {
					cachedBlocks[count] = block;
					count++;
				}
			}
	}
}
