using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector
{
	//--------------------------------------------------------------------------------
	/// <summary>
	/// Utility class to hold tolerances for snapping/merging/nodding
	/// </summary>
	public sealed partial class CoordinatePrecision
	{
		/// <summary>
		/// All presets derive the duplicate tolerance as twice the identical tolerance, so 5e-08
		/// gives PointsDuplicateTol 1e-07.
		/// </summary>
		public static readonly CoordinatePrecision DefaultGeographicPrecision = new CoordinatePrecision(5e-08, 8.983152841195214e-06);
		public static readonly CoordinatePrecision DefaultUnknownPrecision = new CoordinatePrecision(5e-08, 1.0);
		/// <summary>
		/// Projected preset: points are identical within 5e-4 and duplicate within 1e-3, so
		/// SquaredPointsDuplicateTol is 1e-6.
		/// </summary>
		public static readonly CoordinatePrecision DefaultProjectedPrecision = new CoordinatePrecision(5e-4, 1.0);

		/// <summary>
		/// Two points are duplicate if the distance between them is less than or equal DuplicateTolFactor * PointsIdenticalTol.
		/// </summary>
		public const double DuplicateTolFactor = 2.0;

		/// <summary>
		/// Two points are identical if the distance between them is less than or equal PointsIdenticalTol.
		/// </summary>
		public readonly double PointsIdenticalTol;

		/// <summary>
		/// Two points are duplicate if the distance between them is less than or equal PointsDuplicateTol.
		/// </summary>
		public readonly double PointsDuplicateTol;

		/// <summary>
		/// Effectively PointsIdenticalTol * PointsIdenticalTol
		/// </summary>
		public readonly double SquaredPointsIdenticalTol;

		/// <summary>
		/// Effectively PointsDuplicateTol * PointsDuplicateTol
		/// </summary>
		public readonly double SquaredPointsDuplicateTol;

		/// <summary>
		/// Factor by which to scale Z-coordinates for known units. Set 1.0 for unknown unit.<para/>
		/// E.g. when PointsIdenticalTol is tuned for degrees, the DefaultGeographicPrecision.ZConversionFactor=8.98315284119521E-06
		/// to get 5e-8 degrees distance inside a plane.
		/// </summary>
		public readonly double ZConversionFactor;

		/// <summary>
		/// Two points are identical if the horizontal distance between them is less than or equal PointsIdenticalTol.
		/// </summary>
		/// <param name="pointsIdenticalTol">Horizontal tolerance</param>
		/// <param name="zConversionFactor">Factor if this CoordinatePrecision is in degrees (geographic coordinates). Other coordinates: keep 1.0.</param>
		public CoordinatePrecision(double pointsIdenticalTol, double zConversionFactor = 1.0)
		{
			PointsIdenticalTol = pointsIdenticalTol;
			// Derived once here; the fields are readonly, so the squared values always match the
			// tolerances they come from.
			PointsDuplicateTol = DuplicateTolFactor * pointsIdenticalTol;
			SquaredPointsIdenticalTol = PointsIdenticalTol * PointsIdenticalTol;
			SquaredPointsDuplicateTol = PointsDuplicateTol * PointsDuplicateTol;
			ZConversionFactor = zConversionFactor;
		}

		/// <summary>
		/// Radially check if the 2D distance between <paramref name="p1"/> and <paramref name="p2"/> is less than or equal to <see cref="SquaredPointsIdenticalTol"/>
		/// using the x- and y- distance only <br/>
		/// Three square roots for computing euclidian distance outweighed with comparison to SquaredPointsIdenticalTol; better performance than for example <s>(p1 - p2).Length() &lt;= PointsIdenticalTol</s>
		/// </summary>
		public bool PointsIdentical(DVector2 p1, DVector2 p2)
		{
			var deltaX = p1.X - p2.X;
			var deltaY = p1.Y - p2.Y;
			// Comparing squared values avoids a square root. A NaN coordinate makes the comparison
			// false, so such points are never identical.
			return deltaX * deltaX + deltaY * deltaY <= SquaredPointsIdenticalTol;
		}

		/// <summary>
		/// Radially check if the 2D distance between <paramref name="p1"/> and <paramref name="p2"/> is less than or equal to <see cref="SquaredPointsDuplicateTol"/>
		/// using the x- and y- distance only
		/// </summary>
		public bool PointsDuplicate(DVector2 p1, DVector2 p2)
		{
			var deltaX = p1.X - p2.X;
			var deltaY = p1.Y - p2.Y;
			return deltaX * deltaX + deltaY * deltaY <= SquaredPointsDuplicateTol;
		}

		/// <summary>
		/// Returns a ring without the vertices that lie within PointsDuplicateTol of the last kept
		/// vertex, and adds each dropped vertex to problems when the list is not null. Heights,
		/// when present, are dropped along with their points. The same ring instance comes back
		/// when nothing is dropped, which includes an empty ring.
		/// </summary>
		public DRing RemoveDuplicatesFromRing(DRing ring, List<ProblemPosition> problems)
		{
			var points = ring.Points;
			var pointHeights = ring.PointHeights;

			List<DVector2> outPoints = null;
			// Starting at NaN means the first point is never a duplicate, since any comparison
			// with NaN is false.
			var lastWritten = new DVector2(double.NaN, double.NaN);
			if (pointHeights.IsDefault)
			{
				for (int i = 0; i < points.Length; i++)
				{
					var currPt = points[i];
					// The check is against the last kept vertex, not the previous input vertex, so
					// a run of points that are each close to their neighbour collapses onto its
					// first member.
					if (PointsDuplicate(currPt, lastWritten)) // duplicate vertex
					{
						problems?.Add(new ProblemPosition(GeometryProblem.DuplicateVertex, currPt));
						// The copy is built lazily at the first duplicate. Every earlier point was
						// kept, so those points are copied as they stand.
						if (outPoints == null)
						{
							outPoints = new List<DVector2>(points.Length - 1);
							for (int j = 0; j < i; j++)
								outPoints.Add(points[j]);
						}
					}
					else
					{
						outPoints?.Add(currPt);
						lastWritten = currPt;
					}
				}

				if (outPoints != null)
				{
					// The last kept entry is overwritten by the first, so the returned ring is
					// closed.
					outPoints[outPoints.Count - 1] = outPoints[0]; // close ring
					return DRing.Create(outPoints.ToImmutableArray(), ring.SpatRef);
				}
				else
				{
					return ring;
				}
			}
			else
			{
				List<double> outHeights = null;
				for (int i = 0; i < points.Length; i++)
				{
					var currPt = points[i];
					var currHeight = pointHeights[i];
					if (PointsDuplicate(currPt, lastWritten)) // duplicate vertex
					{
						problems?.Add(new ProblemPosition(GeometryProblem.DuplicateVertex, currPt));
						if (outPoints == null)
						{
							outPoints = new List<DVector2>(points.Length - 1);
							outHeights = new List<double>(points.Length - 1);
							for (int j = 0; j < i; j++)
							{
								outPoints.Add(points[j]);
								outHeights.Add(pointHeights[j]);
							}
						}
					}
					else
					{
						if (outPoints != null)
						{
							outPoints.Add(currPt);
							outHeights.Add(currHeight);
						}

						lastWritten = currPt;
					}
				}

				if (outPoints != null)
				{
					outPoints[outPoints.Count - 1] = outPoints[0]; // close ring
					// Heights are closed the same way, so both lists keep equal length and stay
					// aligned by index.
					outHeights[outPoints.Count - 1] = outHeights[0]; // close ring
					return DRing.Create(outPoints.ToImmutableArray(), outHeights.ToImmutableArray(), ring.SpatRef);
				}
				else
				{
					return ring;
				}
			}
		}

		/// <summary>
		/// Check for each dimension of extent if two points are identical within the <see cref="PointsIdenticalTol"/>
		/// </summary>
		public bool AreEqualWithTolerance(Extent left, Extent right)
		{
			// An empty and a non-empty extent never compare equal. Otherwise only Min and Max are
			// compared, each radially within PointsIdenticalTol.
			if (left.isEmpty != right.isEmpty)
				return false;

			if (!PointsIdentical(left.Min, right.Min))
				return false;

			if (!PointsIdentical(left.Max, right.Max))
				return false;

			return true;
		}
	}
}
