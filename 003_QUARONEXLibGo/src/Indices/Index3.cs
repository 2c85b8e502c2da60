using System;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// An index or size of three ints
	/// </summary>
	public struct Index3 : IEquatable<Index3>
	{
		public int X;
		public int Y;
		public int Z;

		public Index3(int _X, int _Y, int _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public Index3(Index2 xy, int _Z)
		{
			X = xy.X;
			Y = xy.Y;
			Z = _Z;
		}

		[Pure]
		public readonly bool Equals(Index3 other) => X == other.X && Y == other.Y && Z == other.Z;

		[Pure]
		public override readonly bool Equals(object obj) => obj is Index3 other && Equals(other);

		[Pure]
		public override readonly int GetHashCode() => (((X * 397) ^ Y) * 397) ^ Z;

		public static bool operator ==(in Index3 left, in Index3 right) => left.Equals(right);

		public static bool operator !=(in Index3 left, in Index3 right) => !left.Equals(right);

		[Pure]
		public override readonly string ToString() => $"Index3 [{X}, {Y}, {Z}]";
	}
}
