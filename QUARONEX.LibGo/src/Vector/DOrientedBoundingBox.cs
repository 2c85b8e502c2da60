using System;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// Oriented AABB in local space described by an oriented vector basis with origin at <see cref="Center"/>, together with halved edge lengths. <br/>
	/// Used as an intermediate method when calculating world coordinate space AABB <see cref="DBoundingBox"/> where the matrix itself is axis aligned (unit vectors for x,y,z)
	/// </summary>
	public readonly partial struct DOrientedBoundingBox
	{
		public readonly DVector3 Center;

		public readonly DVector3 VectorA;
		public readonly DVector3 VectorB;
		public readonly DVector3 VectorC;

		public readonly double HalfLengthA;
		public readonly double HalfLengthB;
		public readonly double HalfLengthC;
		/// <summary>
		/// Empty, below, uses half lengths of -1. IsEmpty tests only HalfLengthA, so any box with a
		/// negative HalfLengthA counts as empty.
		/// </summary>
		public const int CornerCount = 8;

		/// <summary>
		/// Empty oriented box that mathes <see cref="IsEmpty"/> = <see langword="true"/>
		/// </summary>
		public static readonly DOrientedBoundingBox Empty = new DOrientedBoundingBox(in DVector3.Zero, in DVector3.UnitX, in DVector3.UnitY, in DVector3.UnitZ, -1, -1, -1);

		/// <summary>
		/// Check if two SAT oriented bounding-boxes intersect
		/// </summary>
		public static unsafe bool Intersects(in DOrientedBoundingBox obb1, in DOrientedBoundingBox obb2)
		{
			if (obb1.IsEmpty || obb2.IsEmpty)
				return false;

			// Separating axis test: the 3 face normals of each box plus the 9 edge-pair cross
			// products make up the 15 candidate axes.
			Span<DVector3> axes = stackalloc DVector3[15]
			{
				obb1.VectorA, obb1.VectorB, obb1.VectorC, // face normals of box 1
				obb2.VectorA, obb2.VectorB, obb2.VectorC, // face normals of box 2

				// cross product axies (9 pairs - 3x3 axes)
				DVector3.Cross(obb1.VectorA, obb2.VectorA),
				DVector3.Cross(obb1.VectorA, obb2.VectorB),
				DVector3.Cross(obb1.VectorA, obb2.VectorC),

				DVector3.Cross(obb1.VectorB, obb2.VectorA),
				DVector3.Cross(obb1.VectorB, obb2.VectorB),
				DVector3.Cross(obb1.VectorB, obb2.VectorC),

				DVector3.Cross(obb1.VectorC, obb2.VectorA),
				DVector3.Cross(obb1.VectorC, obb2.VectorB),
				DVector3.Cross(obb1.VectorC, obb2.VectorC),
			};

			for (int i = 0; i < axes.Length; i++)
			{
				// A near-zero cross product comes from parallel edges. Every projection onto it is
				// about zero and cannot separate the boxes, so such an axis is skipped.
				var axis = axes[i];

				// avoid testing near-zero axes - parallel edges
				if (axis.LengthSq() < 1e-14f)
					continue;

				// Axes are not normalised. Both boxes are projected onto the same axis, so the
				// axis length does not change the result of the interval comparison.
				var(proj1Min, proj1Max) = obb1.ProjectOntoAxis(axis);
				var (proj2Min, proj2Max) = obb2.ProjectOntoAxis(axis);

				// disjoint intervals = separating axis found
				if (proj1Max < proj2Min || proj2Max < proj1Min)
					return false;
			}

			// no separating axis found -> intersect
			return true;
		}

		/// <summary>
		/// Compute the union of two oriented bounding boxes, ignoring <see cref="DVector3.Zero"/> axes.
		/// Prefers boxes without or less zero-axes in <see cref="DVector3"/> sense.
		/// </summary>
		public static DOrientedBoundingBox ComputeUnion(in DOrientedBoundingBox box1, in DOrientedBoundingBox box2)
		{
			if (box1.IsEmpty)
				return box2;

			if (box2.IsEmpty)
				return box1;

			// The box with fewer near-zero half lengths goes first into computeUnion, and a tie
			// keeps box1 first. For example, counts 1 and 0 swap the order.
			var zeroLengthCount1 = box1.GetZeroLengthCount();
			DOrientedBoundingBox unionBox;
			if (zeroLengthCount1 == 0 || box2.GetZeroLengthCount() >= zeroLengthCount1)
				computeUnion(box1, box2, out unionBox);
			else
				computeUnion(box2, box1, out unionBox); // swapped

			return unionBox;
		}

		/// <summary>
		/// Factory creating a computed oriented bounding box in local space described by an oriented vector basis with origin at <see cref="Center"/>, together with halved edge lengths.
		/// <param name="center">Oriented bounding box origin.</param>
		/// <param name="halfVectorA">Vector A multiplied with half length A and not normalised in advance.</param>
		/// <param name="halfVectorB">Vector B multiplied with half length B and not normalised in advance.</param>
		/// <param name="halfVectorC">Vector C multiplied with half length C and not normalised in advance.</param>
		/// </summary>
		public static DOrientedBoundingBox Create(in DVector3 center, in DVector3 halfVectorA, in DVector3 halfVectorB, in DVector3 halfVectorC)
		{
			// computeOrthogonalVectors reports through recomputeLengths whether its half lengths
			// can be used as they are.
			computeOrthogonalVectors(center, halfVectorA, halfVectorB, halfVectorC, out var unitVectorA, out var unitVectorB, out var unitVectorC,
				out var halfLengthA, out var halfLengthB, out var halfLengthC, out var recomputeLengths);

			if (recomputeLengths)
			{
				//need to recompute length of OBB
				Span<DVector3> centerToCornerVectors = stackalloc DVector3[CornerCount];
				// The eight center-to-corner vectors built from the input half vectors are
				// projected onto the new unit vectors, so the result still encloses the input.
				GetCenterToCornerVectors(halfVectorA, halfVectorB, halfVectorC, centerToCornerVectors);

				recomputeLength(in unitVectorA, in unitVectorB, in unitVectorC,
					centerToCornerVectors, out halfLengthA, out halfLengthB, out halfLengthC);
			}

			return new DOrientedBoundingBox(center, unitVectorA, unitVectorB, unitVectorC, halfLengthA, halfLengthB, halfLengthC);
		}

		/// <summary>
		/// Recompute box half lengths along <paramref name="vectorA"/> - <paramref name="vectorC"/>
		/// by projecting all centerToCornerVectors onto each of the vectors.
		/// The new half length will be the maximum absolute projection (since corners can be on either side of the center).
		/// </summary>
		private static void recomputeLength(in DVector3 vectorA, in DVector3 vectorB, in DVector3 vectorC,
			Span<DVector3> centerToCornerVectors,
			out double halfLengthA, out double halfLengthB, out double halfLengthC)
		{
			// Starting at 0 keeps the results non-negative, so a recomputed box is never Empty.
			// Example: corners ±(1,2,0) projected onto unit X give half length 1, and onto unit Y
			// give 2.
			halfLengthA = halfLengthB = halfLengthC = 0.0;
			foreach (var centerToCornerVector in centerToCornerVectors)
			{
				halfLengthA = Math.Max(halfLengthA, Math.Abs(DVector3.Dot(vectorA, centerToCornerVector)));
				halfLengthB = Math.Max(halfLengthB, Math.Abs(DVector3.Dot(vectorB, centerToCornerVector)));
				halfLengthC = Math.Max(halfLengthC, Math.Abs(DVector3.Dot(vectorC, centerToCornerVector)));
			}
		}

		/// <summary>
		/// Create DOrientedBoundingBox from an axis aligned bounding-box
		/// </summary>
		public static DOrientedBoundingBox CreateAABB(in DVector3 center, double halfLengthX, double halfLenghtY, double halfLengthZ)
		{
			// Zero is allowed and gives a flat box. Any negative value maps to Empty, so the
			// HalfLengthA-only test in IsEmpty holds for boxes made here.
			if (halfLengthX < 0 || halfLenghtY < 0 || halfLengthZ < 0)
				return Empty;

			return new DOrientedBoundingBox(center, DVector3.UnitX, DVector3.UnitY, DVector3.UnitZ, halfLengthX, halfLenghtY, halfLengthZ);
		}

		public bool IsEmpty
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => HalfLengthA < 0;
		}

		/// <summary>
		/// Returns the number of near-zero half lengths.
		/// </summary>
		public int GetZeroLengthCount()
		{
			// Negative half lengths, as in Empty, also count as zero here.
			const double zeroAxisEpsilon = 1e-14f;
			int zeroAxisCount = 0;
			if (HalfLengthA < zeroAxisEpsilon) zeroAxisCount++;
			if (HalfLengthB < zeroAxisEpsilon) zeroAxisCount++;
			if (HalfLengthC < zeroAxisEpsilon) zeroAxisCount++;
			return zeroAxisCount;
		}

		DOrientedBoundingBox(in DVector3 center, in DVector3 vectorA, in DVector3 vectorB, in DVector3 vectorC, double halfLengthA, double halfLengthB, double halfLengthC)
		{
			Center = center;
			VectorA = vectorA;
			VectorB = vectorB;
			VectorC = vectorC;
			HalfLengthA = halfLengthA;
			HalfLengthB = halfLengthB;
			HalfLengthC = halfLengthC;
		}

		/// <summary>
		/// Create new oriented bounding-box with half vector lengths increased by the given factor.
		/// </summary>
		public DOrientedBoundingBox CreateScaled(double factor)
		{
			// Edge lengths scale by factor, so 2 doubles them. A negative factor makes HalfLengthA
			// negative, which IsEmpty then reports as empty.
			return new DOrientedBoundingBox(Center, VectorA, VectorB, VectorC, factor * HalfLengthA, factor * HalfLengthB, factor * HalfLengthC);
		}

		/// <summary>
		/// Return all 8 corners of oriented bounding-box as DVector3[<see cref="CornerCount"/>]
		/// </summary>
		public DVector3[] GetCorners()
		{
			var corners = new DVector3[CornerCount];
			GetCorners(corners);
			return corners;
		}

		/// <summary>
		/// Project all corners onto <paramref name="axis"/> and return the minimum and maximum projection.
		/// </summary>
		public (double Min, double Max) ProjectOntoAxis(in DVector3 axis)
		{
			// Projections scale with the length of the axis. Intervals are only comparable when
			// both come from the same axis.
			Span<DVector3> corners = stackalloc DVector3[8];
			GetCorners(corners);

			// project all corners onto the axis
			var min = DVector3.Dot(corners[0], axis);
			var max = min;
			for (int i = 1; i < corners.Length; i++)
			{
				var proj = DVector3.Dot(corners[i], axis);
				MiscHelpers.UpdateMinMax(ref min, ref max, proj);
			}

			return (min, max);
		}

		/// <summary>
		/// Convert this oriented bounding-box into an axis aligned bounding-box in world space, using the current orientation.
		/// </summary>
		public DBoundingBox ToAABB()
		{
			// Empty maps to DBoundingBox.Empty rather than to a box built from its negative half
			// lengths.
			if (IsEmpty)
				return DBoundingBox.Empty;

			Span<DVector3> corners = stackalloc DVector3[8];
			GetCorners(corners);

			// compute AABB by min/max corner coordinates
			var min = corners[0];
			var max = corners[0];
			for (int i = 1; i < corners.Length; i++)
			{
				min = DVector3.Min(min, corners[i]);
				max = DVector3.Max(max, corners[i]);
			}

			return new DBoundingBox(min, max);
		}

		public DBoundingBox TransformedAABB<TTransform>(TTransform transform) where TTransform : ICoordTransform3D
		{
			if (IsEmpty)
				return DBoundingBox.Empty;

			Span<DVector3> corners = stackalloc DVector3[8];
			GetCorners(corners);
			// The corners are transformed in place. The AABB of the transformed corners encloses
			// the transformed box.
			DVector3.TransformCoordinates(corners, transform, corners);

			return DBoundingBox.CreateFromPoints(corners);
		}
	}
}
