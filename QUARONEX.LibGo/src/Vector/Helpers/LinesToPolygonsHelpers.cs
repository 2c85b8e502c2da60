/*
 * Builds polygons from a network of line segments by walking from segment to segment at shared
 * endpoints and collecting the rings that close. Split lines are indexed twice, by extent and by
 * endpoint; the endpoint index drives findShortestRing, a recursive walk that at each endpoint
 * tries the connecting lines in angle order and closes a ring when it returns to a junction
 * already on its current path. Two StepHistory objects are shared across walks: one holds the
 * current path and is cleared before each walk, the other holds every line side visited in the
 * whole search, so a side used once is not walked again. The public entry points differ in how
 * they seed walks (the crossings of a vertical ray above a point, lines overlapping a polyline, or
 * every split line) and then orient the rings and assign holes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Vector.Helpers
{
	public static partial class LinesToPolygonsHelpers
	{
		/// <summary>
		/// Each line contributes two entries, one per endpoint, flagged by whether it is the start
		/// point, so a ring walk can find every line touching a point and know which end it
		/// reached.
		/// </summary>
		public static PointSpatialIndex<PointEntry> CreatePointSpatialIndex(Extent extent, double tolerance, List<DLine> splittedLines)
		{
			var result = new PointSpatialIndex<PointEntry>(extent, splittedLines.Count, tolerance);

			foreach (var splittedLine in splittedLines)
			{
				result.AddEntry(new PointEntry(splittedLine, splittedLine.StartPoint, true), splittedLine.StartPoint);
				result.AddEntry(new PointEntry(splittedLine, splittedLine.EndPoint, false), splittedLine.EndPoint);
			}

			return result;
		}

		/// <summary>
		/// Lines are keyed by their bounding extent, so a cell or extent lookup returns candidates
		/// that the callers still check with an exact geometric test.
		/// </summary>
		public static ExtentSpatialIndex<DLine> CreateExtentSpatialIndex(Extent extent, double tolerance, List<DLine> splittedLines)
		{
			var result = new ExtentSpatialIndex<DLine>(extent, splittedLines.Count, tolerance);

			foreach (var line in splittedLines)
				result.AddEntry(line, line.Extent);

			return result;
		}
		
		// not thread safe - sets Z value of point
		public static DMultiPolygon GetPolygon(ProcessInfo processInfo,
											   CoordinatePrecision precision, 
											   ISpatRef spatRef,
											   bool zAware,
											   DVector2 point,
											   ExtentSpatialIndex<DLine> lines,
											   PointSpatialIndex<PointEntry> pointSpatialIndex)
		{
			// Finds the face enclosing point: it takes line crossings above the point, lowest
			// first, walks a ring from each side of each crossing, and stops at the first closed
			// ring that contains the point. Rings that close without containing the point are kept
			// as hole candidates. Returns null when no walk yields a containing ring.
			DRingBuilder ringPoints;

			var history = new StepHistory();
			var currentHistory = new StepHistory();

			Junction junction, finalJunction;
			bool closed;

			var closedRings = new List<DRing>();
			DRing finalRing = null;

			#pragma warning disable 162 // Unreachable code detected

			// The iterator is lazy, so breaking on the first containing ring stops the scan of
			// higher grid cells.
			foreach (var cut in GetSortedNearestCutsAtXAboveY(lines, point))
			{
				// Left :
				junction = new Junction(cut.Line, 0, false, cut.LeftSide);
				// Both sides of the crossed line are tried (the cut's LeftSide, then its
				// negation), since the point may lie on either. A side already in the shared
				// history was consumed by an earlier ring and would only repeat it.
				if (!history.Contains(junction))
				{
					// currentHistory must hold only this walk's path; junctions left from a
					// previous walk would be mistaken for a loop closure.
					currentHistory.Clear();
					ringPoints = FindShortestRing(
						precision, 
						spatRef,
						zAware,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var ring = ringPoints.BuildRing();
						if (ring.IsInsideSimple(point.X, point.Y))
						{
							finalRing = ring;
							break;
						}
						// Closed rings that do not enclose the point become holes below if they
						// lie inside the final exterior.
						closedRings.Add(ring);
					}
					else
					{
						// FindShortestRing nulls both outputs whenever it reports not closed, so a
						// non-null value here signals an inconsistent state.
						if (ringPoints != null || finalJunction != null)
							throw new Exception("programming error: closed but no finalJunction or ringPoints");

						processInfo.ThrowIfCancellationRequested();
						// When the left-side walk fails, this continue skips the right side of the
						// same cut and moves to the next crossing.
						continue;
					}
				}

				// Right :
				junction = new Junction(cut.Line, 0, false, !cut.LeftSide);
				if (!history.Contains(junction))
				{
					currentHistory.Clear();
					ringPoints = FindShortestRing(
						precision, 
						spatRef,
						zAware,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var ring = ringPoints.BuildRing();
						if (ring.IsInsideSimple(point.X, point.Y))
						{
							finalRing = ring;
							break;
						}
						closedRings.Add(ring);
					}
					else
					{
						if (ringPoints != null || finalJunction != null)
							throw new Exception("programming error: closed but no finalJunction or ringPoints");
					}
				}
				
				// Cancellation is checked once per cut.
				processInfo.ThrowIfCancellationRequested();
			}
			#pragma warning restore 162

			if (finalRing != null)
			{
				// The hole search reuses both histories, so line sides already used by the outer
				// walks are not walked again.
				var inner = findInnerRings(precision, spatRef, zAware, pointSpatialIndex, finalRing, currentHistory, history);

				// use the innermost ring as the exterior
				DRing exteriorRingActual = finalRing;
				// An inner ring that also contains the point and has a smaller absolute area is a
				// tighter enclosure; with an outer area of 100 and inner rings of 40 and 10 both
				// around the point, the ring of 10 is chosen.
				foreach (var innerRing in inner)
				{
					if (innerRing.IsInsideSimple(point.X, point.Y) && Math.Abs(innerRing.Area) < Math.Abs(exteriorRingActual.Area))
						exteriorRingActual = innerRing;
				}

				// Swap rings if there is an innermost ring
				if (exteriorRingActual != finalRing)
				{
					finalRing = exteriorRingActual;
					closedRings.AddRange(inner.Where(ring => !ReferenceEquals(ring, exteriorRingActual))); // add the external ring to the inner rings if the final ring was a inner ring
					// The other inner rings were moved into closedRings above and come back as
					// holes only if the containment test below accepts them.
					inner.Clear(); // remove the new exterior ring
				}

				// The exterior is normalized to positive signed area; holes are given negative
				// area below.
				if (finalRing.Area < 0)
					finalRing = finalRing.getReversedRing();

				foreach (var ring in closedRings)
				{
					// Containment is tested on the candidate's start point only.
					if (finalRing.IsInsideSimple(ring.StartPoint.X, ring.StartPoint.Y))
					{
						// Holes are normalized to negative signed area, the opposite of the
						// exterior.
						var rcanUse = ring.Area > 0 ? ring.getReversedRing() : ring;
						inner.Add(rcanUse);
					}
					processInfo.ThrowIfCancellationRequested();
				}

				var result = new DMultiPolygon(new DSinglePolygon(finalRing, inner.ToImmutableArray()));
				// Only polygons with more than one hole go through validation; with zero or one
				// hole the polygon is returned as constructed.
				if (inner.Count > 1)
				{
					result = result.GetValidMultiPolygon(null);
				}
				return result;
			}

			return null;
		}
		
		/// <summary>
		/// Builds the faces touching polyline: each split line overlapping it seeds walks on both
		/// sides, all closed rings are collected, and the faces are then cut against each other
		/// from smallest to largest, so each returned area is covered once.
		/// </summary>
		public static List<DMultiPolygon> GetPolygons(ProcessInfo processInfo,
													  bool zAware,
													  DPolyline polyline,
													  ExtentSpatialIndex<DLine> lines,
													  PointSpatialIndex<PointEntry> pointSpatialIndex)
		{
			DRingBuilder ringPoints;

			var history = new StepHistory();
			var currentHistory = new StepHistory();

			Junction junction, finalJunction;
			bool closed;

			var closedRings = new List<DRing>();

			#pragma warning disable 162 // Unreachable code detected
			#pragma warning disable 168 // denotes a variable that is declared but never used

			foreach (var line in GetOverlappingLines(lines, polyline))
			{
				// The two junctions differ only in the last constructor argument, true then false,
				// giving one walk per side of the line.
				junction = new Junction(line, 0, false, true);
				if (!history.Contains(junction))
				{
					currentHistory.Clear();
					ringPoints = FindShortestRing(
						polyline.Precision,
						polyline.SpatRef,
						zAware,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var ring = ringPoints.BuildRing();
						closedRings.Add(ring);
					}
					else
					{
						if (ringPoints != null || finalJunction != null)
							throw new Exception("programming error: closed but no finalJunction or ringPoints");

						processInfo.ThrowIfCancellationRequested();
						// As in GetPolygon, a failed first-side walk skips the second side of this
						// line.
						continue;
					}
				}

				junction = new Junction(line, 0, false, false);
				if (!history.Contains(junction))
				{
					currentHistory.Clear();
					ringPoints = FindShortestRing(
						polyline.Precision,
						polyline.SpatRef,
						zAware,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var ring = ringPoints.BuildRing();
						closedRings.Add(ring);
					}
					else
					{
						if (ringPoints != null || finalJunction != null)
							throw new Exception("programming error: closed but no finalJunction or ringPoints");
					}
				}

				processInfo.ThrowIfCancellationRequested();
			}
			#pragma warning restore 168
			#pragma warning restore 162

			// Ascending absolute area lets small faces be accepted first, so larger rings
			// enclosing them are reduced by subtraction below.
			closedRings.Sort((a, b) => Math.Abs(a.Area).CompareTo(Math.Abs(b.Area)));

			var results = new List<DMultiPolygon>(closedRings.Count);
			foreach (var ring in closedRings)
			{
				// The ring is normalized to positive area; validation can return null, which drops
				// the ring.
				DMultiPolygon polygon = new DMultiPolygon(new DSinglePolygon(ring.Area < 0 ? ring.getReversedRing() : ring)).GetValidMultiPolygon(null);
				if (polygon != null)
				{
					foreach (var result in results)
					{
						// Example: an accepted face of area 4 inside a new ring of area 10
						// overlaps it, so the new polygon is replaced by the difference, an area
						// of 6; a null result means nothing remains and the remaining comparisons
						// are skipped.
						if (GeometryOperator.Overlaps(result, polygon, GeoOpCheckMode.DefaultValidateOnly))
						{
							polygon = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(polygon, result, false));
							if (polygon == null)
								break;
						}
					}

					if (polygon != null) // if not completely covered by previous polygons
						AddPolygonsOverlappingLine(results, polygon, polyline);
				}
			}

			return results;
		}

		/// <summary>
		/// Appends each part of polygon whose rings the polyline intersects; a one-part polygon is
		/// added as is, while matching parts of a multi-part polygon are each wrapped in their own
		/// DMultiPolygon, so parts the polyline misses are dropped.
		/// </summary>
		public static void AddPolygonsOverlappingLine(List<DMultiPolygon> results, DMultiPolygon polygon, DPolyline polyline)
		{
			foreach (var single in polygon.Polygons)
			{
				if (GeometryIntersection.IsPolylineIntersectingRings(polyline, single))
				{
					results.Add(polygon.Polygons.Length == 1 ? polygon : new DMultiPolygon(single));
				}
			}
		}
		
		/// <summary>
		/// Returns lines whose extent touch the polyline and that overlap the polyline.
		/// </summary>
		private static IEnumerable<DLine> GetOverlappingLines(ExtentSpatialIndex<DLine> spatialIndex, DPolyline line)
		{
			// Candidates are gathered by extent first; the exact overlap test below discards lines
			// that only share the bounding box.
			var entries = new UniqueList<DLine>();
			spatialIndex.GetIntersecting(line.Extent, entries);

			foreach (var entry in entries)
			{
				bool overlaps;
				overlaps = GeometryOverlap.IsLineOverlappingPolyline(entry, line);
					
				if (overlaps)
					yield return entry;
			}
		}

		/// <summary>
		/// Returns the cuts of the lines with the vertical above the point, cell by cell going up, each cell's cuts ordered by their Y value.
		/// </summary>
		private static IEnumerable<VerticalCutRelation> GetSortedNearestCutsAtXAboveY(ExtentSpatialIndex<DLine> spatialIndex, DVector2 point)
		{
			// Index of the cell containing the point.
			var index = spatialIndex.GetIndex(point);

			// Out of bound positions return nothing
			if (index.X < 0 || index.Y < 0 || index.X >= spatialIndex.CellCountX || index.Y >= spatialIndex.CellCountY)
				yield break;

			// Reused for every cell and cleared before each, since each cell's batch is sorted and
			// yielded on its own.
			var verticalCuts = new List<VerticalCutRelation>();
			// A line already seen in a lower cell is skipped in higher cells, so each line yields
			// at most one cut: its nearest above the point.
			var previouslyGet = new UniqueList<DLine>();

			while (index.Y < spatialIndex.CellCountY)
			{
				// for each cell in the column go up until the highest cell doing this functions index runs out.
				var entries = spatialIndex.GetCell(index);
				if (entries != null)
				{
					verticalCuts.Clear();
					foreach (var entry in entries)
					{
						if (previouslyGet.Contains(entry)) continue;

						previouslyGet.AddUnsafe(entry);

						bool leftSide;
						double cutY;

						// Get the nearest intercept above the point
						var nearestCutAtXAboveY = entry.getNearestCutAtXAboveY(point.X, point.Y, out cutY, out leftSide);
						// Lines that do not cross the vertical above the point give null and are
						// ignored.
						if (nearestCutAtXAboveY != null)
						{
							verticalCuts.Add(new VerticalCutRelation(entry, leftSide, cutY));
						}
					}

					// If any is found order them by their cut y value so the lowest value is first
					// and return the ordered list.
					if (verticalCuts.Count > 0)
					{
						// Sorting is per cell only; cuts from a higher cell always follow those of
						// lower cells, whatever their Y.
						verticalCuts.Sort();
						foreach (var verticalCut in verticalCuts)
						{
							yield return verticalCut;
						}
					}
				}

				// Only the row advances; the column stays fixed at the point's cell.
				index.Y += 1;
			}
		}
		
		/// <summary>
		/// Finds hole rings inside exteriorRing using only lines that lie wholly within it. Each
		/// line has two entries in the point index, and filtering on IsFromPoint counts each line
		/// once; both endpoints must pass IsInsideSimple. A fresh point index over just these lines
		/// means a walk can only connect to inner lines. Both histories are shared with the
		/// caller's outer search.
		/// </summary>
		private static List<DRing> findInnerRings(CoordinatePrecision precision, 
												  ISpatRef spatRef,
												  bool zAware,
												  PointSpatialIndex<PointEntry> pointSpatialIndex, 
												  DRing exteriorRing, 
												  StepHistory currentHistory, 
												  StepHistory fullHistory)
		{
			var innerLines = new List<DLine>();
			foreach (var entry in pointSpatialIndex.GetEntriesInside(exteriorRing.Extent))
			{
				if (entry.IsFromPoint && 
				    exteriorRing.IsInsideSimple(entry.Line.StartPoint) && 
				    exteriorRing.IsInsideSimple(entry.Line.EndPoint))
				{
					innerLines.Add(entry.Line);
				}
			}

			// Get a new point spatial index of the inner lines
			var innerSpatialIndex = CreatePointSpatialIndex(exteriorRing.Extent, precision.PointsDuplicateTol, innerLines);

			// Get inner rings using the new point spatial index
			var results = new List<DRing>();
			foreach (var line in innerLines)
			{
				// results is appended to by each call.
				findInnerRingsStartingWith(precision, spatRef, zAware,
					line,
					innerSpatialIndex,
					currentHistory,
					fullHistory,
					ref results);
			}

			return results;
		}
		
		#pragma warning disable 162 // Unreachable code detected.
		/// <summary>
		/// Tries both sides of line as starting junctions. The second side is skipped only when a
		/// walk from the first side ran and failed to close; a first side already in history still
		/// lets the second side be tried.
		/// </summary>
		private static void findInnerRingsStartingWith(
			CoordinatePrecision precision, 
			ISpatRef spatRef,
			bool zAware,
			DLine line, 
			PointSpatialIndex<PointEntry> innerSpatialIndex, 
			StepHistory currentHistory, 
			StepHistory fullHistory, 
			ref List<DRing> innerRings)
		{
			DRing innerRing;

			var valid = true;

			var junction = new Junction(line, 0, false, true);
			if (!fullHistory.Contains(junction))
			{
				innerRing = findInnerRing(precision, spatRef, zAware, innerSpatialIndex, junction, currentHistory, fullHistory);
				if (innerRing != null)
				{
					innerRings.Add(innerRing);
				}
				else
				{
					valid = false;
				}
			}

			if (valid)
			{
				junction = new Junction(line, 0, false, false);
				if (!fullHistory.Contains(junction))
				{
					innerRing = findInnerRing(precision, spatRef, zAware, innerSpatialIndex, junction, currentHistory, fullHistory);
					if (innerRing != null)
					{
						innerRings.Add(innerRing);
					}
				}
			}
		}
		#pragma warning restore 162

		/// <summary>
		/// Clears currentHistory, walks one ring and returns it with zero or negative signed area,
		/// reversing positive rings so they can serve as holes; returns null when the walk does not
		/// close.
		/// </summary>
		private static DRing findInnerRing(
			CoordinatePrecision precision, 
			ISpatRef spatRef,
			bool zAware,
			PointSpatialIndex<PointEntry> innerSpatialIndex, 
			Junction startJunction, 
			StepHistory currentHistory, 
			StepHistory fullHistory)
		{
			currentHistory.Clear();
			bool closed;
			Junction finalJunction;
			DRingBuilder ringPoints = FindShortestRing(precision, spatRef, zAware, innerSpatialIndex, startJunction, currentHistory, fullHistory, out finalJunction, out closed);
			if (closed)
			{
				var result = ringPoints.BuildRing();
				if (result.Area > 0) // if it is positive it needs to be reversed.
					result = result.getReversedRing();
				return result;
			}
			return null;
		}
		
		/// <summary>
		/// Discards the polygon index and returns only each part's FinalPolygon, in the same order
		/// as the parts.
		/// </summary>
		public static List<DMultiPolygon> GetConnectedPolygons(ProcessInfo processInfo, List<DPolyline> lines, bool cleanLines)
		{
			ExtentSpatialIndex<PolygonParts> spatialIndex;
			var polyParts = GetConnectedPolygons(processInfo, lines, cleanLines, out spatialIndex);
			var results = new List<DMultiPolygon>(polyParts.Count);
			foreach (var polyPart in polyParts)
			{
				results.Add(polyPart.FinalPolygon);
			}
			return results;
		}

		/// <summary>
		/// Builds every enclosed face of the line network and nests them. Precision and spatial
		/// reference come from the first line, so lines must not be empty. Lines are split over
		/// their combined extent, then each split line seeds two walks that differ in the third
		/// Junction argument; only rings with positive area are kept. Each face then becomes a hole
		/// of the smallest larger face it overlaps, and every face's final polygon is built.
		/// </summary>
		public static List<PolygonParts> GetConnectedPolygons(ProcessInfo processInfo, List<DPolyline> lines, bool cleanLines, out ExtentSpatialIndex<PolygonParts> spatialIndex)
		{
			CoordinatePrecision precision = lines[0].Precision;
			ISpatRef spatRef = lines[0].SpatRef;
			
			var lineExtent = Extent.Empty;
			foreach (var line in lines)
			{
				var lineExtent1 = line.Extent;
				lineExtent.Include(lineExtent1);
			}

			var splittedLines = SplitInfo.GetSplittedLines(processInfo, lines, cleanLines, lineExtent);
			var pointSpatialIndex = CreatePointSpatialIndex(lineExtent, precision.PointsDuplicateTol, splittedLines);

			var polygons = new List<PolygonParts>();
			var history = new StepHistory();
			var currentHistory = new StepHistory();

			foreach (var line in splittedLines)
			{
				// Cleared before each walk, so loop detection sees only this walk's path.
				currentHistory.Clear();
				var junction = new Junction(line, 0, false, false);
				if (!history.Contains(junction))
				{
					Junction finalJunction;
					bool closed;
					DRingBuilder ringPoints = FindShortestRing(
						precision, 
						spatRef,
						false,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var closedRing = ringPoints.BuildRing();
						if (closedRing.Area > 0)
						{
							polygons.Add(new PolygonParts(closedRing));
						}
					}
				}

				currentHistory.Clear();
				junction = new Junction(line, 0, true, false);
				if (!history.Contains(junction))
				{
					Junction finalJunction;
					bool closed;
					DRingBuilder ringPoints = FindShortestRing(
						precision, 
						spatRef,
						false,
						pointSpatialIndex, 
						junction, 
						currentHistory,
						history, 
						out finalJunction, 
						out closed);
					if (closed)
					{
						var closedRing = ringPoints.BuildRing();
						if (closedRing.Area > 0)
						{
							polygons.Add(new PolygonParts(closedRing));
						}
					}
				}

				processInfo.ThrowIfCancellationRequested();
			}

			// Faces are indexed by exterior extent to limit the containment search to nearby
			// faces.
			spatialIndex = new ExtentSpatialIndex<PolygonParts>(lineExtent, polygons.Count, precision.PointsDuplicateTol);
			foreach (var polygon in polygons)
				spatialIndex.AddEntry(polygon, polygon.ExRing.Extent);

			var overlappingExtents = new UniqueList<PolygonParts>();
			foreach (var polygon in polygons)
			{
				spatialIndex.GetOverlapping(polygon.ExRing.Extent, overlappingExtents);

				// Example: for faces of area 100 and 25 with the smaller inside, the 100 face is
				// larger and overlaps, so it receives the 25 ring reversed as a hole, while the 25
				// face also stays in the list as its own polygon. A face never picks itself, since
				// area > area fails.
				double area = polygon.ExRing.Area;
				// Tracks the smallest qualifying area, so with nested faces of 25, 60 and 100 the
				// 25 face becomes a hole of the 60 face only.
				double minBiggerTotalArea = Double.MaxValue;
				PolygonParts biggerPolygonParts = null;
				foreach (var overlappingPolygon in overlappingExtents)
				{
					var overlappingArea = overlappingPolygon.ExRing.Area;

					// find smallest ring that contains us 
					if (overlappingArea > area && 
						overlappingArea < minBiggerTotalArea && 
						GeometryOperator.Overlaps(polygon.TempPolygon, overlappingPolygon.TempPolygon, GeoOpCheckMode.DefaultValidateOnly))
					{
						biggerPolygonParts = overlappingPolygon;
						minBiggerTotalArea = overlappingArea;
					}
				}

				if (biggerPolygonParts != null)
				{
					// InnerRings is created on first use, so faces without holes keep it null and
					// ConstructFinalPolygon uses TempPolygon for them.
					if (biggerPolygonParts.InnerRings == null)
						biggerPolygonParts.InnerRings = new List<DRing> {polygon.ExRing.getReversedRing()};
					else
						biggerPolygonParts.InnerRings.Add(polygon.ExRing.getReversedRing());
				}
			}

			// Final polygons are built only after all holes have been assigned.
			foreach (var polygon in polygons)
				polygon.ConstructFinalPolygon();

			return polygons;
		}
		
		#pragma warning disable 162 // Unreachable code detected
		/// <summary>
		/// Finishes a walk's ring: it sets the first point equal to the last, removes duplicate
		/// points when precision is given, and turns the result into not closed with null outputs
		/// when fewer than four points remain.
		/// </summary>
		public static DRingBuilder FindShortestRing(CoordinatePrecision precision, 
													ISpatRef spatRef,
													bool zAware,
													PointSpatialIndex<PointEntry> spatialIndex, 
													Junction junction, 
													StepHistory currentHistory, 
													StepHistory fullHistory, 
													out Junction finalJunction, 
													out bool closed)
		{
			DRingBuilder ringPoints = findShortestRing(precision, spatRef, zAware, spatialIndex, junction, currentHistory, fullHistory, out finalJunction, out closed);
			if (closed)
			{
				if (ringPoints.PointCount > 0)
				{
					if (ringPoints.IsZAware)
					{
						// Overwriting position 0 with the last point makes start and end
						// identical; the 3D form carries the height as well.
						var addP = ringPoints.GetPosition3D(ringPoints.PointCount - 1);
						ringPoints.SetPosition3D(0, addP);
					}
					else
					{
						var addP = ringPoints.GetPosition(ringPoints.PointCount - 1);
						ringPoints.SetPosition(0, addP);
					}
					
					
					// Remove duplicated points from the ring to make it "broken free" from the line.
					if (precision != null)
					{
						// Duplicates are removed only from rings of at least four points; shorter
						// ones are rejected below anyway.
						if (ringPoints.PointCount >= 4)
						{
							var closedRing = ringPoints.BuildRing();
							var fixedRing = precision.RemoveDuplicatesFromRing(closedRing, null);
							if (!ReferenceEquals(fixedRing, closedRing))
							{
								ringPoints = new DRingBuilder(fixedRing);
							}
						}
					}

					// A triangle needs A, B, C, A; a walk out and back along one line gives A, B,
					// A, only three points, and is rejected.
					if (ringPoints.PointCount < 4) // minimum of 4 points required for a ring
					{
						closed = false;
						finalJunction = null;
						ringPoints = null;
					}
				}
			}
			return ringPoints;
		}
		#pragma warning restore 162
		
		#pragma warning disable 162 // Unreachable code detected
		/// <summary>
		/// Depth-first walk from junction. At its start point, every indexed endpoint identical
		/// under precision becomes a candidate next junction; candidates are sorted by Angle and
		/// tried in order. A candidate already on the current path closes the loop and seeds the
		/// builder with its line. While unwinding, each frame appends its own line until the frame
		/// matching finalJunction by line and AdjLeftTurn sets closed; frames above it return the
		/// ring unchanged, so lead-in lines stay out of it.
		/// </summary>
		private static DRingBuilder findShortestRing(CoordinatePrecision precision, 
													 ISpatRef spatRef,
													 bool zAware,
													 PointSpatialIndex<PointEntry> spatialIndex, 
													 Junction junction, 
													 StepHistory currentHistory, 
													 StepHistory fullHistory, 
													 out Junction finalJunction, 
													 out bool closed)
		{
			finalJunction = null;
			closed = false;

			currentHistory.Add(junction);
			// Marking fullHistory on entry means no later walk in the same search enters this
			// junction again, even if this walk fails.
			fullHistory.Add(junction);
			
			var endPoint = junction.StartPoint;
			var secondLevelJunctions = new List<Junction>();
			// Candidates come from the point index and are accepted only when PointsIdentical
			// holds within the precision's tolerance.
			foreach (var entry in spatialIndex.GetEntriesNear(endPoint))
			{

				if (precision.PointsIdentical(endPoint, entry.Point))
				{
					if (!ReferenceEquals(junction.Line, entry.Line) || junction.Reversed == entry.IsFromPoint) // Don"t join to itself
					{
						secondLevelJunctions.Add(getJunction(junction, entry.Line, entry.IsFromPoint));
					}
				}
			}
			
			if (secondLevelJunctions.Count > 0)
			{
				// sort the lines by their angle (right to left):
				secondLevelJunctions.Sort();

				// first is now the rightest line.
				foreach (var secondLevelJunction in secondLevelJunctions)
				{
					DRingBuilder ringPoints = null;
					// A candidate visited by an earlier walk but not on the current path leaves
					// ringPoints null, so the next angle is tried.
					if (fullHistory.Contains(secondLevelJunction))
					{
						// Found closed ring
						if (currentHistory.Contains(secondLevelJunction))
						{
							finalJunction = secondLevelJunction;
							ringPoints = new DRingBuilder(spatRef, zAware, secondLevelJunction.Line.PointCount);
							secondLevelJunction.AddPoints(ringPoints);
						}
					}
					else
					{
						// The recursive call overwrites finalJunction and closed for this frame.
						ringPoints = findShortestRing(precision, spatRef, zAware, spatialIndex, secondLevelJunction, currentHistory, fullHistory, out finalJunction, out closed);
					}

					if (ringPoints != null)
					{
						if (closed)
						{
							// If an enclosed ring is found, the ring is valid.
						}
						else
						{
							if (ReferenceEquals(finalJunction.Line, junction.Line) && finalJunction.AdjLeftTurn == junction.AdjLeftTurn) // same line as we are at so make it a valid ring by smoothing it with the end of the ring.
							{
								closed = true;
							}
							else
							{
								// Points are appended as the recursion unwinds, deepest line
								// first.
								junction.AddPoints(ringPoints); // add to the existing ring
							}
						}
						
						// The first candidate that yields points decides the result; later
						// candidates at this level are not tried.
						return ringPoints;
					}
				}
			}
				
			// if none found you can't build a ring from junction.
			currentHistory.Remove(junction);
			// The junction was taken off the path above but stays in fullHistory, so this dead end
			// is never explored again.
			return null;
		}
		#pragma warning restore 162

		/// <summary>
		/// One endpoint of a line in the point index; IsFromPoint is true for the line's start
		/// point and false for its end point, as set by CreatePointSpatialIndex.
		/// </summary>
		public sealed class PointEntry
		{
			public readonly DLine Line;
			public readonly DVector2 Point;
			public readonly bool IsFromPoint;

			public PointEntry(DLine line, DVector2 point, bool isFromPoint)
			{
				this.Line = line;
				this.Point = point;
				this.IsFromPoint = isFromPoint;
			}
		}
	
		public sealed partial class Junction : IComparable<Junction>
		{
			/// <summary>
			/// Junctions order by Angle ascending, which findShortestRing uses to choose the next
			/// line; StepHistory keys a junction by Line and AdjLeftTurn only.
			/// </summary>
			public readonly DLine Line;
			public readonly DVector2 StartPoint;
			public readonly DVector2 Direction;
			public readonly double Angle;
			public readonly bool Reversed;
			public readonly bool LeftTurn;
			public readonly bool AdjLeftTurn;

			public int CompareTo(Junction other)
			{
				return this.Angle.CompareTo(other.Angle);
			}
		
			/// <summary>
			/// Appends the whole line's points and heights, in reverse when Reversed is set, so a
			/// ring is assembled one line at a time.
			/// </summary>
			public void AddPoints(DPathBuilder newPathBuilder)
			{
				if (this.Reversed)
				{
					newPathBuilder.AddRangeReversed(this.Line.Points, this.Line.PointHeights);
				}
				else
				{
					newPathBuilder.AddRange(this.Line.Points, this.Line.PointHeights);
				}
			}
		}
	
		/// <summary>
		/// Records visited line sides by filing each line under left or right. The overloads taking
		/// explicit flags swap the side when reversed, so (line, left, reversed) matches (line,
		/// right, not reversed); the Junction overloads use AdjLeftTurn directly.
		/// </summary>
		public sealed class StepHistory
		{
			private readonly UniqueList<DLine> leftTurns = new UniqueList<DLine>();
			private readonly UniqueList<DLine> rightTurns = new UniqueList<DLine>();
		
			public void Add(DLine line, bool leftTurn, bool reversed)
			{
				if (reversed)
					leftTurn = !leftTurn;
				
				if (leftTurn)
				{
					this.leftTurns.Add(line);
				}
				else
				{
					this.rightTurns.Add(line);
				}
			}
		
			public bool Contains(DLine line, bool leftTurn, bool reversed)
			{
				if (reversed)
					leftTurn = !leftTurn;

				if (leftTurn)
				{
					return this.leftTurns.Contains(line);
				}
				else
				{
					return this.rightTurns.Contains(line);
				}
			}
		
			public void Add(Junction junction)
			{
				if (junction.AdjLeftTurn)
				{
					this.leftTurns.Add(junction.Line);
				}
				else
				{
					this.rightTurns.Add(junction.Line);
				}
			}
		
			public void Remove(Junction junction)
			{
				if (junction.AdjLeftTurn)
				{
					this.leftTurns.Remove(junction.Line);
				}
				else
				{
					this.rightTurns.Remove(junction.Line);
				}
			}
		
			public bool Contains(Junction junction)
			{
				if (junction.AdjLeftTurn)
				{
					return this.leftTurns.Contains(junction.Line);
				}

				return this.rightTurns.Contains(junction.Line);
			}
			
			public void Clear()
			{
				this.leftTurns.Clear();
				this.rightTurns.Clear();
			}

		}

		/// <summary>
		/// Mutable holder for a face while GetConnectedPolygons nests faces: ExRing and TempPolygon
		/// (the exterior alone, used for overlap tests) are set at construction, InnerRings stays
		/// null until a hole is assigned, and FinalPolygon is filled by ConstructFinalPolygon.
		/// </summary>
		public class PolygonParts
		{
			public DRing ExRing;
			public DSinglePolygon TempPolygon;
			public List<DRing> InnerRings;
			public DMultiPolygon FinalPolygon;
			public int Count;

			public PolygonParts(DRing ring)
			{
				ExRing = ring;
				TempPolygon = new DSinglePolygon(ExRing);
			}

			public void ConstructFinalPolygon()
			{
				if (InnerRings == null)
				{
					FinalPolygon = new DMultiPolygon(TempPolygon);
				}
				else
				{
					FinalPolygon = new DMultiPolygon(new DSinglePolygon(ExRing, InnerRings.ToImmutableArray()));
				}

				// Both branches go through GetValidMultiPolygon(null), so FinalPolygon always
				// holds the validated form.
				FinalPolygon = FinalPolygon.GetValidMultiPolygon(null); // smoothen
			}
		}

		/// <summary>
		/// Crossing of a line with the vertical above a point: the crossed line, the side flag from
		/// getNearestCutAtXAboveY, and the crossing's Y; sorting is ascending by CutY, lowest
		/// crossing first.
		/// </summary>
		public sealed class VerticalCutRelation : IComparable<VerticalCutRelation>
		{
			public readonly DLine Line;
			public readonly bool LeftSide;
			public readonly double CutY;

			public VerticalCutRelation(DLine line, bool leftSide, double cutY)
			{
				this.Line = line;
				this.LeftSide = leftSide;
				this.CutY = cutY;
			}

			public int CompareTo(VerticalCutRelation other)
			{
				return this.CutY.CompareTo(other.CutY);
			}
		}
	}
}
