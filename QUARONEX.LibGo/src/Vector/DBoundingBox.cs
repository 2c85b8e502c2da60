using Silk.NET.Maths;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// Axis aligned bounding-box representing an AABB in 3D world space.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public partial struct DBoundingBox : IEquatable<DBoundingBox>
	{
		/// <summary>
		/// Empty, below, stores Min above Max on every axis, so isEmpty is true for it.
		/// </summary>
		public const int CornerCount = 8;

		/// <summary>
		/// Empty bounding box that mathes DBoundingBox.ToExtent() = Extent.Empty
		/// </summary>
		public static readonly DBoundingBox Empty = new DBoundingBox(new DVector3(int.MaxValue, int.MaxValue, int.MaxValue),
			new DVector3(int.MinValue, int.MinValue, int.MinValue));

		/// <summary>
		/// Minimum extent of bounding box
		/// </summary>
		public DVector3 Min;

		/// <summary>
		/// Maximum extent of bounding box
		/// </summary>
		public DVector3 Max;

		/// <summary>
		/// Transform AABB bounding box <paramref name="bbox"/> in non-uniform way by matrix <paramref name="matrix"/><para/>
		/// Create new DBoundingBox with the bounds of all transformed corners.
		/// </summary>
		[SafeMultiRef]
		public static void TransformNonUniform(in DBoundingBox bbox, in Matrix4X4<double> matrix, out DBoundingBox tbbox)
		{
			// All eight corners are transformed because a rotation or shear can move any corner to
			// an extreme. The result encloses the transformed box and is usually larger than it.
			Span<DVector3> corners = stackalloc DVector3[CornerCount];
			bbox.getCorners(in corners);
			// The source and destination are the same span, so the corners are transformed in
			// place.
			DVector3.TransformCoordinates(corners, in matrix, corners);

			tbbox = CreateFromPoints(corners);
		}

		/// <summary>
		/// Create DBoundingBox by merging <paramref name="additional"/> into <paramref name="original"/> (element wise min/max);
		/// <paramref name="original"/> can be <see cref="Empty"/>
		/// </summary>
		public static DBoundingBox CreateMerged(in DBoundingBox original, in DBoundingBox additional)
		{
			var min = DVector3.Min(original.Min, additional.Min);
			var max = DVector3.Max(original.Max, additional.Max);
			return new DBoundingBox(min, max);
		}

		/// <summary>
		/// Create DBoundingBox from array of DVector3 by element wise min/max for all points
		/// </summary>
		public static DBoundingBox CreateFromPoints(Span<DVector3> points)
		{
			// The bounds start inverted so the first point sets both of them. An empty span
			// returns min double.MaxValue and max double.MinValue. isEmpty reports that box as
			// empty, but it is not equal to Empty.
			DVector3 min = new DVector3(double.MaxValue);
			DVector3 max = new DVector3(double.MinValue);

			for (int i = 0; i < points.Length; i++)
			{
				min = DVector3.Min(min, points[i]);
				max = DVector3.Max(max, points[i]);
			}

			return new DBoundingBox(min, max);
		}

		public DBoundingBox(in Extent extent, double minz, double maxz)
		{
			Min = extent.Min.getVec3(minz);
			Max = extent.Max.getVec3(maxz);
		}

		public DBoundingBox(in DVector3 _aabbmin, in DVector3 _aabbmax)
		{
			Min = _aabbmin;
			Max = _aabbmax;
		}

		public DBoundingBox(in DVector2 _aabbmin, in DVector2 _aabbmax)
		{
			Min = _aabbmin.getVec3();
			Max = _aabbmax.getVec3();
		}

		public DBoundingBox(in DVector2 _aabbmin, in DVector2 _aabbmax, double minZ, double maxZ)
		{
			Min = new DVector3(_aabbmin, minZ);
			Max = new DVector3(_aabbmax, maxZ);
		}

		/// <summary>
		/// Null or empty input gives Empty. Otherwise the box is seeded from the first point, so
		/// its bounds come only from the inputs.
		/// </summary>
		public static DBoundingBox computeBBox(List<DVector3> vecs)
		{
			if (vecs == null || vecs.Count == 0)
			{
				return Empty;
			}

			var _bbox = new DBoundingBox(vecs[0], vecs[0]);
			for (int i = 1; i < vecs.Count; i++)
			{
				var t = vecs[i];
				_bbox.Include(t);
			}
			return _bbox;
		}

		public static DBoundingBox computeBBox(IEnumerable<DVector3> vecs)
		{
			if (vecs == null)
			{
				return Empty;
			}

			// The result stays Empty when the sequence yields no items. The first item replaces it
			// rather than being merged into it.
			DBoundingBox _bbox = Empty;
			bool first = true;
			foreach (var v in vecs)
			{
				if (first)
				{
					_bbox = new DBoundingBox(v, v);
					first = false;
				}
				else
				{
					_bbox.Include(v);
				}
			}
			return _bbox;
		}

		public static DBoundingBox computeBBox(DVector3[] vecs)
		{
			if (vecs == null || vecs.Length == 0)
			{
				return Empty;
			}

			var _bbox = new DBoundingBox(vecs[0], vecs[0]);
			for (int i = 1; i < vecs.Length; i++)
			{
				_bbox.Include(vecs[i]);
			}
			return _bbox;
		}

		public static DBoundingBox computeBBox(ImmutableArray<DVector3> vecs)
		{
			if (vecs.IsDefaultOrEmpty)
			{
				return Empty;
			}

			var _bbox = new DBoundingBox(vecs[0], vecs[0]);
			for (int i = 1; i < vecs.Length; i++)
			{
				var t = vecs[i];
				_bbox.Include(t);
			}
			return _bbox;
		}

		/// <summary>
		/// The Z of both corners stays 0, because getVec3 sets it and the 2D Include never touches
		/// Z.
		/// </summary>
		public static DBoundingBox computeBBox(DVector2[] vecs)
		{
			if (vecs == null || vecs.Length == 0)
			{
				return Empty;
			}

			var _bbox = new DBoundingBox(vecs[0].getVec3(), vecs[0].getVec3());
			for (int i = 1; i < vecs.Length; i++)
			{
				_bbox.Include(vecs[i]);
			}
			return _bbox;
		}

		/// <summary>
		/// Create a new bounding box from two bounding boxes by maxing the minima and mining the maxima
		/// </summary>
		public static DBoundingBox Intersect(in DBoundingBox box1, in DBoundingBox box2)
		{
			// Disjoint inputs give Min above Max on some axis, which isEmpty reports as empty.
			var newMin = DVector3.Max(box1.Min, box2.Min);
			var newMax = DVector3.Min(box1.Max, box2.Max);
			return new DBoundingBox(newMin, newMax);
		}

		/// <summary>
		/// Create a new bounding box from two bounding boxes by maxing the minima and mining the maxima in X and Y; Z spans both boxes
		/// </summary>
		public static DBoundingBox Intersect2D(in DBoundingBox box1, in DBoundingBox box2)
		{
			var newMin = new DVector3(Math.Max(box1.Min.X, box2.Min.X), Math.Max(box1.Min.Y, box2.Min.Y), Math.Min(box1.Min.Z, box2.Min.Z));
			var newMax = new DVector3(Math.Min(box1.Max.X, box2.Max.X), Math.Min(box1.Max.Y, box2.Max.Y), Math.Max(box1.Max.Z, box2.Max.Z));
			return new DBoundingBox(newMin, newMax);
		}

		/// <summary>
		/// Is this empty
		/// </summary>
		[Pure]
		public readonly bool isEmpty => Max.X < Min.X || Max.Y < Min.Y || Max.Z < Min.Z;

		[Pure]
		public override readonly int GetHashCode()
		{
			return (Min.GetHashCode() * 397) ^ Max.GetHashCode();
		}

		/// <summary>
		/// Get a DVector3[8] array of all 8 corners of the DBoundingBox
		/// </summary>
		public readonly DVector3[] getCorners()
		{
			var corners = new DVector3[CornerCount];
			getCorners(corners);
			return corners;
		}

		/// <summary>
		/// Populate span of length eight with all 8 corners of the DBoundingBox
		/// </summary>
		public readonly void getCorners(in Span<DVector3> corners)
		{
			// Corner index bits: bit 0 picks Max.X, bit 1 Max.Y and bit 2 Max.Z. So corner 0 is
			// Min and corner 7 is Max. The span must hold at least eight entries.
			corners[0] = Min;
			corners[1] = new DVector3(Max.X, Min.Y, Min.Z);
			corners[2] = new DVector3(Min.X, Max.Y, Min.Z);
			corners[3] = new DVector3(Max.X, Max.Y, Min.Z);
			corners[4] = new DVector3(Min.X, Min.Y, Max.Z);
			corners[5] = new DVector3(Max.X, Min.Y, Max.Z);
			corners[6] = new DVector3(Min.X, Max.Y, Max.Z);
			corners[7] = Max;
		}

		/// <summary>
		/// Returns all 4 corners of the xy foot-print of the DBoundingBox
		/// </summary>
		public readonly DVector2[] getCorners2D()
		{
			var corners = new DVector2[4];
			getCorners2D(corners);
			return corners;
		}

		/// <summary>
		/// Populate span of length four with all 4 corners of the xy foot-print of the DBoundingBox
		/// </summary>
		public readonly void getCorners2D(in Span<DVector2> corners)
		{
			// This uses the same bit pattern as getCorners. Corners 0 and 3 are diagonal, as are 1
			// and 2, so the order is not a walk around the footprint.
			corners[0] = new DVector2(Min.X, Min.Y);
			corners[1] = new DVector2(Max.X, Min.Y);
			corners[2] = new DVector2(Min.X, Max.Y);
			corners[3] = new DVector2(Max.X, Max.Y);
		}

		/// <summary>
		/// Convert this DBoundingBox to an <see cref="DOrientedBoundingBox"/> with unit vectors in world cartesian space
		/// </summary>
		public readonly DOrientedBoundingBox ToOBB()
		{
			// An inverted box would give negative half lengths; it maps to
			// DOrientedBoundingBox.Empty instead.
			if (isEmpty)
				return DOrientedBoundingBox.Empty;

			var center = getCenter();
			// Example: Min (0,0,0) and Max (4,2,0) give half lengths 2, 1 and 0. A flat axis keeps
			// a zero half length.
			var deltaX = (Max.X - Min.X) * 0.5;
			var deltaY = (Max.Y - Min.Y) * 0.5;
			var deltaZ = (Max.Z - Min.Z) * 0.5;
			return DOrientedBoundingBox.CreateAABB(center, deltaX, deltaY, deltaZ);
		}

		/// <summary>
		/// Detect whether this AABB bounding box contains a given point in 3d space
		/// </summary>
		public readonly bool isPointInside(in DVector3 vec)
		{
			// The bounds are inclusive, so a point on a face counts as inside.
			return vec.X >= Min.X && vec.X <= Max.X && vec.Y >= Min.Y && vec.Y <= Max.Y && vec.Z >= Min.Z && vec.Z <= Max.Z;
		}

		/// <summary>
		/// Detect whether this AABB bounding box contains a given point in space
		/// </summary>
		public readonly bool isPointInside(double X, double Y)
		{
			return X >= Min.X && X <= Max.X && Y >= Min.Y && Y <= Max.Y;
		}

		/// <summary>
		/// Detect whether this AABB bounding box contains a given point in space
		/// </summary>
		public readonly bool isPointInside(in DVector2 vec)
		{
			return vec.X >= Min.X && vec.X <= Max.X && vec.Y >= Min.Y && vec.Y <= Max.Y;
		}

		/// <summary>
		/// Calculate the nearest point in the bounding box for a given point
		/// </summary>
		[SafeMultiRef]
		public readonly void GetNearestPointInBox(in DVector3 pnt, out DVector3 nearest)
		{
			nearest.X = MiscHelpers.Clamp(pnt.X, Min.X, Max.X);
			nearest.Y = MiscHelpers.Clamp(pnt.Y, Min.Y, Max.Y);
			nearest.Z = MiscHelpers.Clamp(pnt.Z, Min.Z, Max.Z);
		}

		/// <summary>
		/// Cutting down the DBoundingBox to a 2D Extent with only xy-dimensions
		/// </summary>
		public readonly Extent getExtent()
		{
			// Z is dropped.
			return new Extent(Min.X, Min.Y, Max.X, Max.Y);
		}

		/// <summary>
		/// Check if this DBoundingBox intersects with a given DBoundingBox
		/// </summary>
		/// <returns>true if intersected</returns>
		public readonly bool Intersects(in DBoundingBox box)
		{
			// The comparisons are strict, so boxes that only touch on a face, edge or corner count
			// as intersecting.
			if (this.Max.X < box.Min.X || this.Min.X > box.Max.X)
				return false;

			if (this.Max.Y < box.Min.Y || this.Min.Y > box.Max.Y)
				return false;

			if (this.Max.Z < box.Min.Z || this.Min.Z > box.Max.Z)
				return false;

			return true;
		}

		public readonly string EncodeToString()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			// The invariant culture keeps '.' as the decimal separator and puts no spaces inside
			// numbers, so the six values split back on spaces whatever the current culture is.
			return $"{Min.X.ToString(ci)} {Min.Y.ToString(ci)} {Min.Z.ToString(ci)} {Max.X.ToString(ci)} {Max.Y.ToString(ci)} {Max.Z.ToString(ci)}";
		}

		public static DBoundingBox DecodeFromString(string str)
		{
			try
			{
				// Repeated spaces are tolerated. Any split or parse failure, including a null
				// string, is rethrown as one Exception that carries the input text.
				var splits = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (splits.Length != 6)
					throw new ArgumentException("String does not split in 6 parts.");
				CultureInfo ci = CultureInfo.InvariantCulture;
				var min = new DVector3(
					double.Parse(splits[0], ci),
					double.Parse(splits[1], ci),
					double.Parse(splits[2], ci));
				var max = new DVector3(
					double.Parse(splits[3], ci),
					double.Parse(splits[4], ci),
					double.Parse(splits[5], ci));
				return new DBoundingBox(min, max);
			}
			catch (Exception ex)
			{
				throw new Exception($"Could not decode bounding box from '{str}'", ex);
			}
		}
	}
}
