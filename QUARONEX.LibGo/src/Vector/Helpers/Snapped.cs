namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
///   Snap will occur if the entity is within the attract radius and the user moves close enough to
///   the entity for the Snap Radius setting.
///   If you move the cursor outside the Snap Radius, the snap is released, and drawing or editing
///   continues where the cursor is.
///   https://pro.arcgis.com/en/pro-app/latest/help/editing/snapping-properties-and-settings.htm
/// </summary>
public enum Snapped
{
	/// <summary>
	/// Bit values, so a snap result may combine kinds.
	/// </summary>
	None = 0,

	/// <summary>
	///   orthogonal projection onto some geometry line, e.g. right angle drawing
	/// </summary>
	HelpLineSnap = 1, // EngineEditSnap.EnsnapCliff
	/// <summary>
	/// Snaps to the nearest point on an edge.
	/// </summary>
	LineSnap = 2, // EngineEditSnap.EnsnapEdge

	/// <summary>
	///   to some geometry point
	/// </summary>
	VertexSnap = 4, // EngineEditSnap.EnsnapVertex
	
	/// <summary>
	/// two lines, but no existing vertex
	/// </summary>
	Intersection = 8, 
	/// <summary>
	/// Where a line intersection meets an existing vertex.
	/// </summary>
	IntersectionAtVertex = 16,
}
