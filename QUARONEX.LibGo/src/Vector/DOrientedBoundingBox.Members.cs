using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	public readonly partial struct DOrientedBoundingBox
	{
		private static DVector3 mul(in DVector3 v, double f) => new DVector3(v.X * f, v.Y * f, v.Z * f);

		/// <summary>
		/// The box moved through <paramref name="transform"/>: the axes follow the transformed half axes, and the half
		/// lengths are widened so that the box holds all 8 transformed corners (the transform need not be linear).
		/// </summary>
		public DOrientedBoundingBox Transformed<TTransform>(TTransform transform) where TTransform : ICoordTransform3D
		{
			var center = transform.Transform3D(Center);
			var box = Create(center,
				transform.Transform3D(Center + mul(VectorA, HalfLengthA)) - center,
				transform.Transform3D(Center + mul(VectorB, HalfLengthB)) - center,
				transform.Transform3D(Center + mul(VectorC, HalfLengthC)) - center);

			Span<DVector3> corners = stackalloc DVector3[CornerCount];
			GetCorners(corners);
			DVector3.TransformCoordinates(corners, transform, corners);
			double halfA = box.HalfLengthA, halfB = box.HalfLengthB, halfC = box.HalfLengthC;
			foreach (var corner in corners)
			{
				var d = corner - box.Center;
				halfA = Math.Max(halfA, Math.Abs(DVector3.Dot(d, box.VectorA)));
				halfB = Math.Max(halfB, Math.Abs(DVector3.Dot(d, box.VectorB)));
				halfC = Math.Max(halfC, Math.Abs(DVector3.Dot(d, box.VectorC)));
			}
			return Create(box.Center, mul(box.VectorA, halfA), mul(box.VectorB, halfB), mul(box.VectorC, halfC));
		}

		/// <summary>Writes the 8 corners (center ± each half axis) to <paramref name="corners"/>.</summary>
		public void GetCorners(Span<DVector3> corners)
		{
			Span<DVector3> offsets = stackalloc DVector3[CornerCount];
			GetCenterToCornerVectors(mul(VectorA, HalfLengthA), mul(VectorB, HalfLengthB), mul(VectorC, HalfLengthC), offsets);
			for (int i = 0; i < CornerCount; i++)
				corners[i] = Center + offsets[i];
		}

		/// <summary>The 8 sums ±A ±B ±C.</summary>
		private static void GetCenterToCornerVectors(in DVector3 halfVectorA, in DVector3 halfVectorB, in DVector3 halfVectorC, Span<DVector3> centerToCornerVectors)
		{
			int k = 0;
			for (int a = -1; a <= 1; a += 2)
				for (int b = -1; b <= 1; b += 2)
					for (int c = -1; c <= 1; c += 2)
						centerToCornerVectors[k++] = mul(halfVectorA, a) + mul(halfVectorB, b) + mul(halfVectorC, c);
		}

		/// <summary>
		/// Orthonormal axes from the half vectors (Gram-Schmidt in the order A, B, C; a zero vector is replaced by a
		/// perpendicular axis) and their lengths as half lengths. <paramref name="recomputeLengths"/> tells that an
		/// axis had to be changed, so the half lengths must be recomputed from the corners.
		/// </summary>
		private static void computeOrthogonalVectors(in DVector3 center, in DVector3 halfVectorA, in DVector3 halfVectorB, in DVector3 halfVectorC,
			out DVector3 unitVectorA, out DVector3 unitVectorB, out DVector3 unitVectorC,
			out double halfLengthA, out double halfLengthB, out double halfLengthC, out bool recomputeLengths)
		{
			const double eps = 1e-14;
			halfLengthA = halfVectorA.Length();
			halfLengthB = halfVectorB.Length();
			halfLengthC = halfVectorC.Length();
			recomputeLengths = false;

			unitVectorA = halfLengthA > eps ? mul(halfVectorA, 1 / halfLengthA) : DVector3.UnitX;
			DVector3 b = halfVectorB - mul(unitVectorA, DVector3.Dot(halfVectorB, unitVectorA));
			double bLen = b.Length();
			if (halfLengthB > eps && Math.Abs(bLen - halfLengthB) > eps * Math.Max(1, halfLengthB))
				recomputeLengths = true;
			if (bLen > eps)
				unitVectorB = mul(b, 1 / bLen);
			else
			{
				DVector3 seed = Math.Abs(unitVectorA.X) < 0.9 ? DVector3.UnitX : DVector3.UnitY;
				DVector3 p = DVector3.Cross(unitVectorA, seed);
				unitVectorB = mul(p, 1 / p.Length());
				recomputeLengths |= halfLengthB > eps;
			}
			DVector3 c = DVector3.Cross(unitVectorA, unitVectorB);
			unitVectorC = mul(c, 1 / c.Length());
			if (halfLengthC > eps && Math.Abs(Math.Abs(DVector3.Dot(halfVectorC, unitVectorC)) - halfLengthC) > eps * Math.Max(1, halfLengthC))
				recomputeLengths = true;
		}

		/// <summary>
		/// The box along <paramref name="box1"/>'s axes that holds the corners of both boxes.
		/// </summary>
		private static void computeUnion(in DOrientedBoundingBox box1, in DOrientedBoundingBox box2, out DOrientedBoundingBox unionBox)
		{
			Span<DVector3> corners = stackalloc DVector3[2 * CornerCount];
			box1.GetCorners(corners.Slice(0, CornerCount));
			box2.GetCorners(corners.Slice(CornerCount));
			DVector3 axisA = box1.VectorA, axisB = box1.VectorB, axisC = box1.VectorC;
			double minA = double.MaxValue, maxA = double.MinValue, minB = double.MaxValue, maxB = double.MinValue, minC = double.MaxValue, maxC = double.MinValue;
			foreach (var corner in corners)
			{
				double a = DVector3.Dot(corner, axisA), b = DVector3.Dot(corner, axisB), c = DVector3.Dot(corner, axisC);
				minA = Math.Min(minA, a); maxA = Math.Max(maxA, a);
				minB = Math.Min(minB, b); maxB = Math.Max(maxB, b);
				minC = Math.Min(minC, c); maxC = Math.Max(maxC, c);
			}
			DVector3 center = mul(axisA, (minA + maxA) / 2) + mul(axisB, (minB + maxB) / 2) + mul(axisC, (minC + maxC) / 2);
			unionBox = new DOrientedBoundingBox(center, axisA, axisB, axisC, (maxA - minA) / 2, (maxB - minB) / 2, (maxC - minC) / 2);
		}
	}
}
