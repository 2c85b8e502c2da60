/*
 * Declares the geometry engine contract: constructive operations such as buffer, hull, union,
 * difference and triangulation, plus spatial predicates, each taking a GeoOpCheckModeBase that
 * selects input and output validation. IPreparedGeometry wraps one geometry with its spatial
 * reference so that repeated tests against many others can reuse prepared state.
 * CreatePreparedGeometry builds such a wrapper, and ComputeUnaryUnion can merge a list of them.
 * Prepared geometries are disposable and can have their cache cleared.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{

	public interface IGeometryOperator
	{
		// ReSharper disable once UnusedMemberInSuper.Global
		int Priority { get; }

		/// <returns>
		///   multi Polygon or single Polygon
		/// </returns>
		DMultiPolygon MakeValidPolygon(DMultiPolygon polygon);

		/// <summary>
		/// quadSegs, 8 by default, is the segments-per-quarter-circle setting used for rounded
		/// buffer outlines.
		/// </summary>
		DGeometry ComputeBuffered(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			double distance, int quadSegs = 8);

		DGeometry ComputeBufferedSquared(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			double distance);

		DGeometry ComputeShrinkedAndBuffered(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			double shrink, double buffer, int quadSegs = 8);

		DGeometry ComputeMinimumRotatedRectangle(GeoOpCheckModeBase geoCheckMode,
			DGeometry first);

		/// <summary>
		/// Besides the circle geometry, yields its center and radius through out parameters.
		/// </summary>
		DGeometry ComputeMinimumBoundingCircle(GeoOpCheckModeBase geoOpCheckMode,
			DGeometry first, out DVector2 center, out double radius);

		DPoint ComputeCentroid(GeoOpCheckModeBase geoCheckMode, DGeometry first);

		DGeometry ComputeConvexHull(GeoOpCheckModeBase geoCheckMode, DGeometry first);

		DGeometry ComputeDifference(GeoOpCheckModeBase geoCheckMode, 
			DGeometry first, DGeometry other);

		double ComputeDistance(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other);

		DGeometry ComputeIntersection(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other);

		DGeometry ComputeSymmetricDifference(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other);

		DGeometry ComputeUnion(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other);
		
		/// <summary>
		/// Merges every single polygon in the array into one multi polygon.
		/// </summary>
		DMultiPolygon ComputeUnionCascaded(GeoOpCheckModeBase geoCheckMode, DSinglePolygon[] polygons);

		/// <summary>
		/// The result is of type polygons
		/// </summary>
		DMultiPolygon ComputeUnaryUnionPolygon(QUARONEX.LibGo.Helpers.ProcessInfo processInfo, GeoOpCheckModeBase geoCheckMode, List<DMultiPolygon> polygons);
		
		/// <summary>
		/// Result is of geometry list type no polygon requirement
		/// </summary>
		DGeometry ComputeUnaryUnion(QUARONEX.LibGo.Helpers.ProcessInfo processInfo, GeoOpCheckModeBase geoCheckMode, List<DGeometry> geometries);
		
		/// <summary>
		/// No polygon requirement
		/// </summary>
		IPreparedGeometry ComputeUnaryUnion(GeoOpCheckModeBase geoCheckMode, List<IPreparedGeometry> geometries);
        
		/// <summary>
		/// http://postgis.net/docs/manual-dev/ST_DelaunayTriangles.html
		/// </summary>
		DGeometryCollection ComputeDelaunayTriangulation(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, double tolerance);
		
		/// <summary>
		/// https://postgis.net/docs/manual-dev/ST_VoronoiPolygons.html
		/// </summary>
		DGeometryCollection ComputeVoronoiDiagram(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, Extent? extent, double tolerance);

		bool IntersectsWithAtLeastLine(GeoOpCheckModeBase geoCheckMode,
			DGeometry first, DGeometry other);

		/// <summary>
		/// pattern is a nine-character DE-9IM matrix with wildcards, e.g. T*****FF* for contains;
		/// Relate returns the computed matrix for the same pair.
		/// </summary>
		bool RelatePattern(GeoOpCheckModeBase geoCheckMode,
			DGeometry first, DGeometry other, string pattern);

		string Relate(GeoOpCheckModeBase geoCheckMode, 
			DGeometry first, DGeometry other);

		bool EqualsTopologically(GeoOpCheckModeBase geoCheckMode, 
			DGeometry first, DGeometry other);

		bool Contains(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other);

		bool DistanceWithin(GeoOpCheckModeBase geoCheckMode, DGeometry first,
			DGeometry other, double dist);

		/// <summary>
		/// Returns one point on each geometry through out parameters, nearestA on first and
		/// nearestB on other.
		/// </summary>
		void NearestPoints(GeoOpCheckModeBase geoCheckMode, 
			DGeometry first, DGeometry other, out DVector2 nearestA, out DVector2 nearestB);

		bool Crosses(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);

		bool Disjoint(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);

		bool Intersects(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);

		bool Overlaps(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);

		bool Touches(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);

		bool Within(GeoOpCheckModeBase geoCheckMode, DGeometry first, DGeometry other);
		
		/// <summary>
		/// Wraps one geometry for repeated tests; the result is IDisposable and belongs to the
		/// caller.
		/// </summary>
		IPreparedGeometry CreatePreparedGeometry(GeoOpCheckModeBase geoCheckMode, DGeometry geometry);
	}
	
	/// <summary>
	/// To have a faster spatial intersection/difference operation with a lot of testing geometries
	/// Yet only implemented with SqlGeometry
	/// </summary>
	public interface IPreparedGeometry : IDisposable
	{
		/// <summary>
		/// The wrapped geometry and its spatial reference, kept alongside the prepared state.
		/// </summary>
		DGeometry Geometry { get; }
		ISpatRef SpatRef { get; }

		/// <summary>
		/// Each predicate takes another prepared geometry, so both sides must be prepared, for
		/// example through CreatePreparedGeometry.
		/// </summary>
		bool Contains(IPreparedGeometry _other);
		/// <summary>
		/// Tests a bare coordinate pair, so no point geometry has to be built or prepared.
		/// </summary>
		bool ContainsXY(double x, double y);

		bool Crosses(IPreparedGeometry _other);

		bool Disjoint(IPreparedGeometry _other);

		double Distance(IPreparedGeometry _other);

		bool DistanceWithin(IPreparedGeometry _other, double dist);

		bool Intersects(IPreparedGeometry _other);

		void NearestPoints(IPreparedGeometry _other,  out DVector2 nearestA, out DVector2 nearestB);

		bool Overlaps(IPreparedGeometry _other);

		string Relate(IPreparedGeometry _other);

		bool RelatePattern(IPreparedGeometry _other, string pattern);

		bool Touches(IPreparedGeometry _other);

		bool Within(IPreparedGeometry _other);

		bool EqualsTopologically(IPreparedGeometry _other);

		/// <summary>
		/// Defaults to DefaultValidateOutputOnly (4) and takes the full GeoOpCheckMode, whereas
		/// IGeometryOperator members take GeoOpCheckModeBase; the result is a new prepared geometry
		/// that the caller disposes.
		/// </summary>
		IPreparedGeometry Intersection(IPreparedGeometry _other,
			GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOutputOnly);

		IPreparedGeometry Difference(IPreparedGeometry _other,
			GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOutputOnly);
		
		/// <summary>
		/// Discards the cached state held by the prepared geometry.
		/// </summary>
		void ClearCache();
	}
}
