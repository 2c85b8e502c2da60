/*
 * Gives the layer tree an abstract base for placeholder nodes that draw nothing and take no part
 * in map behaviour. Every override returns a fixed inert value or does nothing, so derived nodes
 * inherit a layer that cannot be found, saved, exported, checked, dragged, renamed or removed, and
 * that has no context menu or undo/redo.
 */
using System;
using System.Xml;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Layer {
	public abstract class DummyLayerNode : BaseLayer {
		protected DummyLayerNode(MapViewerManager main, String name, Boolean isGroupLayer = false)
			: base(main, name, isGroupLayer) {
		}

		#region "Implemented abstracts"

		public override Boolean LayerIsFindable { get { return (false); } }
		/// <summary>
		/// MapRefresh.Nothing requests no draw phase for this node.
		/// </summary>
		public override MapRefresh UsedDrawPhases { get { return (MapRefresh.Nothing); } }
		public override void OnSpatRefChanged() { }
		/// <summary>
		/// Returns an empty extent whatever the node states are, so the node covers no map area.
		/// </summary>
		public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates) { return (LibGo.Vector.Extent.Empty); }
		/// <summary>
		/// Null means no context menu is created for this node.
		/// </summary>
		protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl) { return (null); }
		public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, Int32 layerID) { return (null); }

		#endregion

		#region "Restriction settings"

		public override Boolean SaveToProject { get { return (false); } }
		public override Boolean UseCheckBox { get { return (false); } }
		public override Boolean IsNodeDragDropAllowed { get { return (false); } }
		public override Boolean IsNodeLabelEditAllowed { get { return (false); } }
		public override Boolean IsNodeRemoveAllowed { get { return (false); } }
		/// <summary>
		/// Remove requests are ignored, which matches IsNodeRemoveAllowed returning false.
		/// </summary>
		public override void OnRemoveLayerRequest(Object sender, EventArgs args) { }

		#endregion

		#region "No UNDO/REDO possibilities"
		public override Boolean RemoveLayerCanBeUndone { get { return (false); } }
		public override Boolean AddLayerCanBeUndone { get { return (false); } }
		public override Boolean LayerCanHaveUndoRedo { get { return (false); } }
		#endregion
	}
}
