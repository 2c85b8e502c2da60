using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// No part: the requested extent lies outside the band.
	/// </summary>
	public sealed class EmptyBlockIndexExtentParts : BlockIndexExtentParts
	{
		public override long GetPartCount() => 0;

		public override IndexExtent Extent => IndexExtent.Empty;

		public override IEnumerable<(Index2 Index, IndexExtent IndexExtent)> EnumerateParts() => Enumerable.Empty<(Index2, IndexExtent)>();
	}
}
