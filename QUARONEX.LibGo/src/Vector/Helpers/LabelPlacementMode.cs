namespace QUARONEX.LibGo.Vector.Helpers
{
	/// <summary>
	///   Defines how the User wants to Label the parcels. This
	///   is used to determine the steps carried out of FindLabelPoints
	/// </summary>
	public enum LabelPlacementMode
	{
		/// <summary>
		///   MaxInscribedCircles, tiles method, max rect, then all natural locations methods
		/// </summary>
		Default = 0,
		
		/// <summary>
		///   FindInsideLocations = MaxInscribedCircles only
		/// </summary>
		RotatedInsidePolygon = 1,
		
		/// <summary>
		///   FindSizeLocations = default + tile methods, no MaxInscribedCircles
		/// </summary>
		AlongLines =  2
	}
}
