using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.FeatureEditConstraints {

    /// <summary>
    /// Base class of feature edit constraints that depend on another layer within the map.
    /// </summary>
    public abstract class BaseWithOtherLayerEditConstraint: BaseExplodeMultipartsFeatureEditConstraint {
		
        /// <summary> Gets the name of the other layer. This name is serialized and is possibly more reliable than serializing the layer guid.</summary>
		public string OtherLayerName { get; private set; }
        protected readonly LayerGuid otherLayerGuid;
        protected FeatureLayer otherLayer;

        /// <summary>
        /// Gets the other layer.
        /// </summary>
        /// <param name="throwException">Indicates if an exception should be thrown if the layer object could not be 
        /// initialized.</param>
        /// <returns>The other layer. Is null if not found and throwException is set to false.</returns>
        /// <exception cref="Exception">Could not find the other layer and throwException is true.</exception>
        public FeatureLayer GetOtherLayer(bool throwException = true) {
            if(otherLayer == null) {
                if(!string.IsNullOrEmpty(OtherLayerName)) {
                    //try to find the layer based on the name
                    otherLayer = FindOtherLayer(OtherLayerName);
                } else {
                    //as an alternative try to the layer based on the serialized layer guid
					otherLayer = otherLayerGuid.GetLayer(main) as FeatureLayer;
                    if(otherLayer != null)
                        OtherLayerName = otherLayer.Name;
                }
            }
			// Checked for a freshly found layer as well as a cached one, so a layer removed from
			// the table of contents is dropped and searched for again on the next call.
			if(otherLayer?.IsCurrentlyInToc == false) //in case the layer is not visible to the user anymore (e.g. if an analysis layer was removed)
				otherLayer = null;
            if(otherLayer == null && throwException)
				throw new Exception(ResLibViewerStrings.Other_Layer_not_loaded_in_TOC + (!string.IsNullOrEmpty(OtherLayerName) ? (": " + OtherLayerName) : string.Empty));
            return otherLayer;
        }

        /// <summary>
		/// <para>
		/// Tries to find the layer with the specified name.
		/// The first parent group layer that the layer this constraint is attached to lies in is searched.
		/// If the group layer itself contains the specified layer that layer is used.
		/// Otherwise this procedure is called recursively for the parent group layer.
		/// </para><para>
		/// Returns null if no matching layer is found.
		/// </para>
		/// </summary>
		protected FeatureLayer FindOtherLayer(string otherLayerName) {
			// The search starts at the parent group of the first layer showing this table. If that
			// layer is not inside a group, no other layer is found.
			return FindOtherLayer((FeatureLayers.FirstOrDefault()?.ParentNode as GroupLayer), otherLayerName);
		}
		internal static FeatureLayer FindOtherLayer(GroupLayer group, string otherLayerName) {
			if(group == null)
				return null;
			var layer = group.NodeAndSubNodesRecursive.OfType<FeatureLayer>().FirstOrDefault(l => l.Name == otherLayerName);
			if(layer != null)
				return layer;
			// Walks outwards one group at a time, so a matching layer in a nearer group wins over
			// one with the same name further up.
			return FindOtherLayer(group.ParentNode as GroupLayer, otherLayerName);
		}

        [Obsolete]
        protected BaseWithOtherLayerEditConstraint(MapViewerManager main, FeatureTable featureClass, LayerGuid otherLayerGuid)
            : base(main, featureClass) {
				this.otherLayerGuid = otherLayerGuid;
		}

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="main"></param>
        /// <param name="featureClass"></param>
        /// <param name="otherLayerName">The name of the layer that should be used for this constraint.</param>
		protected BaseWithOtherLayerEditConstraint(MapViewerManager main, FeatureTable featureClass, string otherLayerName)
				: base(main, featureClass) {
			this.OtherLayerName = otherLayerName;
		}

		public override bool Initialize(bool showErrorMessage = true) {
			if(!base.Initialize(showErrorMessage))
				return false;
            try {
                // GetOtherLayer throws instead of returning null here, so a missing layer always
                // ends in the catch below.
                return GetOtherLayer() != null;
            } catch(Exception ex) {
                if(showErrorMessage)
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Could_not_initialize__0_, ResLayerProperties.FeatureEditConstraint_DisplayName + " '" + ToString() + "'") + Environment.NewLine + ex.Message,
                        FeatureLayers.FirstOrDefault()?.Name, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return false;
            }
		}

		public override bool ReInitialize() {
			// Drops the cached layer so the next lookup searches again.
			otherLayer = null;
			return base.ReInitialize();
		}

		public override void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry) {
			// Fixes made by this constraint change geometries and raise this event again;
			// returning here keeps those changes from being checked recursively.
			if(editing)
				return;
			// Passing true means a missing other layer shows an error box on every geometry
			// change, and the change is left unchecked.
			if(!Initialize(true))
				return;
			base.GeometryChanged(changedFeature, oldGeometry);
		}

		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
			base.ExportToXml(exportSettings, xmlNode);
			// Only one of the two values is written, and the name takes precedence over the guid.
			if(!string.IsNullOrEmpty(OtherLayerName)) {
				XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "OtherLayerName", OtherLayerName);
			} else
				XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "OtherLayer", otherLayerGuid);
		}
	}
}
