/*
 * Builds skeleton lines for a polygon by intersecting planar faces and walking the points where
 * those lines meet. A large polygon can first be cut by Split into overlapping buffered tiles, and
 * each tile is processed by its own SkeletonGenerator in parallel. GenerateSkeleton does the
 * following in order: it derives tolerances from the extent, may build a spatial boolean grid,
 * generates faces, intersects lines with faces, fills, and then checks that every created line
 * finished. ComputeIntersectionLine and SplitFaceAtLine create lines, count them in totalLineCount
 * and link them to their points and faces. Walker steps from point to point along non-start lines,
 * claims points by id and spawns a second walker where a point branches.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using Newtonsoft.Json;
using System.Text;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public partial class SkeletonGenerator
	{
		/// <summary>
		/// Desired maximum number of cells in the spatial boolean grid.
		/// </summary>
		public const int SpatialGridMaxCellCount = 20_000;
		/// <summary>
		/// If the estimated speedup factor is less than this threshold, the spatial boolean grid is not used.
		/// </summary>
		public const double SpatialGridBenefitThreshold = 0.8;
		/// <summary>
		/// The spatial boolean grid will not be used, if the input polygon has less vertices than this value.
		/// </summary>
		public const int SpatialGridMinVertexCount = 50;

		/// <summary>
		/// When this flag is enabled, the intersection points of one line are sorted before adding them into the face
		/// It is believed, that sorting them is not necessary, as always two intersection points of the same polygon are connected in a line.
		/// As long as there arn't any vertices exactly on a line, the result should always be the same. Otherwise the "jumps" of the walker might be too high,
		/// because two intersection points of different polygons may be connected.
		/// There are no known issues, when sorting is not done. When there is an issue in some weired cases, sorting may be reenabled again.
		/// </summary>
		public const bool SortAllIntersectionPoints = false;

		private readonly ProcessInfo processInfo;
		private readonly DSinglePolygon inputPolygon;
		/// <summary>
		/// Stays null unless the vertex-count and fill-ratio tests in GenerateSkeleton show that
		/// the grid is worthwhile.
		/// </summary>
		private BooleanSpatialIndex? spatialIndex;
		public readonly SkeletonParameter sktParams;
		private readonly bool traceLogEnabled;
		/// <summary>
		/// Set in GetExtent to 1e-10 of the larger extent side, so the tolerance scales with the
		/// size of the input.
		/// </summary>
		public double pointEqualityThreshold;
		/// <summary>
		/// Subtracted from the extent coordinates in GetExtent and passed on to the resulting
		/// Skeleton.
		/// </summary>
		public DVector2 gTransform;
		public List<Face> faces;
		/// <summary>
		/// Incremented for each line created in ComputeIntersectionLine; GenerateSkeleton requires
		/// it to equal finishedLines.Count at the end.
		/// </summary>
		public int totalLineCount;
		/// <summary>
		/// The key is the Z of the line's current intersection point, lowered by
		/// pointEqualityThreshold for lines whose direction Z is below 1e-12.
		/// </summary>
		public PriorityQueue<Line, double> unfinishedLines;
		public List<int> ringSize;
		/// <summary>
		/// Read by CheckIndices as the exclusive end index of each ring; a ring starts where the
		/// previous entry ends.
		/// </summary>
		public List<int> accRingSize;
		public List<List<DVector3>> allRings;
		public Dictionary<PointKey, Point> points;
		/// <summary>
		/// The key packs two face indices as face0.index + (face1.index &lt;&lt; 20). For example,
		/// faces 3 and 5 give 3 + 5 * 1048576 = 5242883.
		/// </summary>
		public Dictionary<int, Line> horizontalLines;
		public double currentZ;
		public int globalFaceCount;
		public int globalOriginalFaceCount;
		public double gMinX;
		public double gMinY;
		public double gMaxX;
		public double gMaxY;
		public double gDeltaX;
		public double gDeltay;
		public double gDeltaD;
		/// <summary>
		/// Set to 0.501 of the larger extent side.
		/// </summary>
		public double maxZ;

		/// <summary>
		/// Runs one generator on the whole polygon without splitting. It returns null when face
		/// generation fails.
		/// </summary>
		public static Skeleton GenerateSkeleton(ProcessInfo processInfoIn, DSinglePolygon inputPolygon, in SkeletonParameter sktParams)
		{
			SkeletonGenerator generator = new SkeletonGenerator(processInfoIn, inputPolygon, in sktParams);
			return generator.GenerateSkeleton();
		}

		public List<Line> finishedLines;
		public List<Point> walkerStartPoint;
		/// <summary>
		/// Holds 100 buckets of current intersection-point indices; the last bucket collects every
		/// index of 99 or above.
		/// </summary>
		private int[] indexStatistic;

		private void GetExtent(DSinglePolygon singlePolygon)
		{
			// Example: an extent 100 wide and 40 high gives gDeltaD 100, a point tolerance of 1e-8
			// and a maxZ of 50.1.
			gMinX = singlePolygon.Extent.Min.X - gTransform.X;
			gMinY = singlePolygon.Extent.Min.Y - gTransform.Y;
			gMaxX = singlePolygon.Extent.Max.X - gTransform.X;
			gMaxY = singlePolygon.Extent.Max.Y - gTransform.Y;
			gDeltaX = gMaxX - gMinX;
			this.gDeltay = this.gMaxY - this.gMinY;
			this.gDeltaD = gDeltaX < gDeltay ? gDeltay : gDeltaX;
			this.pointEqualityThreshold = 1e-10 * this.gDeltaD;
			this.maxZ = 0.501 * this.gDeltaD;
		}

		public static List<Skeleton> GenerateSkeletonsFromSplittedInputPolygon(ProcessInfo processInfoIn, DSinglePolygon inputPolygon, SkeletonParameter sktParams, bool allowSplitting)
		{
			List<(DSinglePolygon poly, Extent extent)> splittedPolygons = new();
			// Each tile is expanded by this buffer on every side, so neighbouring tiles overlap.
			double buffer = sktParams.MinWidth * sktParams.StartWidthCheckFactor;
			if (allowSplitting)
			{
				Split(processInfoIn, 0, inputPolygon, inputPolygon.Extent, splittedPolygons, sktParams.LimitNodes, buffer);
			}
			else
			{
				splittedPolygons.Add((inputPolygon, inputPolygon.Extent));
			}
			var list = new ConcurrentBag<Skeleton>();
			// Every tile gets its own generator, so no generator state is shared between threads.
			// The ConcurrentBag does not keep the order of splittedPolygons.
			Parallel.ForEach(splittedPolygons, processInfoIn.CreateParallelOptions(), splittedPoly =>
			{
				SkeletonGenerator generator = new SkeletonGenerator(processInfoIn, splittedPoly.poly, in sktParams);
				Skeleton skeleton = generator.GenerateSkeleton();
				// A failed tile still contributes a null entry, so callers must expect nulls in
				// the returned list.
				if (skeleton == null)
				{
					list.Add(null);
					return;
				}
				// Keeps the tile polygon and its unbuffered cut extent, which lets the tile's
				// skeleton be related to its non-overlapping area.
				skeleton.spittedInputPolygon = splittedPoly.poly;
				skeleton.extentUnbuffered = splittedPoly.extent;
				list.Add(skeleton);
			});
			return list.ToList();
		}

		/// <summary>
		/// Recursively cuts the polygon into a grid of tiles until each piece has at most
		/// maxVertCount points or is no wider or taller than three buffers. Each such piece is
		/// added together with its cut extent.
		/// </summary>
		public static void Split(QUARONEX.LibGo.Helpers.ProcessInfo processInfoIn, int recursion, QUARONEX.LibGo.Vector.DSinglePolygon polygon, QUARONEX.LibGo.Vector.Extent cutExtent, System.Collections.Generic.List<System.ValueTuple<QUARONEX.LibGo.Vector.DSinglePolygon, QUARONEX.LibGo.Vector.Extent>> splittedPolygons, int maxVertCount, double buffer)
		{
			if (polygon.PointCount > maxVertCount && polygon.Extent.Width > 3.0 * buffer && polygon.Extent.Height > 3.0 * buffer)
			{
				// Example: 2500 points with maxVertCount 1000 gives Ceiling(2.5) = 3 tiles, which
				// GetRowsCols arranges into rows and columns.
				int tileCount = (int)Math.Ceiling(polygon.PointCount / (double)maxVertCount);
				QUARONEX.LibGo.Indices.Index2 rowsCols = QUARONEX.LibGo.Helpers.MiscHelpers.GetRowsCols(polygon.Extent, tileCount);
				// The grid layout comes from the polygon extent, but the tile sizes divide
				// cutExtent, so tiles never reach past the region assigned to this call.
				double tileWidth = cutExtent.Width / rowsCols.X;
				double tileHeight = cutExtent.Height / rowsCols.Y;
				for (int i = 0; i < rowsCols.Y; i++)
				{
					for (int j = 0; j < rowsCols.X; j++)
					{
						if (processInfoIn.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
						{
							QUARONEX.LibGo.Helpers.UnstructedLoggerExtensions.LogTrace(processInfoIn, $"Generate tile with index x: {j}, y:{i}: recursion: {recursion}");
						}
						QUARONEX.LibGo.Vector.Extent extent = new QUARONEX.LibGo.Vector.Extent(cutExtent.Min.X + j * tileWidth, cutExtent.Min.Y + i * tileHeight, cutExtent.Min.X + (j + 1) * tileWidth, cutExtent.Min.Y + (i + 1) * tileHeight);
						// The buffered extent is used for clipping so that pieces overlap their
						// neighbours by the buffer.
						QUARONEX.LibGo.Vector.Extent extent2 = extent.GetExpanded(buffer, buffer, false);
						QUARONEX.LibGo.Vector.DMultiPolygon intersection = QUARONEX.LibGo.Vector.GeometryOperator.ComputeIntersection(polygon, new QUARONEX.LibGo.Vector.DSinglePolygon(extent2, polygon.SpatRef))?.GetPolygonComponents();
						if (intersection != null)
						{
							foreach (DSinglePolygon item in intersection.Polygons)
							{
								// Only pieces for which HitTest against the unbuffered tile
								// succeeds are recursed into. The cut extent passed down is the
								// tile clipped to the piece's extent.
								if (item.HitTest(extent))
								{
									Extent itemExtent = item.Extent;
									Split(processInfoIn, recursion + 1, item, Extent.Intersect(ref extent, ref itemExtent), splittedPolygons, maxVertCount, buffer);
								}
							}
						}
					}
				}
				return;
			}
			if (processInfoIn.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
			{
				QUARONEX.LibGo.Helpers.UnstructedLoggerExtensions.LogTrace(processInfoIn, $"Add Splitted Polygon, recursion: {recursion}");
				QUARONEX.LibGo.Helpers.UnstructedLoggerExtensions.LogTrace(processInfoIn, $"Polygon:   LowerLeft: {polygon.Extent.LowerLeft}, LowerRight: {polygon.Extent.LowerRight}, UpperLeft: {polygon.Extent.UpperLeft}, UpperRight: {polygon.Extent.UpperRight}");
				QUARONEX.LibGo.Helpers.UnstructedLoggerExtensions.LogTrace(processInfoIn, $"CutExtent: LowerLeft: {cutExtent.LowerLeft}, LowerRight: {cutExtent.LowerRight}, UpperLeft: {cutExtent.UpperLeft}, UpperRight: {cutExtent.UpperRight}");
			}
			// Leaf case: the piece is small enough or too narrow to cut further.
			splittedPolygons.Add((polygon, cutExtent));
		}

		private Skeleton GenerateSkeleton()
		{
			GetExtent(inputPolygon);

			// The grid is considered only for at least 50 vertices and for polygons filling less
			// than 0.8 of their extent. The cell count is capped at the smaller of 20000 and the
			// vertex count.
			if (inputPolygon.PointCount >= SpatialGridMinVertexCount)
			{
				double fractionFill = inputPolygon.Area / inputPolygon.Extent.Area;
				if (fractionFill < SpatialGridBenefitThreshold)
				{
					spatialIndex = new(inputPolygon.Extent, Math.Min(SpatialGridMaxCellCount, inputPolygon.PointCount), pointEqualityThreshold);
					spatialIndex.Insert(inputPolygon, SpatialGridBenefitThreshold);

					// The grid is discarded again if its fill ratio after insertion exceeds the
					// benefit threshold.
					if (spatialIndex.GetFillRatio() > SpatialGridBenefitThreshold)
					{
						spatialIndex = null;
					}
				}
			}

			allRings = GenerateRingsForInputPolygon(inputPolygon);
			List<Line> startLines = new List<Line>();
			if (!this.GenerateFaces(startLines))
			{
				return null;
			}

			ComputeIntersectionOfLinesWithAllFaces(startLines);

			FillWater();

			// Intersection points are dropped from every finished line, and the lookup maps are
			// cleared, before the result is built. The cleared maps are not reused after this.
			foreach (var line in finishedLines)
			{
				line.RemoveIntersectionPoints();
			}

			points.Clear();
			horizontalLines.Clear();

			// Each line counted in totalLineCount must have reached finishedLines; otherwise
			// generation throws instead of returning a partial skeleton.
			if (finishedLines.Count != totalLineCount)
			{
				throw new Exception("Not all allocated lines are finished, skeleton is not complete.");
			}

			return new Skeleton(in sktParams, inputPolygon?.SpatRef, gTransform, finishedLines, walkerStartPoint);
		}

		/// <summary>
		/// Finds the ring that holds i2; if no ring holds it, the last ring's bounds remain. The
		/// method returns false only when i0 and i1 lie in that ring and i2 falls on the cyclic
		/// range from i0 to i1, inclusive at both ends.
		/// </summary>
		public bool CheckIndices(int i0, int i1, int i2)
		{
			int ringStart = 0;
			int ringEnd = ringSize[0];
			for (int j = 0; j < accRingSize.Count; j++)
			{
				if (j == 0)
				{
					ringStart = 0;
				}
				else
				{
					ringStart = accRingSize[j - 1];
				}

				ringEnd = accRingSize[j];
				if (i2 >= ringStart && i2 < ringEnd)
				{
					break;
				}
			}

			if (i0 >= ringStart && i0 < ringEnd && i1 >= ringStart && i1 < ringEnd)
			{
				if (i1 > i0)
				{
					if (i2 >= i0 && i2 <= i1)
					{
						return false;
					}
				}
				else
				{
					// Wrap-around case. Example: with a ring spanning 10..19, i0 = 17 and i1 = 12,
					// index 18 or 11 returns false, while 14 returns true.
					if (i2 >= i0 || i2 <= i1)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Queues the line keyed by its current intersection point's Z and returns false when it
		/// has none. The check flag only controls trace logging.
		/// </summary>
		private bool TryEnqueueLine(Line l1, bool check = false)
		{
			Point isp = l1.GetCurrentIntersectionPoint();
			if (isp != null)
			{
				double offset = 0;
				// For a near-horizontal line, the key is lowered by pointEqualityThreshold so that
				// it does not tie with other lines at the same Z.
				if (l1.dir.Z < 1e-12)
				{
					offset = pointEqualityThreshold;
				}
				unfinishedLines.Enqueue(l1, isp.coord.Z - offset);
				return true;
			}
			else
			{
				if (check && traceLogEnabled)
				{
					processInfo.LogTrace($"line not enqued: {l1.face[0].originatingFace.index} {l1.face[1].originatingFace.index}");
				}

				return false;
			}
		}

		private void updateStatistic(Line line)
		{
			int index = line.GetCurrentPointIndex();

			if (index >= 99)
			{
				indexStatistic[99]++;
			}
			else
			{
				indexStatistic[index]++;
			}
		}

		private void printStatistic()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Statistics over actual intersection point used.");

			for (int i = 0; i < 100; i++)
			{
				sb.AppendLine($"occurrence[{i}] = {indexStatistic[i]}");
			}
			processInfo.LogTrace(sb.ToString());
		}

		/// <summary>
		/// Creates a line that starts at startPoint, with its direction derived from the two face
		/// normals (face1 first). The line is counted, registered on startPoint and, if
		/// near-horizontal, recorded in horizontalLines.
		/// </summary>
		private Line ComputeIntersectionLine(Face face0, Face face1, Point startPoint)
		{
			Line line = new Line();

			totalLineCount++;
			line.CalculateDirection(face1.norm, face0.norm);
			if (traceLogEnabled)
			{
				processInfo.LogTrace($"ComputeIntersectionLine: {face0.index} {face1.index}");
			}

			line.face[0] = face0;
			line.face[1] = face1;

			line.point[0] = startPoint;
			line.bStart = false;
			startPoint.InsertLine(line);
			if (line.dir.Z < 1e-8)
			{
				// Dictionary.Add throws if the same face pair is registered twice. The packed key
				// stays distinct only while face0.index is below 2^20.
				this.horizontalLines.Add(face0.index + (face1.index << 20), line);
			}

			return line;
		}

		/// <summary>
		/// Splits faceToSplit at isp into itself and a new face with the same normal and
		/// originating face. Two new lines leave isp, and the splitting line is ended there.
		/// </summary>
		private Face SplitFaceAtLine(Face faceToSplit, Line splittingLine, Point isp, bool logIntersectionPoints)
		{
			Face newFace = new Face(globalFaceCount++);

			faceToSplit.originatingFace.AddSplittedFace(newFace);
			newFace.norm = faceToSplit.norm;
			newFace.originatingFace = faceToSplit.originatingFace;
			if (traceLogEnabled)
			{
				processInfo.LogTrace($"allocate new face with index: {newFace.index}");
			}

			faces.Add(newFace);

			Face outFace0 = splittingLine.face[0];
			Face outFace1 = splittingLine.face[1];

			// These origin indices are read before faceToSplit.line[1] is reassigned further down;
			// after that reassignment they would come from line1 instead.
			int originIndex1 = faceToSplit.line[1].face[1].originatingFace.index;
			int originIndex2 = faceToSplit.line[0].face[0].originatingFace.index;

			Line line1 = ComputeIntersectionLine(faceToSplit, outFace1, isp);
			ComputeIntersectionPoints(line1, outFace0.originatingFace.index, originIndex1, logIntersectionPoints);
			// Set to isp again after ComputeIntersectionPoints, so the line starts at isp whatever
			// that call leaves in point[0].
			line1.point[0] = isp;
			Line line2 = ComputeIntersectionLine(outFace0, newFace, isp);
			ComputeIntersectionPoints(line2, outFace1.originatingFace.index, originIndex2, logIntersectionPoints);
			line2.point[0] = isp;

			splittingLine.point[1] = isp;
			newFace.line[0] = line2;
			// The new face takes over faceToSplit's former second line and becomes that line's
			// first face, while faceToSplit is closed by line1.
			newFace.line[1] = faceToSplit.line[1];
			newFace.line[1].face[0] = newFace;
			faceToSplit.line[1] = line1;
			outFace1.line[0] = line1;
			outFace0.line[1] = line2;
			isp.InsertLine(line1);
			isp.InsertLine(line2);

			return newFace;
		}
	}

	public class Walker
	{
		/// <summary>
		/// Increments atomically, so walkers created on different threads get distinct ids starting
		/// at 0.
		/// </summary>
		public class IdProvider
		{
			private int lastId = -1;

			public int GetNewId()
			{
				return Interlocked.Increment(ref lastId);
			}
		}

		private readonly IdProvider idProvider;
		public readonly int Id;
		public readonly List<Point> PathPoints;
		private Point actualPoint;
		private double walkedDistance;
		public bool Finished
		{
			get; private set;
		}

		/// <summary>
		/// When exactly two of the start point's three lines are start lines, the walker begins at
		/// half their summed 2D length. For example, lengths 4 and 6 give a starting distance of 5.
		/// A point's lenghtFromStart is set only while it is still 0.
		/// </summary>
		public Walker(QUARONEX.LibGo.Helpers.ProcessInfo processInfo, IdProvider idProvider, Point actualPointIn)
		{
			this.idProvider = idProvider;
			Id = idProvider.GetNewId();

			PathPoints = new List<Point>();
			actualPoint = actualPointIn;
			PathPoints.Add(actualPointIn);

			int numberOfStartPoints = 0;
			double lineLengths = 0;
			for (int i = 0; i < 3; i++)
			{
				if (actualPoint.line[i].bStart)
				{
					numberOfStartPoints++;
					lineLengths += actualPoint.line[i].Lenght2D();
				}
			}
			if (numberOfStartPoints == 2)
			{
				walkedDistance = lineLengths / 2.0;
			}
			if (actualPointIn.lenghtFromStart == 0.0)
			{
				actualPointIn.lenghtFromStart = walkedDistance;
			}

			processInfo.LogTrace($"allocate new walker with id {Id}");
		}

		/// <summary>
		/// Looks at each of the current point's lines that is neither a start line nor already used
		/// by a walker. The first usable neighbour becomes the next point. A second usable
		/// neighbour spawns a new walker at the current point, which is returned; a third one
		/// throws.
		/// </summary>
		public Walker Advance(QUARONEX.LibGo.Helpers.ProcessInfo processInfo)
		{
			Walker newWalker = null;
			Point nextPoint = null;
			int numberOfAdvances = 0;
			for (int i = 0; i < 3; i++)
			{
				var line = actualPoint.line[i];
				if (!line.bStart && !line.bAddedToWalker)
				{
					Point tempPoint;
					if (line.point[0] == actualPoint)
					{
						tempPoint = line.point[1];
					}
					else
					{
						tempPoint = line.point[0];
					}

					if (tempPoint == null)
					{
						Finished = true;
						processInfo.LogWarning($"Error: null Point, finish walker {Id} actualPoint: {actualPoint.face[0].index} {actualPoint.face[1].index} {actualPoint.face[2].index}");
						return null;
					}

					// Unvisited point: the walker claims it with its id, marks the line as used
					// and adds the line's 2D length to its distance.
					if (tempPoint.visitedByWalker == -1)
					{
						if (numberOfAdvances == 0)
						{
							tempPoint.visitedByWalker = Id;
							numberOfAdvances++;
							nextPoint = tempPoint;
							PathPoints.Add(tempPoint);
							line.bAddedToWalker = true;
							walkedDistance += line.Lenght2D();
							if (nextPoint.lenghtFromStart == 0.0)
							{
								nextPoint.lenghtFromStart = walkedDistance;
							}
							processInfo.LogTrace($"advance walker {Id} to point {tempPoint.face[0].index} {tempPoint.face[1].index} {tempPoint.face[2].index}");
						}
						else if (numberOfAdvances == 1)
						{
							// The spawned walker starts at the same point. The line just taken is
							// already marked as used, so that walker takes a different branch.
							newWalker = new Walker(processInfo, idProvider, actualPoint);
						}
						else
						{
							throw new Exception("too much walker splits");
						}
					}
					else if (tempPoint.visitedByWalker != Id)
					{
						if (numberOfAdvances == 0)
						{
							numberOfAdvances++;
							nextPoint = tempPoint;
							PathPoints.Add(tempPoint);
							line.bAddedToWalker = true;
							Finished = true;
							processInfo.LogTrace($"advance and finish walker {Id} to point {tempPoint.face[0].index} {tempPoint.face[1].index} {tempPoint.face[2].index}");
						}
						else if (numberOfAdvances == 1)
						{
							newWalker = new Walker(processInfo, idProvider, actualPoint);
						}
						else
						{
							throw new Exception("too much walker splits");
						}
					}
				}
			}
			// A walker finishes when it has no usable line left; otherwise it moves to the chosen
			// point.
			if (numberOfAdvances == 0)
			{
				processInfo.LogTrace($"finish walker {Id}");
				Finished = true;
			}
			else
			{
				actualPoint = nextPoint;
			}

			return newWalker;
		}
	}
}
