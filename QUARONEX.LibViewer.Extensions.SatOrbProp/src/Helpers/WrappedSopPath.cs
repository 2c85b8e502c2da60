/*
 * Wraps one satellite pass, given as an array of points, and derives its satellite, time span,
 * peak elevation and a multipoint geometry once in the constructor. Start and end come from the
 * first and last points, so the array is expected in time order.
 */
#region Using directives
using System;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using System.Linq;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
#endregion

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers {
	public class WrappedSopPath {
		public string Satellite { get; }
		public DateTime StartTime { get; }
		public DateTime EndTime { get; }
		public TimeSpan Duration { get; }
		public double MaxElevation { get; }

		private readonly SopLayerPoint[] points;
		private readonly DGeometry geometry;

		/// <summary>
		/// An empty array throws, because First, Last and Max need an element. For example, points
		/// at 10:00 and 10:12 give a 12-minute Duration. The geometry uses the first point's
		/// spatial reference.
		/// </summary>
		public WrappedSopPath(SopLayerPoint[] points) {
			this.points = points;
			Satellite =points.First().Satellite;
			StartTime = points.First().RoundedTime;
			EndTime = points.Last().RoundedTime;
			Duration = EndTime - StartTime;
			MaxElevation = points.Max(p => p.SatEl);
			geometry = new DMultiPoint(this.points.Select(p => p.MapPosition.Vec2).ToImmutableArray(), points[0].MapPosition.SpatRef);
		}

		public DGeometry GetGeometry() => geometry;
	}
}
