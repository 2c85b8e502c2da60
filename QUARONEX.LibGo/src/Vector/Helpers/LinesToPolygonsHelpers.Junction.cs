namespace QUARONEX.LibGo.Vector.Helpers
{
	public static partial class LinesToPolygonsHelpers
	{
		// A junction is one step of a ring walk along a line. Reversed tells that the line is walked from its start to
		// its end (its points are then added reversed, since a found ring is built back from its last step);
		// StartPoint is where the walk leaves the line, i.e. where the next step starts, and Direction the direction
		// in which it arrives there. LeftTurn tells the side the walk keeps the face on; AdjLeftTurn is that side
		// relative to the line's own orientation.
		public sealed partial class Junction
		{
			public Junction(DLine line, double angle, bool reversed, bool leftTurn)
			{
				Line = line;
				Angle = angle;
				Reversed = reversed;
				LeftTurn = leftTurn;
				AdjLeftTurn = leftTurn == reversed;
				var points = line.Points;
				if (reversed)
				{
					StartPoint = points[^1];
					Direction = StartPoint - otherPoint(points, points.Length - 1, -1);
				}
				else
				{
					StartPoint = points[0];
					Direction = StartPoint - otherPoint(points, 0, 1);
				}
			}

			/// <summary>The first point from <paramref name="index"/> on (in <paramref name="step"/>) that differs from it.</summary>
			internal static DVector2 otherPoint(System.Collections.Immutable.ImmutableArray<DVector2> points, int index, int step)
			{
				for (int i = index + step; i >= 0 && i < points.Length; i += step)
					if (points[i] != points[index])
						return points[i];
				return points[index];
			}
		}

		/// <summary>
		/// The step onto <paramref name="line"/> at the end of <paramref name="junction"/>: walked forward when the
		/// line starts there (<paramref name="isFromPoint"/>). Its Angle is the turn from the arriving direction, signed
		/// so that ascending order puts first the sharpest left turn (the sharpest right one with LeftTurn) and a turn
		/// back last; the ring, built back from the last step, then runs clockwise around the face.
		/// </summary>
		private static Junction getJunction(Junction junction, DLine line, bool isFromPoint)
		{
			var points = line.Points;
			DVector2 outgoing = isFromPoint
				? Junction.otherPoint(points, 0, 1) - points[0]
				: Junction.otherPoint(points, points.Length - 1, -1) - points[^1];
			DVector2 incoming = junction.Direction;
			double turn = Math.Atan2(DVector2.Cross(incoming, outgoing), DVector2.Dot(incoming, outgoing));
			double angle = junction.LeftTurn ? turn : -turn;
			if (angle <= -Math.PI + 1e-12)
				angle = Math.PI;
			return new Junction(line, angle, isFromPoint, junction.LeftTurn);
		}
	}
}
