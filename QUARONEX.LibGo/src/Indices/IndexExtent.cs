using System;
using System.Collections.Generic;
using System.Globalization;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A rectangle of pixel or block indices; Start and End are both inclusive
	/// </summary>
	public struct IndexExtent : IEquatable<IndexExtent>
	{
		/// <summary>
		/// Holds no index; Include on it gives the included extent
		/// </summary>
		public static readonly IndexExtent Empty = new IndexExtent(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);

		public Index2 Start;
		public Index2 End;

		public IndexExtent(int startX, int startY, int endX, int endY)
		{
			Start = new Index2(startX, startY);
			End = new Index2(endX, endY);
		}

		public IndexExtent(Index2 start, Index2 end)
		{
			Start = start;
			End = end;
		}

		public readonly int Width => End.X - Start.X + 1;

		public readonly int Height => End.Y - Start.Y + 1;

		public readonly Index2 Size => new Index2(Width, Height);

		public readonly bool isEmpty => End.X < Start.X || End.Y < Start.Y;

		/// <summary>
		/// The number of indices inside, 0 when empty
		/// </summary>
		public readonly long TotalNumber => isEmpty ? 0 : (long)Width * Height;

		public static IndexExtent Intersect(in IndexExtent a, in IndexExtent b)
		{
			return new IndexExtent(Math.Max(a.Start.X, b.Start.X), Math.Max(a.Start.Y, b.Start.Y),
				Math.Min(a.End.X, b.End.X), Math.Min(a.End.Y, b.End.Y));
		}

		public static bool Intersects(in IndexExtent a, in IndexExtent b)
		{
			return !a.isEmpty && !b.isEmpty &&
				a.Start.X <= b.End.X && b.Start.X <= a.End.X &&
				a.Start.Y <= b.End.Y && b.Start.Y <= a.End.Y;
		}

		[Pure]
		public readonly bool Contains(Index2 index)
		{
			return index.X >= Start.X && index.X <= End.X && index.Y >= Start.Y && index.Y <= End.Y;
		}

		/// <summary>
		/// Moves Start and End by (x, y)
		/// </summary>
		public void Offset(int x, int y)
		{
			Start.X += x;
			Start.Y += y;
			End.X += x;
			End.Y += y;
		}

		/// <summary>
		/// Widens the extent by <paramref name="border"/> cells on each side.
		/// </summary>
		public void Expand(int border)
		{
			Start.X -= border;
			Start.Y -= border;
			End.X += border;
			End.Y += border;
		}

		/// <summary>
		/// Adds startOffset to Start and endOffset to End, e.g. a filter's extent (-1,-1)..(1,1)
		/// widens the extent by one pixel on each side.
		/// </summary>
		public void Adjust(Index2 startOffset, Index2 endOffset)
		{
			Start.X += startOffset.X;
			Start.Y += startOffset.Y;
			End.X += endOffset.X;
			End.Y += endOffset.Y;
		}

		/// <summary>
		/// Cuts the extent into parts of at most partWidth x partHeight, row by row
		/// </summary>
		public static IEnumerable<IndexExtent> EnumerateParts(IndexExtent extent, int partWidth, int partHeight)
		{
			if (extent.isEmpty)
				yield break;
			for (int y = extent.Start.Y; y <= extent.End.Y; y += partHeight)
			{
				int endY = (int)Math.Min((long)y + partHeight - 1, extent.End.Y);
				for (int x = extent.Start.X; x <= extent.End.X; x += partWidth)
				{
					int endX = (int)Math.Min((long)x + partWidth - 1, extent.End.X);
					yield return new IndexExtent(x, y, endX, endY);
					if (endX == extent.End.X)
						break;
				}
				if (endY == extent.End.Y)
					break;
			}
		}

		/// <returns>Start.X Start.Y End.X End.Y, separated by spaces</returns>
		[Pure]
		public readonly string EncodeToString()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			return $"{Start.X.ToString(ci)} {Start.Y.ToString(ci)} {End.X.ToString(ci)} {End.Y.ToString(ci)}";
		}

		public static IndexExtent DecodeFromString(string str)
		{
			try
			{
				var splits = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (splits.Length != 4)
					throw new ArgumentException("String does not split in 4 parts.");
				CultureInfo ci = CultureInfo.InvariantCulture;
				return new IndexExtent(int.Parse(splits[0], ci), int.Parse(splits[1], ci), int.Parse(splits[2], ci), int.Parse(splits[3], ci));
			}
			catch (Exception ex)
			{
				throw new Exception($"Could not decode index extent from '{str}'", ex);
			}
		}

		/// <summary>
		/// Grows this extent to cover other as well; an empty other leaves it unchanged
		/// </summary>
		public void Include(in IndexExtent other)
		{
			if (other.isEmpty)
				return;
			Start.X = Math.Min(Start.X, other.Start.X);
			Start.Y = Math.Min(Start.Y, other.Start.Y);
			End.X = Math.Max(End.X, other.End.X);
			End.Y = Math.Max(End.Y, other.End.Y);
		}

		/// <summary>
		/// Grows this extent to cover the index (x, y) as well; Empty becomes that single index.
		/// </summary>
		public void Include(int x, int y)
		{
			Start.X = Math.Min(Start.X, x);
			Start.Y = Math.Min(Start.Y, y);
			End.X = Math.Max(End.X, x);
			End.Y = Math.Max(End.Y, y);
		}

		[Pure]
		public readonly bool Equals(IndexExtent other) => Start.Equals(other.Start) && End.Equals(other.End);

		[Pure]
		public override readonly bool Equals(object obj) => obj is IndexExtent other && Equals(other);

		[Pure]
		public override readonly int GetHashCode() => (Start.GetHashCode() * 397) ^ End.GetHashCode();

		[Pure]
		public override readonly string ToString() => $"IndexExtent [{Start.X}, {Start.Y}] - [{End.X}, {End.Y}]";
	}
}
