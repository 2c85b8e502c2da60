/*
 * Stores a zoom-or-center choice for one map control during batch printing. It is identified by
 * Name and Index, so XML serialization can skip the layer object itself.
 */
using System.Xml.Serialization;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Rendering.Printing
{
	public class BatchPrintMapControlLayerPositioning
	{
		public string Name { get; set; }
		public int Index { get; set; }

		private bool zoom;
		/// <summary>
		/// Setting Zoom true clears Center, and setting Center true clears Zoom, so at most one is
		/// ever set.
		/// </summary>
		public bool Zoom
		{
			get => this.zoom;
			set
			{
				this.zoom = value;
				if (this.zoom && this.center)
					this.center = false;
			}
		}

		private bool center;
		public bool Center
		{
			get => this.center;
			set
			{
				this.center = value;
				if (this.center && this.zoom)
					this.zoom = false;
			}
		}

		[XmlIgnore]
		public MapControlLayer MapControlLayer { get; }

		public BatchPrintMapControlLayerPositioning(MapControlLayer mapControlLayer)
		{
			this.MapControlLayer = mapControlLayer;
			this.Name = this.MapControlLayer.Name;
			this.Index = this.MapControlLayer.MapControlIndex;
		}

		/// <summary>
		/// XmlSerializer needs this constructor; it leaves MapControlLayer null.
		/// </summary>
		public BatchPrintMapControlLayerPositioning()
		{
		}
	}
}
