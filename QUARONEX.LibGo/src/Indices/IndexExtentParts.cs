using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// An extent cut into parts, e.g. to report progress or run the parts on several threads.
	/// </summary>
	public abstract class IndexExtentParts
	{
		public abstract long GetPartCount();

		public abstract IEnumerable<IndexExtent> EnumerateParts();

		/// <summary>
		/// Cuts the extent into square parts of at most maxPartSize a side; the side is halved
		/// while that gives fewer than minPartCount parts (e.g. one per worker thread) and stays
		/// at least minPartSize.
		/// </summary>
		public static IndexExtentParts GetParts(in IndexExtent extent, int maxPartSize, int minPartCount = 1, int minPartSize = 1)
		{
			int size = maxPartSize;
			while (size / 2 >= minPartSize && countParts(extent, size) < minPartCount)
				size /= 2;
			return new SplittedIndexExtentParts(in extent, new Index2(size, size));
		}

		static long countParts(in IndexExtent extent, int size) =>
			extent.isEmpty ? 0 : (long)((extent.Width + size - 1) / size) * ((extent.Height + size - 1) / size);
	}
}
