/*
 * Derives grid step defaults from the layer's current map extent, projecting that extent into the
 * grid's own spatial reference when it differs from the map's.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Settings;

public class MapControlLayerCoordinateGridSettings : CoordinateGridSettings
{
	private readonly MapControlLayer layer;

	public MapControlLayerCoordinateGridSettings(MapControlLayer layer)
	{
		this.layer = layer;
	}

	/// <summary>
	/// Uses the shorter side of the extent, so a shorter side of 3500 gives a step of 1000 on both
	/// axes. If projection yields an empty extent or a zero side, the steps keep their previous
	/// values.
	/// </summary>
	protected override void setDefaultStepSize()
	{
		Extent ex = layer.MapControlExtent;
		if (!this.useMapSpatialReference && !SpatRefHelpers.IsEqualOrCannotTransform(this.spatRef, layer.MapControl.Main.SpatialReference))
		{
			ex = ex.ProjectAtLeastPartOfExtent(layer.MapControl.Main.SpatialReference!, this.spatRef!, 21);
			if (ex.isEmpty || ex.Width == 0 || ex.Height == 0)
			{
				return;
			}
		}
		stepSizeX = stepSizeY = GetGridStepSize(ex);
	}
}
