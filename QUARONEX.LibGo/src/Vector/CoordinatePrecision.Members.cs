using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector
{
	public sealed partial class CoordinatePrecision
	{
		/// <summary>
		/// Returns a line without the vertices within PointsDuplicateTol of the last kept vertex (each dropped
		/// vertex added to problems, heights dropped along), or the same instance when nothing is dropped; null when
		/// fewer than two points remain.
		/// </summary>
		public DLine RemoveDuplicatesFromLine(DLine line, List<ProblemPosition> problems)
		{
			var points = line.Points;
			var heights = line.PointHeights;
			List<int> kept = null;
			var lastWritten = new DVector2(double.NaN, double.NaN);
			for (int i = 0; i < points.Length; i++)
			{
				if (PointsDuplicate(points[i], lastWritten))
				{
					problems?.Add(new ProblemPosition(GeometryProblem.DuplicateVertex, points[i]));
					if (kept == null)
					{
						kept = new List<int>(points.Length - 1);
						for (int j = 0; j < i; j++)
							kept.Add(j);
					}
				}
				else
				{
					kept?.Add(i);
					lastWritten = points[i];
				}
			}
			if (kept == null)
				return line;
			var newPoints = kept.Select(i => points[i]).ToImmutableArray();
			return heights.IsDefault
				? DLine.Create(newPoints, line.SpatRef)
				: DLine.Create(newPoints, kept.Select(i => heights[i]).ToImmutableArray(), line.SpatRef);
		}

		/// <summary>
		/// Removes the sliver vertices of a closed ring: a vertex where the boundary turns back on itself (the
		/// direction reverses and the vertex lies within PointsIdenticalTol of the line through its neighbours).
		/// Each removed vertex is added to problems as SliverVertex. The same arrays come back when nothing is removed.
		/// </summary>
		public ImmutableArray<DVector2> RemoveSliversFromRing(ImmutableArray<DVector2> points, ImmutableArray<double> heights,
			out ImmutableArray<double> pointHeights, List<ProblemPosition> problems)
		{
			pointHeights = heights;
			if (points.Length < 4)
				return points;
			// Work on the open ring (without the closing point).
			var pts = new List<DVector2>(points.Length - 1);
			var hts = heights.IsDefault ? null : new List<double>(points.Length - 1);
			for (int i = 0; i < points.Length - 1; i++)
			{
				pts.Add(points[i]);
				hts?.Add(heights[i]);
			}
			bool removed = false, changed = true;
			while (changed && pts.Count >= 3)
			{
				changed = false;
				for (int i = 0; i < pts.Count && pts.Count >= 3; i++)
				{
					DVector2 a = pts[(i + pts.Count - 1) % pts.Count], b = pts[i], c = pts[(i + 1) % pts.Count];
					DVector2 ab = b - a, bc = c - b, ac = c - a;
					double acLen = ac.Length();
					double dist = acLen > 0 ? Math.Abs(DVector2.Cross(ac, ab)) / acLen : ab.Length();
					if (DVector2.Dot(ab, bc) < 0 && dist <= PointsIdenticalTol)
					{
						problems?.Add(new ProblemPosition(GeometryProblem.SliverVertex, b));
						pts.RemoveAt(i);
						hts?.RemoveAt(i);
						removed = changed = true;
						i--;
					}
				}
			}
			if (!removed)
				return points;
			if (pts.Count > 0)
			{
				pts.Add(pts[0]);
				hts?.Add(hts[0]);
			}
			pointHeights = hts == null ? default : hts.ToImmutableArray();
			return pts.ToImmutableArray();
		}
	}
}
