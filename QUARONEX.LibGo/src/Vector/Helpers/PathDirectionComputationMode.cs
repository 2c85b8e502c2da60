namespace QUARONEX.LibGo.Vector.Helpers
{
	/// <summary>
	/// Upright modes fold angles into the minus ninety to plus ninety range so labels never read
	/// upside down.
	/// </summary>
	public enum PathDirectionComputationMode
	{
		/// <summary>
		/// Dont compute
		/// </summary>
		None = 0,

		/// <summary>
		/// Path direction is computed as in the Polyline Label algorithm from Mapbox.
		/// </summary>
		Simple,

		/// <summary>
		/// Simple, but only -90°..+90°
		/// </summary>
		// ReSharper disable once InconsistentNaming
		SimpleUpright,

		/// <summary>
		/// Compute an expectable Angle in both directions and take the median 
		/// </summary>
		Advanced,

		/// <summary>
		/// Advanced, with limitation to -90 to + 90
		/// </summary>
		// ReSharper disable once InconsistentNaming
		AdvancedUpright
	}
}
