using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Rendering
{
	/// <summary>
	/// Provides settings related to how a <see cref="MapControl"/> will be drawn as part of a map.
	/// </summary>
	public class MapControlDrawInfo : DrawMapInfo
	{
		/// <summary>
		/// The map control being drawn, kept next to the drawing geometry inherited from
		/// DrawMapInfo.
		/// </summary>
		public readonly MapControl MapControl;
		
		/// <summary>
		/// Copies the geometry settings of an existing DrawMapInfo and attaches the map control to
		/// them.
		/// </summary>
		public MapControlDrawInfo(MapControl mapControl, DrawMapInfo drawMapInfo)
			: base(drawMapInfo)
		{
			this.MapControl = mapControl;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MapControlDrawInfo" /> class.
		/// </summary>
		/// <param name="mapControl">The map control.</param>
		/// <param name="width">The width in pixels of the area to draw.</param>
		/// <param name="height">The height in pixels of the area to draw.</param>
		/// <param name="origin">The map coordinates of the upper left corner of the area to draw.</param>
		/// <param name="cellSize">The size of a pixel-cell in map coordinates.</param>
		/// <param name="spatRef">The spatial reference used for the map coordinates.</param>
		/// <param name="dpi">The resolution in dots per inch of the area to draw.</param>
		public MapControlDrawInfo(MapControl mapControl, int width, int height, DVector2 origin, DVector2 cellSize, ISpatRef? spatRef, float dpi) 
			: base(width, height, origin, cellSize, spatRef, dpi)
		{
			this.MapControl = mapControl;
		}
	}
}
