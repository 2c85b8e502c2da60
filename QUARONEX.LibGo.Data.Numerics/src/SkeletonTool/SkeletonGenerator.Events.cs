using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The straight skeleton as a roof: every polygon edge is a face, a plane rising at 45° into the
	/// polygon, so the height Z of a point is its distance from the edge. Lines run where two
	/// neighbouring faces meet; the water level rises through the events where a line reaches a
	/// third face (a face between two lines vanishes, or a line splits a face).
	/// </summary>
	public partial class SkeletonGenerator
	{
		/// <summary>
		/// The plane of each original face: norm · p = planeOffsets[index].
		/// </summary>
		private double[] planeOffsets;

		public SkeletonGenerator(ProcessInfo processInfo, DSinglePolygon inputPolygon, in SkeletonParameter sktParams)
		{
			this.processInfo = processInfo;
			this.inputPolygon = inputPolygon;
			this.sktParams = sktParams;
			traceLogEnabled = processInfo.IsEnabled(LogLevel.Trace);
			// coordinates are taken relative to the lower left corner of the polygon, for precision
			gTransform = inputPolygon.Extent.Min;
		}

		/// <summary>
		/// The rings relative to gTransform at Z 0: exterior clockwise and holes counterclockwise, so
		/// the polygon lies right of every edge; repeated vertices and vertices where the boundary
		/// runs on straight (sine of the turn below the parallel filter) are left out. Rings of
		/// fewer than three vertices are dropped, an exterior one leaves no rings at all.
		/// </summary>
		private List<List<DVector3>> GenerateRingsForInputPolygon(DSinglePolygon polygon)
		{
			var rings = new List<List<DVector3>>();
			ringSize = new List<int>();
			accRingSize = new List<int>();
			double parallelLimit = Math.Max(sktParams.ParallelFilter, 1e-12);
			var inputRings = new List<DRing> { polygon.ExRing };
			if (!polygon.InRings.IsDefault)
			{
				inputRings.AddRange(polygon.InRings);
			}
			for (int r = 0; r < inputRings.Count; r++)
			{
				var ring = new List<DVector3>();
				foreach (var p in inputRings[r].Points)
				{
					var v = new DVector3(p.X - gTransform.X, p.Y - gTransform.Y, 0);
					if (ring.Count == 0 || distance2D(ring[^1], v) > pointEqualityThreshold)
					{
						ring.Add(v);
					}
				}
				if (ring.Count > 1 && distance2D(ring[0], ring[^1]) <= pointEqualityThreshold)
				{
					ring.RemoveAt(ring.Count - 1);
				}

				bool removed = true;
				while (removed && ring.Count >= 3)
				{
					removed = false;
					for (int i = 0; i < ring.Count && ring.Count >= 3; i++)
					{
						var prev = ring[(i + ring.Count - 1) % ring.Count];
						var next = ring[(i + 1) % ring.Count];
						double cross = ((ring[i].X - prev.X) * (next.Y - ring[i].Y) - (ring[i].Y - prev.Y) * (next.X - ring[i].X))
							/ (distance2D(prev, ring[i]) * distance2D(ring[i], next));
						if (Math.Abs(cross) < parallelLimit)
						{
							ring.RemoveAt(i);
							removed = true;
						}
					}
				}

				if (ring.Count < 3)
				{
					if (r == 0)
					{
						rings.Clear();
						ringSize.Clear();
						accRingSize.Clear();
						return rings;
					}
					continue;
				}

				double area = 0;
				for (int i = 0; i < ring.Count; i++)
				{
					var next = ring[(i + 1) % ring.Count];
					area += ring[i].X * next.Y - next.X * ring[i].Y;
				}
				bool isHole = r > 0;
				if ((area > 0) != isHole)
				{
					ring.Reverse();
				}
				rings.Add(ring);
				ringSize.Add(ring.Count);
				accRingSize.Add((accRingSize.Count > 0 ? accRingSize[^1] : 0) + ring.Count);
			}
			return rings;
		}

		private static double distance2D(in DVector3 a, in DVector3 b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}

		/// <summary>
		/// One face per ring edge (face i runs from vertex i to vertex i + 1) and one start line per
		/// vertex, from the vertex between the faces before and after it. False when there is no
		/// exterior ring.
		/// </summary>
		private bool GenerateFaces(List<Line> startLines)
		{
			faces = new List<Face>();
			points = new Dictionary<PointKey, Point>();
			horizontalLines = new Dictionary<int, Line>();
			finishedLines = new List<Line>();
			walkerStartPoint = new List<Point>();
			unfinishedLines = new PriorityQueue<Line, double>();
			indexStatistic = new int[100];
			if (allRings.Count == 0)
			{
				return false;
			}

			foreach (var ring in allRings)
			{
				int first = faces.Count;
				for (int i = 0; i < ring.Count; i++)
				{
					var face = new Face(faces.Count);
					face.originatingFace = face;
					faces.Add(face);
				}
				for (int i = 0; i < ring.Count; i++)
				{
					var prev = faces[first + (i + ring.Count - 1) % ring.Count];
					var cur = faces[first + i];
					var vertex = new Point(prev, cur, cur) { coord = ring[i] };
					var line = new Line { bStart = true };
					line.face[0] = prev;
					line.face[1] = cur;
					line.point[0] = vertex;
					vertex.InsertLine(line);
					prev.line[1] = line;
					cur.line[0] = line;
					startLines.Add(line);
				}
			}

			planeOffsets = new double[faces.Count];
			foreach (var face in faces)
			{
				face.CalculateNormVector();
				planeOffsets[face.index] = DVector3.Dot(face.norm, face.line[0].point[0].coord);
			}
			foreach (var line in startLines)
			{
				line.CalculateDirection(line.face[1].norm, line.face[0].norm);
			}
			totalLineCount = startLines.Count;
			globalFaceCount = faces.Count;
			globalOriginalFaceCount = faces.Count;
			return true;
		}

		private void ComputeIntersectionOfLinesWithAllFaces(List<Line> startLines)
		{
			foreach (var line in startLines)
			{
				processInfo.ThrowIfCancellationRequested();
				ComputeIntersectionPoints(line, -1, -1, traceLogEnabled);
			}
		}

		/// <summary>
		/// Finds where the line reaches the plane of each original face ahead of its start, below
		/// maxZ, inside the extent and, with the spatial grid, in a cell the polygon covers, and queues the line by the lowest. Faces of the line are
		/// skipped, and after a split (index0, index1 &gt;= 0: the third face where the line starts
		/// and the neighbour of the split face on the other side) so are these two and, on one ring,
		/// the faces of the range between them that does not hold the line's faces: that part of the
		/// polygon lies on the other side.
		/// </summary>
		private void ComputeIntersectionPoints(Line line, int index0, int index1, bool logIntersectionPoints)
		{
			int own0 = line.face[0].originatingFace.index;
			int own1 = line.face[1].originatingFace.index;
			bool skipForwardRange = CheckIndices(index0, index1, own0) && CheckIndices(index0, index1, own1);
			var start = line.point[0].coord;
			double tolerance = 1e-7 * gDeltaD;
			for (int f = 0; f < globalOriginalFaceCount; f++)
			{
				if (f == own0 || f == own1 || f == index0 || f == index1)
				{
					continue;
				}
				if (index0 >= 0 && !(skipForwardRange ? CheckIndices(index0, index1, f) : CheckIndices(index1, index0, f)))
				{
					continue;
				}
				var face = faces[f];
				double denominator = DVector3.Dot(face.norm, line.dir);
				if (Math.Abs(denominator) < 1e-12)
				{
					continue;
				}
				double t = (planeOffsets[f] - DVector3.Dot(face.norm, start)) / denominator;
				var coord = new DVector3(start.X + t * line.dir.X, start.Y + t * line.dir.Y, start.Z + t * line.dir.Z);
				if (t < -pointEqualityThreshold || coord.Z > maxZ
					|| coord.X < gMinX - tolerance || coord.X > gMaxX + tolerance || coord.Y < gMinY - tolerance || coord.Y > gMaxY + tolerance
					|| (spatialIndex != null && !spatialIndex.GetValueAtPosition(new DVector2(coord.X + gTransform.X, coord.Y + gTransform.Y))))
				{
					continue;
				}
				var key = new PointKey(line.face[0].index, line.face[1].index, f);
				if (!points.TryGetValue(key, out var point))
				{
					point = new Point(line.face[0], line.face[1], face) { coord = coord };
					points.Add(key, point);
				}
				line.AddIntersectionPoint(new IntersectionPoint(point, t));
				if (logIntersectionPoints)
				{
					processInfo.LogTrace($"intersection of line {own0} {own1} with face {f} at {coord.X} {coord.Y} {coord.Z}");
				}
			}
			line.PrepareIntersectionPoints(SortAllIntersectionPoints);
			TryEnqueueLine(line, logIntersectionPoints);
		}

		/// <summary>
		/// Takes the lines by the height of their next intersection point and handles it if it is an
		/// event at that height, else moves the line on to its next point. At the end the walkers
		/// are set to start where the lines from the polygon vertices end.
		/// </summary>
		private void FillWater()
		{
			while (unfinishedLines.TryDequeue(out var line, out _))
			{
				processInfo.ThrowIfCancellationRequested();
				// a skeleton has fewer than three lines per face; more means the events run away
				// (degenerate input), which would not end
				if (totalLineCount > 8 * globalOriginalFaceCount + 16)
				{
					throw new Exception("Skeleton generation does not converge, skeleton is not complete.");
				}
				var isp = line.GetCurrentIntersectionPoint();
				if (line.point[1] != null || isp == null)
				{
					continue;
				}
				currentZ = isp.coord.Z;
				if (processEvent(line, isp))
				{
					updateStatistic(line);
				}
				else
				{
					line.SetNextIntersectionPoint();
					TryEnqueueLine(line, traceLogEnabled);
				}
			}
			if (traceLogEnabled)
			{
				printStatistic();
			}

			var startPoints = new HashSet<Point>();
			foreach (var line in finishedLines)
			{
				if (line.bStart && startPoints.Add(line.point[1]))
				{
					walkerStartPoint.Add(line.point[1]);
				}
			}
		}

		/// <summary>
		/// The third face at isp is a neighbour of the line's faces: the face between the line and
		/// that neighbour's line vanishes and one line between the outer faces goes on (none when
		/// only three faces are left). Any other face is split when isp lies on its part at this
		/// height. False when isp is no event.
		/// </summary>
		private bool processEvent(Line line, Point isp)
		{
			var face0 = line.face[0];
			var face1 = line.face[1];
			int third = isp.FindIntersectionFace(line);
			var prevLine = face0.line[0];
			var nextLine = face1.line[1];
			var prev = prevLine.face[0];
			var next = nextLine.face[1];
			bool atPrev = prev.originatingFace.index == third || isOnPlane(prev, isp.coord);
			bool atNext = next.originatingFace.index == third || isOnPlane(next, isp.coord);

			if (atPrev && atNext && prev == next)
			{
				if (prevLine.point[1] != null || nextLine.point[1] != null)
				{
					return false;
				}
				isp = pointOfFaces(line, next, isp);
				finishLine(prevLine, isp);
				finishLine(line, isp);
				finishLine(nextLine, isp);
				return true;
			}
			if (atNext && nextLine.point[1] == null && isAhead(nextLine, isp.coord))
			{
				isp = pointOfFaces(line, next, isp);
				finishLine(line, isp);
				finishLine(nextLine, isp);
				var newLine = ComputeIntersectionLine(face0, next, isp);
				face0.line[1] = newLine;
				next.line[0] = newLine;
				ComputeIntersectionPoints(newLine, -1, -1, traceLogEnabled);
				return true;
			}
			if (atPrev && prevLine.point[1] == null && isAhead(prevLine, isp.coord))
			{
				isp = pointOfFaces(line, prev, isp);
				finishLine(prevLine, isp);
				finishLine(line, isp);
				var newLine = ComputeIntersectionLine(prev, face1, isp);
				prev.line[1] = newLine;
				face1.line[0] = newLine;
				ComputeIntersectionPoints(newLine, -1, -1, traceLogEnabled);
				return true;
			}
			if (atPrev || atNext)
			{
				return false;
			}

			foreach (var face in faces)
			{
				if (face.originatingFace.index == third && face != face0 && face != face1
					&& face.line[0].point[1] == null && face.line[1].point[1] == null && isWithinFace(face, isp.coord))
				{
					isp.InsertLine(line);
					finishedLines.Add(line);
					SplitFaceAtLine(face, line, isp, traceLogEnabled);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The point of the three faces; when a neighbour's plane passes through the intersection
		/// point of another face (several events at one place), the point of the neighbour at the same
		/// place.
		/// </summary>
		private Point pointOfFaces(Line line, Face third, Point isp)
		{
			if (isp.FindIntersectionFace(line) == third.originatingFace.index)
			{
				return isp;
			}
			var key = new PointKey(line.face[0].index, line.face[1].index, third.originatingFace.index);
			if (!points.TryGetValue(key, out var point))
			{
				point = new Point(line.face[0], line.face[1], third) { coord = isp.coord };
				points.Add(key, point);
			}
			return point;
		}

		private void finishLine(Line line, Point end)
		{
			line.point[1] = end;
			end.InsertLine(line);
			finishedLines.Add(line);
		}

		private bool isOnPlane(Face face, in DVector3 coord)
		{
			return Math.Abs(DVector3.Dot(face.norm, coord) - planeOffsets[face.originatingFace.index]) < 1e-7 * gDeltaD;
		}

		private bool isAhead(Line line, in DVector3 coord)
		{
			return DVector3.Dot(line.dir, coord - line.point[0].coord) > -1e-7 * gDeltaD;
		}

		/// <summary>
		/// Whether the point lies, along the face's edge, between the face's two lines at its height.
		/// </summary>
		private bool isWithinFace(Face face, in DVector3 coord)
		{
			// the edge runs along (norm.Y, -norm.X), see Face.CalculateNormVector
			double length = Math.Sqrt(face.norm.X * face.norm.X + face.norm.Y * face.norm.Y);
			double ex = face.norm.Y / length;
			double ey = -face.norm.X / length;
			var start = positionAtHeight(face.line[0], coord.Z);
			var end = positionAtHeight(face.line[1], coord.Z);
			double s = ex * coord.X + ey * coord.Y;
			double tolerance = 1e-7 * gDeltaD;
			return s >= ex * start.X + ey * start.Y - tolerance && s <= ex * end.X + ey * end.Y + tolerance;
		}

		private static DVector3 positionAtHeight(Line line, double z)
		{
			var start = line.point[0].coord;
			if (Math.Abs(line.dir.Z) < 1e-12)
			{
				return start;
			}
			double t = (z - start.Z) / line.dir.Z;
			return new DVector3(start.X + t * line.dir.X, start.Y + t * line.dir.Y, z);
		}
	}
}
