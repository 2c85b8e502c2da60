/*
 * Holds one contiguous slice of a shared geometry array plus its union result. Each constructor
 * call takes the next slice of length/count + 1 items, clamped to the array end, and advances
 * start.
 */
using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.SqlGeometry
{
	internal sealed class UnionAggregateWorkItem
	{
		internal readonly DGeometry[] geometries;

		internal readonly int startIndex;
		internal readonly int stopIndex;

		internal Microsoft.SqlServer.Types.SqlGeometry Result;

		public UnionAggregateWorkItem(int numWorkItems, DGeometry[] geometries, ref int start)
		{
			this.geometries = geometries;

			startIndex = start;

			stopIndex = Math.Min(startIndex + 1 + geometries.Length / numWorkItems, geometries.Length);

			start = stopIndex;
		}
	}
}
