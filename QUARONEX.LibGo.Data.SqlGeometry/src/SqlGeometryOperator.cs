/*
 * Runs geometry predicates, set operations, buffers, validity repair and unions by converting the
 * library's DGeometry types to SQL Server SqlGeometry, calling the native method, and converting
 * the result back with the first operand's spatial reference. The constructor calls
 * NativeLibraryLoader.LoadNativeAssemblies before any method converts geometry. Unions of many
 * inputs sort the inputs by the sum of their extent minimum coordinates and cut them into
 * contiguous UnionAggregateWorkItem slices. They then run those slices through a
 * ThreadSafeItemsWorker built from a UnionAggregateWorker and an AccumulateResultsWorker, and read
 * the merged geometry from the latter. Validity repair rebuilds each polygon as its exterior minus
 * its holes and unions the pieces.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using QUARONEX.LibGo.Data.SqlGeometry.Helpers;
using Microsoft.SqlServer.Types;
using QUARONEX.LibGo.Data.SqlGeometry.SqlServerTypes;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.SqlGeometry
{
	public class SqlGeometryOperator : IGeometryOperator
	{
		/// <summary>
		/// When false, unions always use a single work item. When true, they split only if there
		/// are more than twice WorkerThreadCount inputs.
		/// </summary>
		public bool UseMultithreading { get; set; } = true;

		/// <summary>
		/// Multiplies WorkerThreadCount to get the work item count, which is capped at half the
		/// input count. For example, factor 2 with 4 threads and 100 polygons gives min(8, 50) = 8
		/// items.
		/// </summary>
		public int UnionMultithreadingFactor { get; set; } = 1;

		/// <summary>
		/// priority is only stored and exposed through Priority. The native assembly load runs
		/// here, so it happens before any geometry conversion on this instance.
		/// </summary>
		public SqlGeometryOperator(int priority = 500)
		{
			Priority = priority;

			// Load sql types
			NativeLibraryLoader.LoadNativeAssemblies();
		}

		public int Priority { get; }

		/// <summary>
		/// An input that SQL Server already reports as valid comes back with only its winding order
		/// checked. Otherwise it is rebuilt through ConstructValidMultiPolygon, reduced to its
		/// polygon components, given back its Z values if the repair dropped them, and
		/// winding-checked. A null component result passes through as null.
		/// </summary>
		public DMultiPolygon MakeValidPolygon(DMultiPolygon polygon)
		{
			// Check if valid polygon
			SqlBoolean valid = polygon.ToSqlGeometry(GeoOpCheckModeBase.Disabled).STIsValid();

			if (valid.IsTrue)
			{
				return polygon?.GetWindingOrderCheckedMultiPolygon();
			}

			// Conversions here use GeoOpCheckModeBase.Disabled, and the repaired geometry takes
			// the input's spatial reference.
			DMultiPolygon validMultiPolygon = ConstructValidMultiPolygon(polygon).ToDGeometry(GeoOpCheckModeBase.Disabled, polygon.SpatRef).GetPolygonComponents();

			// Repair might destroy the z-info
			if (validMultiPolygon != null && polygon.IsZAware && !validMultiPolygon.IsZAware)
			{
				validMultiPolygon = validMultiPolygon.CopyHeightsFrom(polygon);
			}

			return validMultiPolygon?.GetWindingOrderCheckedMultiPolygon();
		}

		/// <summary>
		/// One polygon is repaired directly. Several are repaired one by one, unioned through a
		/// GeometryUnionAggregate, and the union is passed through MakeValid once more.
		/// </summary>
		private static Microsoft.SqlServer.Types.SqlGeometry ConstructValidMultiPolygon(DMultiPolygon multiPoly)
		{
			if (multiPoly.Polygons.Length == 1)
			{
				return ConstructValidSinglePolygon(multiPoly.Polygons[0]);
			}

			GeometryUnionAggregate aggregate = new GeometryUnionAggregate();
			// The aggregate follows the SQL CLR aggregate contract: Init before Accumulate,
			// Terminate to read the result.
			aggregate.Init();

			foreach (DSinglePolygon singlePoly in multiPoly.Polygons)
			{
				aggregate.Accumulate(ConstructValidSinglePolygon(singlePoly));
			}

			return aggregate.Terminate().MakeValid();
		}

		/// <summary>
		/// Polygons that pass IsConfirmedValid are converted whole and passed through MakeValid.
		/// Others are rebuilt from the exterior ring alone, and then their holes, each made valid
		/// separately, are subtracted.
		/// </summary>
		private static Microsoft.SqlServer.Types.SqlGeometry ConstructValidSinglePolygon(DSinglePolygon singlePoly)
		{
			Microsoft.SqlServer.Types.SqlGeometry validSinglePoly;

			if (singlePoly.IsConfirmedValid())
			{
				// Create new and make valid
				validSinglePoly = singlePoly.ToSqlGeometry(GeoOpCheckModeBase.Disabled).MakeValid();
			}
			else
			{
				// Make exterior ring valid
				validSinglePoly = new DSinglePolygon(singlePoly.ExRing).ToSqlGeometry(GeoOpCheckModeBase.Disabled).MakeValid();

				// subtract in rings
				if (singlePoly.InRings.Length > 0)
				{
					Microsoft.SqlServer.Types.SqlGeometry holes;

					// One hole is used directly. Several are unioned first, so STDifference is
					// called once with the combined hole area.
					if (singlePoly.InRings.Length == 1)
					{
						holes = new DSinglePolygon(singlePoly.InRings[0]).ToSqlGeometry(GeoOpCheckModeBase.Disabled).MakeValid();
					}
					else // Aggregate
					{
						GeometryUnionAggregate aggInRings = new GeometryUnionAggregate();
						aggInRings.Init();

						foreach (DRing ring in singlePoly.InRings)
						{
							aggInRings.Accumulate(new DSinglePolygon(ring).ToSqlGeometry(GeoOpCheckModeBase.Disabled).MakeValid());
						}

						holes = aggInRings.Terminate().MakeValid();
					}

					validSinglePoly = validSinglePoly.STDifference(holes).MakeValid();
				}
			}

			return validSinglePoly;
		}

		/// <summary>
		/// A zero distance returns the same instance, not a copy. The tolerance is |distance| /
		/// quadSegs², so distance 10 with the default 8 gives 10/64 ≈ 0.156. The false argument
		/// makes that tolerance absolute rather than relative to the geometry.
		/// </summary>
		public DGeometry ComputeBuffered(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance, int quadSegs = 8)
		{
			if (distance == 0)
			{
				return first;
			}

			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry nativeBuffered = geomA.BufferWithTolerance(distance, Math.Abs(distance) / (quadSegs * quadSegs), false);

			return nativeBuffered.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		public DGeometry ComputeBufferedSquared(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance)
		{
			if (distance == 0)
			{
				return first;
			}

			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);

			// Tolerance is 1.5 × |distance|, which is far coarser than in ComputeBuffered.
			// Distance 4 gives tolerance 6 here versus 4/64 = 0.0625 there.
			Microsoft.SqlServer.Types.SqlGeometry nativeBuffered = geomA.BufferWithTolerance(distance, Math.Abs(1.5 * distance), false);

			return nativeBuffered.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		public DGeometry ComputeMinimumRotatedRectangle(GeoOpCheckModeBase geoCheckMode, DGeometry first)
		{
			throw new NotImplementedException();
		}

		public DGeometry ComputeMinimumBoundingCircle(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, out DVector2 center, out double radius)
		{
			throw new NotImplementedException();
		}

		public DPoint ComputeCentroid(GeoOpCheckModeBase geoOpCheckMode, DGeometry first)
		{
			Microsoft.SqlServer.Types.SqlGeometry nativeCentroid = first.ToSqlGeometry(geoOpCheckMode).STCentroid();

			return nativeCentroid.ToDGeometry(geoOpCheckMode, first.SpatRef).ToPoint(true, true);
		}

		public DGeometry ComputeConvexHull(GeoOpCheckModeBase geoOpCheckMode, DGeometry first)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry nativeConvexHull = geomA.STConvexHull();

			return nativeConvexHull.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		/// <summary>
		/// Like the other binary operations, both inputs are converted with the same check mode,
		/// and the result inherits first's spatial reference; other's spatial reference is not
		/// consulted.
		/// </summary>
		public DGeometry ComputeDifference(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry diffGeom = geomA.STDifference(geomB);

			return diffGeom.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		/// <summary>
		/// STDistance gives SQL NULL when SQL Server cannot compute a distance. This method throws
		/// in that case, while DistanceWithin returns false.
		/// </summary>
		public double ComputeDistance(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			SqlDouble nativeDistance = geomA.STDistance(geomB);

			if (nativeDistance.IsNull)
			{
				throw new InvalidOperationException("Distance is NULL!");
			}

			return nativeDistance.Value;
		}

		public DGeometry ComputeIntersection(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry nativeIntersection = geomA.STIntersection(geomB);

			return nativeIntersection.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		/// <summary>
		/// A negative buffer of shrink runs first, then a positive buffer of buffer, each with
		/// tolerance |value| / quadSegs². Either step is skipped when its value is 0. Order
		/// matters: shrink 2 then buffer 2 removes parts narrower than about 4, which neither step
		/// alone does.
		/// </summary>
		public DGeometry ComputeShrinkedAndBuffered(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double shrink, double buffer, int quadSegs = 8)
		{
			if (shrink == 0 && buffer == 0)
			{
				return first;
			}

			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);

			if (shrink != 0)
			{
				geomA = geomA.BufferWithTolerance(-shrink, Math.Abs(shrink) / (quadSegs * quadSegs), false);
			}

			if (buffer != 0)
			{
				geomA = geomA.BufferWithTolerance(buffer, Math.Abs(buffer) / (quadSegs * quadSegs), false);
			}

			return geomA.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		public DGeometry ComputeSymmetricDifference(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry nativeSymDiff = geomA.STSymDifference(geomB);

			return nativeSymDiff.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		public DGeometry ComputeUnion(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			Microsoft.SqlServer.Types.SqlGeometry nativeUnion = geomA.STUnion(geomB);

			return nativeUnion.ToDGeometry(geoOpCheckMode, first.SpatRef);
		}

		/// <summary>
		/// Throws on null or empty input. One polygon is wrapped as a multipolygon, two go through
		/// ComputeUnion, and larger inputs take the work item path. The caller's array is sorted in
		/// place, so its order changes.
		/// </summary>
		public DMultiPolygon ComputeUnionCascaded(GeoOpCheckModeBase geoOpCheckMode, DSinglePolygon[] polygons)
		{
			if (polygons == null || polygons.Length == 0)
			{
				throw new ArgumentException("No polygons provided!");
			}

			if (polygons.Length == 1)
			{
				return polygons[0].ToMultiPolygon(true, true);
			}

			if (polygons.Length == 2)
			{
				return ComputeUnion(geoOpCheckMode, polygons[0], polygons[1]).GetPolygonComponents();
			}

			// Order polygons by min ~ Hilbert's curve
			Array.Sort(polygons, (polyA, polyB) =>
			{
				// The sort key is X + Y of each extent minimum, so inputs close in that key share
				// a slice. For example, minima (1,5) and (3,2) give keys 6 and 5, so the second
				// sorts first.
				DVector2 min1 = polyA.Extent.Min;

				DVector2 min2 = polyB.Extent.Min;

				return (min1.X + min1.Y).CompareTo(min2.X + min2.Y);
			});

			// Splits only when multithreading is on and the input count exceeds 2 ×
			// WorkerThreadCount, capped at Length / 2. With 4 threads, factor 1 and 20 polygons:
			// 20 > 8, so min(4, 10) = 4 items; with 8 polygons there is 1 item.
			int numWorkItems = UseMultithreading && polygons.Length > 2 * ApplicationInfo.WorkerThreadCount ? Math.Min(UnionMultithreadingFactor * ApplicationInfo.WorkerThreadCount, polygons.Length / 2) : 1;

			UnionAggregateWorkItem[] workItems = new UnionAggregateWorkItem[numWorkItems];
			int start = 0;

			for (int i = 0; i < numWorkItems; i++)
			{
				// start is passed by ref, so each constructor continues where the previous slice
				// ended. With 20 polygons and 4 items the slices are [0,6), [6,12), [12,18) and
				// [18,20).
				workItems[i] = new UnionAggregateWorkItem(numWorkItems, polygons, ref start);
			}

			// Do the multithreading
			UnionAggregateWorker aggregateWorker = new UnionAggregateWorker(geoOpCheckMode);
			AccumulateResultsWorker accumulateWorker = new AccumulateResultsWorker();

			ThreadSafeItemsWorker<UnionAggregateWorkItem> worker = new ThreadSafeItemsWorker<UnionAggregateWorkItem>(aggregateWorker, accumulateWorker);
			// AggregateResult is read only after RunWorkItems returns, with WorkerThreadCount
			// passed as the thread count.
			worker.RunWorkItems(workItems, ApplicationInfo.WorkerThreadCount);

			// The result takes the spatial reference of whichever polygon sorted first, then is
			// reduced to polygon components.
			return accumulateWorker.AggregateResult.ToDGeometry(geoOpCheckMode, polygons[0].SpatRef).GetPolygonComponents();
		}

		/// <summary>
		/// One multipolygon is returned as is, and two go through ComputeUnion. Otherwise all
		/// single polygons are flattened into a new array for ComputeUnionCascaded, so its in-place
		/// sort leaves the caller's list untouched.
		/// </summary>
		public DMultiPolygon ComputeUnaryUnionPolygon(ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DMultiPolygon> polygons)
		{
			if (polygons == null || polygons.Count == 0)
			{
				throw new ArgumentException("No polygons provided!");
			}

			if (polygons.Count == 1)
			{
				return polygons[0];
			}

			if (polygons.Count == 2)
			{
				return ComputeUnion(geoOpCheckMode, polygons[0], polygons[1]).GetPolygonComponents();
			}

			return ComputeUnionCascaded(geoOpCheckMode, polygons.SelectMany(p => p.Polygons).ToArray());
		}

		/// <summary>
		/// A lone geometry that is not a multipolygon comes back unchanged. A lone multipolygon
		/// falls through to the work item path as a single slice. Two geometries go through
		/// ComputeUnion. Unlike ComputeUnaryUnionPolygon, the result is not reduced to polygon
		/// components.
		/// </summary>
		public DGeometry ComputeUnaryUnion(ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DGeometry> geometries)
		{
			if (geometries == null || geometries.Count == 0)
			{
				throw new ArgumentException("No geometries provided!");
			}

			if (geometries.Count == 1 && geometries[0].GeoType != GeometryType.MultiPolygon)
			{
				return geometries[0];
			}

			if (geometries.Count == 2)
			{
				return ComputeUnion(geoOpCheckMode, geometries[0], geometries[1]);
			}

			// Sorting this copy leaves the caller's list order untouched.
			DGeometry[] polygons = geometries.ToArray();

			// Order polygons by min ~ Hilbert's curve
			Array.Sort(polygons, (polyA, polyB) =>
			{
				DVector2 min1 = polyA.Extent.Min;

				DVector2 min2 = polyB.Extent.Min;

				return (min1.X + min1.Y).CompareTo(min2.X + min2.Y);
			});

			int numWorkItems = UseMultithreading && polygons.Length > 2 * ApplicationInfo.WorkerThreadCount ? Math.Min(UnionMultithreadingFactor * ApplicationInfo.WorkerThreadCount, polygons.Length / 2) : 1;

			UnionAggregateWorkItem[] workItems = new UnionAggregateWorkItem[numWorkItems];
			int start = 0;

			for (int i = 0; i < numWorkItems; i++)
			{
				workItems[i] = new UnionAggregateWorkItem(numWorkItems, polygons, ref start);
			}

			// Do the multithreading
			UnionAggregateWorker aggregateWorker = new UnionAggregateWorker(geoOpCheckMode);
			AccumulateResultsWorker accumulateWorker = new AccumulateResultsWorker();

			ThreadSafeItemsWorker<UnionAggregateWorkItem> worker = new ThreadSafeItemsWorker<UnionAggregateWorkItem>(aggregateWorker, accumulateWorker);
			worker.RunWorkItems(workItems, ApplicationInfo.WorkerThreadCount);

			return accumulateWorker.AggregateResult.ToDGeometry(geoOpCheckMode, polygons[0].SpatRef);
		}

		/// <summary>
		/// "F***1****" matches interiors that are disjoint while the boundaries share a line, as
		/// with shapes touching along an edge. "2********" matches interiors that meet in an area.
		/// A touch at a single point, or two crossing lines, matches neither.
		/// </summary>
		public bool IntersectsWithAtLeastLine(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STRelate(geomB, "F***1****").IsTrue || geomA.STRelate(geomB, "2********").IsTrue; // either overlap in 2d or 1d
		}

		/// <summary>
		/// pattern is a DE-9IM string passed straight to STRelate, and a SQL NULL result counts as
		/// false.
		/// </summary>
		public bool RelatePattern(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, string pattern)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STRelate(geomB, pattern).IsTrue;
		}

		public string Relate(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			throw new NotSupportedException("SqlGeometryOperator does not support getting the relation matrix");
		}

		public void NearestPoints(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, out DVector2 nearestA, out DVector2 nearestB)
		{
			throw new NotSupportedException("SqlGeometryOperator does not support NearestPoints");
		}

		/// <summary>
		/// The test is inclusive, so a distance exactly equal to dist returns true. A NULL distance
		/// returns false instead of throwing.
		/// </summary>
		public bool DistanceWithin(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, double dist)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			SqlDouble nativeDistance = geomA.STDistance(geomB);

			return !nativeDistance.IsNull && nativeDistance.Value <= dist;
		}

		/// <summary>
		/// Here and in the predicates below, IsTrue maps a SQL NULL result to false.
		/// </summary>
		public bool EqualsTopologically(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STEquals(geomB).IsTrue;
		}

		public bool Contains(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STContains(geomB).IsTrue;
		}

		public bool Crosses(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STCrosses(geomB).IsTrue;
		}

		public bool Disjoint(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STDisjoint(geomB).IsTrue;
		}

		public bool Intersects(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STIntersects(geomB).IsTrue; // Returns 1 if a specified instance of geometry intersects another instance of geometry; otherwise returns 0.
		}

		public bool Overlaps(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STOverlaps(geomB).IsTrue;
		}

		public bool Touches(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STTouches(geomB).IsTrue;
		}

		public bool Within(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
		{
			Microsoft.SqlServer.Types.SqlGeometry geomA = first.ToSqlGeometry(geoOpCheckMode);
			Microsoft.SqlServer.Types.SqlGeometry geomB = other.ToSqlGeometry(geoOpCheckMode);

			return geomA.STWithin(geomB).IsTrue;
		}

		/// <summary>
		/// Unwraps each prepared geometry, unions them through the list overload with
		/// ProcessInfo.NoDialog, and wraps the result with the cast check mode.
		/// </summary>
		public IPreparedGeometry ComputeUnaryUnion(GeoOpCheckModeBase geoOpCheckMode, List<IPreparedGeometry> geometries)
		{
			return new DummyPreparedGeometry(ComputeUnaryUnion(ProcessInfo.NoDialog, geoOpCheckMode, geometries.Select(g => g.Geometry).ToList()), (GeoOpCheckMode)geoOpCheckMode);
		}

		/// <summary>
		/// Wraps the geometry and the cast check mode in a DummyPreparedGeometry.
		/// </summary>
		public IPreparedGeometry CreatePreparedGeometry(GeoOpCheckModeBase geoOpCheckMode, DGeometry geometry)
		{
			return new DummyPreparedGeometry(geometry, (GeoOpCheckMode)geoOpCheckMode);
		}

		public DGeometryCollection ComputeDelaunayTriangulation(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, double tolerance)
		{
			throw new NotImplementedException();
		}

		public DGeometryCollection ComputeVoronoiDiagram(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, Extent? extent, double tolerance)
		{
			throw new NotImplementedException();
		}
	}
}
