using System;
using System.Globalization;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// Representation of a vector of length 3 over doubles with all kinds of properties and operators
	/// </summary>
	public partial struct DVector3 : IEquatable<DVector3>
	{
		public static readonly DVector3 UnitX = new DVector3(1, 0, 0);
		public static readonly DVector3 UnitY = new DVector3(0, 1, 0);
		public static readonly DVector3 UnitZ = new DVector3(0, 0, 1);
		public static readonly DVector3 Zero = new DVector3(0, 0, 0);
		public static readonly DVector3 One = new DVector3(1, 1, 1);

		public double X;
		public double Y;
		public double Z;

		public DVector3(double _XYZ)
		{
			X = _XYZ;
			Y = _XYZ;
			Z = _XYZ;
		}

		public DVector3(double _X, double _Y, double _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public DVector3(double[] buffer)
		{
			// The buffer needs at least three entries; any further entries are ignored.
			X = buffer[0];
			Y = buffer[1];
			Z = buffer[2];
		}

		[Pure]
		public readonly bool Equals(DVector3 other)
		{
			return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
		}

		[Pure]
		public override readonly bool Equals(object obj)
		{
			return obj is DVector3 other && Equals(other);
		}

		[Pure]
		public override readonly int GetHashCode()
		{
			return ((X.GetHashCode() * 397) ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
		}

		[Pure]
		public override readonly string ToString() => $"DVector3 [{X}, {Y}, {Z}]";

		/// <returns>The vector encoded as space separated 64 bit floating point.</returns>
		[Pure]
		public readonly string EncodeToString()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			return $"{X.ToString(ci)} {Y.ToString(ci)} {Z.ToString(ci)}";
		}

		public static DVector3 DecodeFromString(string str)
		{
			try
			{
				var splits = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (splits.Length != 3)
					throw new ArgumentException("String does not split in 3 parts.");
				CultureInfo ci = CultureInfo.InvariantCulture;
				return new DVector3(double.Parse(splits[0], ci), double.Parse(splits[1], ci), double.Parse(splits[2], ci));
			}
			catch (Exception ex)
			{
				throw new Exception($"Could not decode vector from '{str}'", ex);
			}
		}

		public static DVector3 operator +(in DVector3 left, in DVector3 right)
		{
			return new DVector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		}

		public static DVector3 operator -(in DVector3 vec)
		{
			return new DVector3(-vec.X, -vec.Y, -vec.Z);
		}

		public static DVector3 operator -(in DVector3 left, in DVector3 right)
		{
			return new DVector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		}

		public static DVector3 operator *(in DVector3 left, in DVector3 right)
		{
			// This is a component-wise product, not the dot product; see Dot.
			return new DVector3(left.X * right.X, left.Y * right.Y, left.Z * right.Z);
		}

		public static DVector3 operator *(in DVector3 left, double right)
		{
			return new DVector3(left.X * right, left.Y * right, left.Z * right);
		}

		public static DVector3 operator /(in DVector3 left, in DVector3 right)
		{
			// Component-wise; a zero component in right gives an infinite or NaN result on that axis.
			return new DVector3(left.X / right.X, left.Y / right.Y, left.Z / right.Z);
		}

		public static bool operator ==(in DVector3 left, in DVector3 right)
		{
			// Exact comparison: NaN components never compare equal, and 0.0 equals -0.0.
			return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
		}

		public static bool operator !=(in DVector3 left, in DVector3 right)
		{
			return left.X != right.X || left.Y != right.Y || left.Z != right.Z;
		}

		public static double Dot(in DVector3 left, in DVector3 right)
		{
			return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
		}

		public static DVector3 Cross(in DVector3 left, in DVector3 right)
		{
			// Right-handed: UnitX x UnitY gives UnitZ. Parallel vectors give Zero.
			return new DVector3(
				left.Y * right.Z - left.Z * right.Y,
				left.Z * right.X - left.X * right.Z,
				left.X * right.Y - left.Y * right.X);
		}

		public static DVector3 Max(in DVector3 a, in DVector3 b)
		{
			return new DVector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
		}

		public static DVector3 Min(in DVector3 a, in DVector3 b)
		{
			return new DVector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
		}

		public static DVector3 Scale(in DVector3 a, in DVector3 b)
		{
			return new DVector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
		}

		/// <summary>
		/// Transforms the point by the homogeneous matrix as a row vector (x, y, z, 1) and divides by
		/// the resulting w, so projective matrices are applied in full.
		/// </summary>
		public static DVector3 TransformCoordinate(in DVector3 coordinate, in Matrix4X4<double> transform)
		{
			double x = coordinate.X * transform.M11 + coordinate.Y * transform.M21 + coordinate.Z * transform.M31 + transform.M41;
			double y = coordinate.X * transform.M12 + coordinate.Y * transform.M22 + coordinate.Z * transform.M32 + transform.M42;
			double z = coordinate.X * transform.M13 + coordinate.Y * transform.M23 + coordinate.Z * transform.M33 + transform.M43;
			double w = coordinate.X * transform.M14 + coordinate.Y * transform.M24 + coordinate.Z * transform.M34 + transform.M44;
			return new DVector3(x / w, y / w, z / w);
		}

		/// <summary>
		/// Transforms every point of <paramref name="source"/> into the same index of
		/// <paramref name="destination"/>; both may be the same span.
		/// </summary>
		public static void TransformCoordinates(ReadOnlySpan<DVector3> source, in Matrix4X4<double> transform, Span<DVector3> destination)
		{
			if (destination.Length < source.Length)
				throw new ArgumentException("Destination is shorter than source.", nameof(destination));
			for (int i = 0; i < source.Length; i++)
				destination[i] = TransformCoordinate(source[i], transform);
		}

		/// <summary>
		/// Ray against the plane of all points p with Dot(normal, p) + d = 0. On a hit,
		/// <paramref name="distance"/> is the ray parameter of the hit point (in units of
		/// <paramref name="direction"/>); a ray parallel to the plane or pointing away from it misses.
		/// </summary>
		public static bool RayIntersectsPlane(in DVector3 position, in DVector3 direction, in DVector3 normal, double d, out double distance)
		{
			double direct = Dot(normal, direction);
			if (Math.Abs(direct) < 1e-14)
			{
				distance = 0;
				return false;
			}

			distance = (-d - Dot(normal, position)) / direct;
			if (distance < 0)
			{
				distance = 0;
				return false;
			}

			return true;
		}

		public readonly DVector3 Scale(in DVector3 b)
		{
			return Scale(this, b);
		}

		public readonly DVector3 InvScale(in DVector3 b)
		{
			return this / b;
		}

		/// <summary>
		/// Component-wise reciprocal; a zero component becomes infinite.
		/// </summary>
		public readonly DVector3 Inversed()
		{
			return new DVector3(1.0 / X, 1.0 / Y, 1.0 / Z);
		}

		public readonly double[] ToArray()
		{
			return new double[] { X, Y, Z };
		}

		public readonly double Length()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public readonly double LengthSq()
		{
			return (X * X + Y * Y + Z * Z);
		}
	}
}
