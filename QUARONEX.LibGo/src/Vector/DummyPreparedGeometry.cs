using System;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Dummy implementation of the <see cref="IPreparedGeometry"/> interface to be used with
/// geometries that are not considered for preparation.
/// </summary>
public class DummyPreparedGeometry : IPreparedGeometry
{
	/// <summary>
	/// Gets the geometry.
	/// </summary>
	public DGeometry Geometry => geometry;

	/// <summary>
	/// Gets the spatial reference.
	/// </summary>
	public ISpatRef SpatRef => geometry?.SpatRef;


	/// <summary>
	/// Every operation is forwarded to GeometryOperator with this geometry; nothing is prepared or
	/// cached, which is why ClearCache and Dispose have no work to do.
	/// </summary>
	private readonly DGeometry geometry;
	/// <summary>
	/// Check mode fixed at construction and passed to every forwarded operation; results of
	/// Intersection and Difference keep this same mode.
	/// </summary>
	private readonly GeoOpCheckMode geoOpCheck;

	/// <summary>
	/// Initializes a new instance of the <see cref="DummyPreparedGeometry"/> class.
	/// </summary>
	/// <param name="geometry">The geometry.</param>
	/// <param name="geoOpCheck">The base geo op check mode that is used in forwarding all operations.</param>
	public DummyPreparedGeometry(DGeometry geometry, GeoOpCheckMode geoOpCheck)
	{
		this.geoOpCheck = geoOpCheck;
		this.geometry = geometry;
	}

	/// <summary>
	/// Clears that cache.
	/// </summary>
	public void ClearCache()
	{
		// nothing to do in this dummy implementation
	}

	/// <summary>
	/// Releases unmanaged and - optionally - managed resources.
	/// </summary>
	public void Dispose()
	{
		// nothing to do in this dummy implementation
	}

