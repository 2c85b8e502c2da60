using System;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// Obsolete aliases share numeric values with Line and MultiPolygon, so those values also print
	/// under the alias names.
	/// </summary>
	public enum GeometryType
	{
		/// <summary>
		/// Use option 'Line'
		/// </summary>
		[Obsolete("Use Line instead")]
		Path = Line, // Esri makes arriving true!

#pragma warning disable CS0618
		// the compiler does not accept this entry here, hence the warning pragma
		/// <summary>
		/// Use option 'MultiPolygon'
		/// </summary>
		[Obsolete("Use MultiPolygon instead")] 
		Polygon = MultiPolygon, // Esri makes arriving true!
#pragma warning restore CS0618

		/// <summary>
		/// None is zero, so default(GeometryType) means no geometry.
		/// </summary>
		None = 0,
		Point = 1,

		/// <summary>
		///   A multipoint is a collection of points. This means that the x-members contains all x-coordinates of the points,
		///   the y-members all y-coordinates, and the m-members all m-values.
		///   A multipoint with zero points is considered empty, and in this case all three arrays have length 0.
		///   A multipoint with one or more points is considered non-empty, and in this case both arrays must have equal
		///   lengths. For a non-empty multipoint the x-,y-, a
		///   nd m-arrays must be equal length.
		/// </summary>
		MultiPoint,

		/// <summary>
		///   Actually not a real GeometryType [A path must contain at least 3 points, so it can be converted to a ring later],
		///   but a polyline. Esri states, that a single ring must interpreted as polyline as well
		/// </summary>
		Line,
		/// <summary>
		/// Line and Polyline are separate values despite similar meaning.
		/// </summary>
		Polyline,
		/// <summary>
		/// A ring is a closed path.
		/// </summary>
		Ring,
		/// <summary>
		/// SinglePolygon has one exterior ring; MultiPolygon may hold several.
		/// </summary>
		SinglePolygon,
		MultiPolygon,

		/// <summary>
		/// The Bounding box
		/// </summary>
		Envelope,
		/// <summary>
		/// MultiPatch is for 3D surfaces.
		/// </summary>
		MultiPatch,
		/// <summary>
		/// A collection may mix geometry types.
		/// </summary>
		GeometryCollection,
		/// <summary>
		/// Unknown also covers types not recognized.
		/// </summary>
		Unknown,

		/// <summary>
		/// Drawn shapes kept as polygons; tables of these types get area and length columns.
		/// </summary>
		Rectangle,
		Ellipse

	}
}
