using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// The extent cut into parts of at most partSize, row by row.
	/// </summary>
	public sealed class SplittedIndexExtentParts : IndexExtentParts
	{
		readonly IndexExtent extent;
		readonly Index2 partSize;

		public SplittedIndexExtentParts(in IndexExtent extent, in Index2 partSize)
		{
			this.extent = extent;
			this.partSize = partSize;
		}

		public override long GetPartCount() => extent.isEmpty ? 0 :
			(long)((extent.Width + partSize.X - 1) / partSize.X) * ((extent.Height + partSize.Y - 1) / partSize.Y);

		public override IEnumerable<IndexExtent> EnumerateParts() => IndexExtent.EnumerateParts(extent, partSize.X, partSize.Y);
	}
}
