using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A pixel or block index of two ints: X is the column, Y the row
	/// </summary>
	public struct Index2 : IEquatable<Index2>
	{
		public static readonly Index2 Zero = new Index2(0, 0);

		public int X;
		public int Y;

		public Index2(int _X, int _Y)
		{
			X = _X;
			Y = _Y;
		}

		[Pure]
		public readonly bool Equals(Index2 other) => X == other.X && Y == other.Y;

		[Pure]
		public override readonly bool Equals(object obj) => obj is Index2 other && Equals(other);

		[Pure]
		public override readonly int GetHashCode() => (X * 397) ^ Y;

		[Pure]
		public override readonly string ToString() => $"Index2 [{X}, {Y}]";

		public static Index2 operator -(in Index2 value) => new Index2(-value.X, -value.Y);

		/// <summary>
		/// Divides each component by the divisor's, rounding up: (10, 7) by (4, 4) gives (3, 2)
		/// </summary>
		[Pure]
		public readonly Index2 DivRoundUp(Index2 divisor)
		{
			return new Index2((X + divisor.X - 1) / divisor.X, (Y + divisor.Y - 1) / divisor.Y);
		}

		/// <summary>
		/// True when (x, y) lies within the squared distance multC of this index
		/// </summary>
		[Pure]
		public readonly bool isInRange(int x, int y, double multC)
		{
			long dx = (long)X - x;
			long dy = (long)Y - y;
			return dx * dx + dy * dy <= multC;
		}

		/// <summary>
		/// Creates the offsets of a circle of the given radius, ordered row by row with X running fastest.
		/// An offset (dx, dy) belongs to the circle when dx*dx + dy*dy &lt;= radius*(radius+1).
		/// arr0 holds the whole circle; arr1 only the offsets the circle of the pixel above (0,-1) does not cover,
		/// arr2 only those the circle of the left pixel (-1,0) does not cover, arr3 those neither covers.
		/// </summary>
		public static void createCircleIndicesXFast(int radius, out Index2[] arr0, out Index2[] arr1, out Index2[] arr2, out Index2[] arr3)
		{
			long limit = (long)radius * (radius + 1);
			bool inCircle(int dx, int dy) => (long)dx * dx + (long)dy * dy <= limit;

			var l0 = new List<Index2>();
			var l1 = new List<Index2>();
			var l2 = new List<Index2>();
			var l3 = new List<Index2>();
			for (int dy = -radius; dy <= radius; dy++)
			{
				for (int dx = -radius; dx <= radius; dx++)
				{
					if (!inCircle(dx, dy))
						continue;

					var idx = new Index2(dx, dy);
					l0.Add(idx);
					bool byUpper = inCircle(dx, dy + 1);
					bool byLeft = inCircle(dx + 1, dy);
					if (!byUpper)
						l1.Add(idx);
					if (!byLeft)
						l2.Add(idx);
					if (!byUpper && !byLeft)
						l3.Add(idx);
				}
			}
			arr0 = l0.ToArray();
			arr1 = l1.ToArray();
			arr2 = l2.ToArray();
			arr3 = l3.ToArray();
		}
	}
}
