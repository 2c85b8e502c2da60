using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Rendering
{
	/// <summary>
	/// Describes adjustments applied to the loader of a feature layer when a project is loaded for printing.
	/// </summary>
	public class FeatureTableLoaderAdjustment
	{
		/// <summary>
		/// Matched against layer names without regard to case.
		/// </summary>
		public string LayerName { get; set; }

		/// <summary>
		/// Each setting is applied only when IsSet; unset settings leave the loader unchanged.
		/// </summary>
		public Setting<string> NewConnection { get; set; }

		public Setting<DGeometry> NewFilterGeometry { get; set; }

		public Setting<string> NewWhereClause { get; set; }
	}
}
