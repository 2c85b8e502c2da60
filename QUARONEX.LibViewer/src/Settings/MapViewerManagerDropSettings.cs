/*
 * Holds three read-only flags, each false unless the constructor is given true, saying whether a
 * project, a layer or a node may be dropped.
 */
namespace QUARONEX.LibViewer.Settings
{
	public class MapViewerManagerDropSettings
	{
		public readonly bool AllowDropLayer;
		public readonly bool AllowDropProject;
		public readonly bool AllowDropNode;

		public MapViewerManagerDropSettings (bool allowDropProject = false, bool allowDropLayer = false, bool allowDropNode = false)
		{
			AllowDropProject = allowDropProject;
			AllowDropLayer = allowDropLayer;
			AllowDropNode = allowDropNode;
		}
	}
}
