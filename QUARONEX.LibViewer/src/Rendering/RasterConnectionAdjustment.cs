namespace QUARONEX.LibViewer.Rendering
{
	/// <summary>
	/// Describes a replacement connection for a raster layer when a project is loaded for printing.
	/// </summary>
	public class RasterConnectionAdjustment
	{
		/// <summary>
		/// Matched against layer names without regard to case.
		/// </summary>
		public string LayerName { get; set; }

		/// <summary>
		/// Replaces the layer connection as given, including null.
		/// </summary>
		public string? NewConnection { get; set; }
	}
}