	/// <summary>
	/// Determines whether the instance intersects the specified geometry.
	/// </summary>
	/// <param name="_other">The _other.</param>
	/// <returns>
	///   <c>true</c> if the instance intersects the specified geometry; otherwise, <c>false</c>.
	/// </returns>
	public bool Intersects(IPreparedGeometry _other)
	{
		// Only the wrapped geometry of the other instance is used, so any preparation it holds is
		// ignored; a null other throws here.
		return GeometryOperator.Intersects(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the geometry contains the specified point.
	/// </summary>
	/// <param name="_other">The point to test.</param>
	/// <returns>
	///   <c>true</c> if the <paramref name="_other"/> is inside the geometry; otherwise, false.
	/// </returns>
	public bool Contains(IPreparedGeometry _other)
	{
		return GeometryOperator.Contains(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the geometry contains the specified x/y coordinate.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <returns>
	///   <c>true</c> if the <paramref name="x"/> and <paramref name="y"/> is inside the geometry; otherwise, false.
	/// </returns>
	public bool ContainsXY(double x, double y)
	{
		// The test point is built from x and y alone, with no spatial reference set on it.
		return GeometryOperator.Contains(geometry, new DPoint(x, y, geometry.SpatRef), geoOpCheck);
	}

	/// <summary>
	/// Determines whether the instance crosses the specified geometry.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <returns>
	///   <c>true</c> if the instance crosses the specified geometry; otherwise, <c>false</c>.
	/// </returns>
	public bool Crosses(IPreparedGeometry _other)
	{
		return GeometryOperator.Crosses(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the two geometries disjoint.
	/// </summary>
	/// <param name="_other">The other.</param>
	/// <returns>
	///   <c>true</c> if the instance and <paramref name="_other"/> disjoint; otherwise, <c>false</c>.
	/// </returns>
	public bool Disjoint(IPreparedGeometry _other)
	{
		return GeometryOperator.Disjoint(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Computes the distance.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	public double Distance(IPreparedGeometry _other)
	{
		return GeometryOperator.ComputeDistance(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the distance or self intersect check are within dist.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <param name="dist">The distance.</param>
	public bool DistanceWithin(IPreparedGeometry _other, double dist)
	{
		return GeometryOperator.DistanceWithin(geometry, _other.Geometry, dist, geoOpCheck);
	}

	/// <summary>
	/// Computes the distance.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <param name="nearestA">The nearest point on the first geometry.</param>
	/// <param name="nearestB">The nearest point on the second geometry.</param>
	public void NearestPoints(IPreparedGeometry _other, out DVector2 nearestA, out DVector2 nearestB)
	{
		GeometryOperator.NearestPoints(geometry, _other.Geometry, out nearestA, out nearestB, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the instance overlaps the specified geometry.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <returns>
	///   <c>true</c> if the instance overlaps the specified geometry; otherwise, <c>false</c>.
	/// </returns>
	public bool Overlaps(IPreparedGeometry _other)
	{
		return GeometryOperator.Overlaps(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Performs a topological relation.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <returns>The pattern string</returns>
	public string Relate(IPreparedGeometry _other)
	{
		return GeometryOperator.Relate(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Performs a topological relation matching the given pattern.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <param name="pattern">The pattern.</param>
	/// <returns><c>true</c> if <see cref="Relate(IPreparedGeometry)"/> and <paramref name="pattern"/> are equivalent.</returns>
	public bool RelatePattern(IPreparedGeometry _other, string pattern)
	{
		return GeometryOperator.RelatePattern(geometry, _other.Geometry, pattern, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the specified _other touches the instance.
	/// </summary>
	/// <param name="_other">The _other.</param>
	/// <returns>
	///   <c>true</c> if the specified _other touches; otherwise, <c>false</c>.
	/// </returns>
	public bool Touches(IPreparedGeometry _other)
	{
		return GeometryOperator.Touches(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the geometry is within the specified polygon.
	/// </summary>
	/// <param name="_other">The polygon.</param>
	/// <returns>
	///   <c>true</c> if geometry is within the specified polygon; otherwise, false.
	/// </returns>
	public bool Within(IPreparedGeometry _other)
	{
		return GeometryOperator.Within(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Determines whether the geometries are topologically equal.
	/// </summary>
	/// <param name="_other">The _other.</param>
	/// <returns>
	///   <c>true</c> if geometries are topologically equal; otherwise, <c>false</c>.
	/// </returns>
	public bool EqualsTopologically(IPreparedGeometry _other)
	{
		return GeometryOperator.EqualsTopologically(geometry, _other.Geometry, geoOpCheck);
	}

	/// <summary>
	/// Computes the intersection.
	/// </summary>
	/// <param name="_other">The other geometry.</param>
	/// <param name="geoCheck">Depending on this flag the output is optionally validated.</param>
	/// <returns>The intersection geometry.</returns>
	public IPreparedGeometry Intersection(IPreparedGeometry _other, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOutputOnly)
	{
		// The instance mode is OR-ed with the relevant base flags of the caller's mode, so checks
		// set at construction always apply; Difference combines them the same way.
		geoCheck = geoOpCheck | GeometryOperator.GetRelevantBaseGeoOpCheckMode(geoCheck);
		var intersection = GeometryOperator.ComputeIntersection(geometry, _other.Geometry, geoCheck);
		// The result is wrapped with the instance mode, not the combined geoCheck, so later
		// operations on it do not inherit the caller's flags.
		return new DummyPreparedGeometry(intersection, geoOpCheck);
	}
		
	/// <summary>
	/// Computes the difference.
	/// </summary>
	/// <param name="_other">The _other.</param>
	/// <param name="geoCheck">Depending on this flag the output is optionally validated.</param>
	/// <returns></returns>
	public IPreparedGeometry Difference(IPreparedGeometry _other, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOutputOnly)
	{
		// The instance mode is OR-ed with the relevant base flags of the caller's mode, as in
		// Intersection.
		geoCheck = geoOpCheck | GeometryOperator.GetRelevantBaseGeoOpCheckMode(geoCheck);
		var difference = GeometryOperator.ComputeDifference(geometry, _other.Geometry, geoCheck);
		// As in Intersection, the result is wrapped with the instance mode, so the caller's flags
		// do not carry over to later operations.
		return new DummyPreparedGeometry(difference, geoOpCheck);
	}
}
