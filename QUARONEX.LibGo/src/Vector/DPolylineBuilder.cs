/*
 * Mutable polyline made of line builders. Setting the spatial reference or the Z flag overwrites
 * it on every line, and Transform forwards to each line. BuildPolyline skips lines without points.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DPolylineBuilder : DGeometryBuilder
	{
		public readonly List<DLineBuilder> Lines;

		public DPolylineBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			Lines = new List<DLineBuilder>(1);
		}

		public DPolylineBuilder(DPolyline polyline) : base(polyline.SpatRef, polyline.IsZAware)
		{
			Lines = new List<DLineBuilder>(polyline.Lines.Length);
			foreach (var elem in polyline.Lines) Lines.Add(new DLineBuilder(elem));
		}

		protected override void spatRefChanged()
		{
			foreach (var elem in Lines) elem.SpatRef = SpatRef;
		}

		protected override void zAwareChanged()
		{
			foreach (var elem in Lines) elem.IsZAware = IsZAware;
		}

		public DPolyline BuildPolyline()
		{
			// No lines gives null, but lines that all build to null give an empty polyline.
			if (Lines.Count == 0) return null;

			var newLines = new IntelligentArrayList<DLine>(Lines.Count);
			foreach (var builder in Lines)
			{
				var line = builder.BuildLine();
				if (line != null) newLines.Add(line);
			}

			return DPolyline.Create(newLines.MoveOrCopyToImmutable(), SpatRef, IsZAware);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildPolyline();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			// The SpatRef setter already copies the target reference to every line before each
			// line transforms itself.
			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			foreach (var elem in Lines) elem.Transform(transform);
		}

		public PathSegment GetSegment(SegmentId segId)
		{
			// exteriorId chooses the line and segmentId the segment within it. Segment n spans
			// points n and n+1 of that line.
			return Lines[segId.exteriorId].GetSegment(segId.segmentId);
		}

		#region property override

		public override GeometryType GeoType => GeometryType.Polyline;

		#endregion
	}
}
