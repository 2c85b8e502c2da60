/*
 * Holds a mutable pair of doubles used as 2D points and directions, with component-wise and scalar
 * arithmetic, mixing with Index2 pairs, lexicographic ordering and lifting into 3D. Operators take
 * their arguments by in reference and return new values. Equality is exact, so tolerance checks go
 * through CoordinatePrecision instead.
 */
using System;
using System.Numerics;
using Vector2 = System.Numerics.Vector2;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// Representation of a vector of length 2 over doubles with all kinds of properties and operators
	/// </summary>
	public partial struct DVector2 : IEquatable<DVector2>, IComparable<DVector2>
	{
		public static readonly DVector2 UnitX = new DVector2(1, 0);
		public static readonly DVector2 UnitY = new DVector2(0, 1);
		public static readonly DVector2 Zero = new DVector2(0, 0);
		public static readonly DVector2 One = new DVector2(1, 1);

		public double X;
		public double Y;

		public DVector2(double _XY)
		{
			X = _XY;
			Y = _XY;
		}

		public DVector2(double _X, double _Y)
		{
			X = _X;
			Y = _Y;
		}

		public DVector2(Indices.Index2 index)
		{
			X = index.X;
			Y = index.Y;
		}

		/// <summary>
		/// Reads only the first two elements; a shorter array throws IndexOutOfRangeException.
		/// </summary>
		public DVector2(double[] buffer)
		{
			X = buffer[0];
			Y = buffer[1];
		}

		[Pure]
		public readonly int CompareTo(DVector2 b)
		{
			// Orders by X, then by Y when X ties; e.g. (1,5) against (1,2) compares 5 with 2 and
			// returns a positive value.
			return X == b.X ? Y.CompareTo(b.Y) : X.CompareTo(b.X);
		}

		[Pure]
		public override readonly int GetHashCode()
		{
			// Equal X and Y always hash alike, which keeps this consistent with the exact equality
			// operator.
			return (X.GetHashCode() * 397) ^ Y.GetHashCode();
		}

		[Pure]
		public override readonly string ToString() => $"DVector2 [{X}, {Y}]";

		public static DVector2 operator +(in DVector2 left, in DVector2 right)
		{
			return new DVector2(left.X + right.X, left.Y + right.Y);
		}


		public static DVector2 operator +(in DVector2 left, in Indices.Index2 right)
		{
			return new DVector2(left.X + right.X, left.Y + right.Y);
		}

		public static DVector2 operator +(in Indices.Index2 left, in DVector2 right)
		{
			return new DVector2(left.X + right.X, left.Y + right.Y);
		}

		public static DVector2 operator -(in DVector2 vec)
		{
			return new DVector2(-vec.X, -vec.Y);
		}

		public static DVector2 operator -(in DVector2 left, in DVector2 right)
		{
			return new DVector2(left.X - right.X, left.Y - right.Y);
		}

		public static DVector2 operator -(in DVector2 left, in Indices.Index2 right)
		{
			return new DVector2(left.X - right.X, left.Y - right.Y);
		}

		public static DVector2 operator -(in Indices.Index2 left, in DVector2 right)
		{
			return new DVector2(left.X - right.X, left.Y - right.Y);
		}

		public static DVector2 operator *(in DVector2 left, double right)
		{
			return new DVector2(left.X * right, left.Y * right);
		}

		/// <summary>
		/// Multiplies component by component rather than forming a dot product; e.g. (2,3)*(4,5)
		/// gives (8,15).
		/// </summary>
		public static DVector2 operator *(in DVector2 left, in DVector2 right)
		{
			return new DVector2(left.X * right.X, left.Y * right.Y);
		}

		public static DVector2 operator *(in DVector2 left, in Indices.Index2 right)
		{
			return new DVector2(left.X * right.X, left.Y * right.Y);
		}

		public static DVector2 operator *(double right, in DVector2 left)
		{
			return new DVector2(left.X * right, left.Y * right);
		}

		public static bool operator ==(in DVector2 left, in DVector2 right)
		{
			// Exact floating-point comparison with no tolerance, so NaN components never compare
			// equal.
			return left.X == right.X && left.Y == right.Y;
		}

		public static bool operator !=(in DVector2 left, in DVector2 right)
		{
			return left.X != right.X || left.Y != right.Y;
		}

		public static double Dot(in DVector2 left, in DVector2 right)
		{
			return left.X * right.X + left.Y * right.Y;
		}

		public static double Cross(in DVector2 left, in DVector2 right)
		{
			// Returns the Z component of the 3D cross product: positive when right turns
			// counterclockwise from left, e.g. (1,0) and (0,1) give 1.
			return left.X * right.Y - left.Y * right.X;
		}

		public static DVector2 Max(in DVector2 a, in DVector2 b)
		{
			return new DVector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		}

		public static DVector2 Min(in DVector2 a, in DVector2 b)
		{
			return new DVector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
		}

		public static DVector2 Normalize(in DVector2 d)
		{
			// A zero-length input makes both divisions 0/0, so the result has NaN components.
			var res = d.Length();
			return new DVector2(d.X / res, d.Y / res);
		}

		public static DVector2 Scale(in DVector2 a, in DVector2 b)
		{
			return new DVector2(a.X * b.X, a.Y * b.Y);
		}

		public static DVector2 InvScale(in DVector2 a, in DVector2 b)
		{
			// A zero component in b yields an infinity or NaN in that component.
			return new DVector2(a.X / b.X, a.Y / b.Y);
		}

		public readonly double Length()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		public readonly double LengthSq()
		{
			return (X * X + Y * Y);
		}

		public readonly DVector3 getVec3()
		{
			// Lifts the point into the Z=0 plane.
			return new DVector3(X, Y, 0);
		}

		public readonly DVector3 getVec3(double Z)
		{
			return new DVector3(X, Y, Z);
		}
	}
}
