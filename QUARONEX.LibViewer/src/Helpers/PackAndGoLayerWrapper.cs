/*
 * Builds a tree of pack settings nodes that mirrors a layer hierarchy. The root layer always gets
 * a node. Below it, any layer whose PackCapabilities.CanPack is false is left out together with
 * its whole subtree. Each node reuses the settings already stored for its layer in
 * oldLayerSettings when there are any.
 */
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;

using System.Collections.Generic;

namespace QUARONEX.LibViewer.Helpers {

    public static class PackAndGoLayerWrapper
    {

        /// <summary>
        /// The root is wrapped even when it cannot pack. New root settings use packOptions, and
        /// these then flow down to every newly created child.
        /// </summary>
        public static RootWrappedPackLayerNode getWrappedLayersRoot(BaseLayer layer, PackOptions packOptions, Dictionary<BaseLayer, PackAndGoLayerSettings> oldLayerSettings)
        {
            if (!oldLayerSettings.TryGetValue(layer, out var packAndGoLayerSettings))
            {
                packAndGoLayerSettings = new PackAndGoLayerSettings(layer, packOptions);
            }
            RootWrappedPackLayerNode root = new RootWrappedPackLayerNode(packAndGoLayerSettings);
            if (!layer.IsLeaf)
            {
                addWrappedLayers(root, layer.SubNodes, oldLayerSettings);
            }
            return root;
        }

        private static void addWrappedLayers(PackAndGoLayerSettingsNode wrappedParent, IEnumerable<BaseLayer> subNodes, Dictionary<BaseLayer, PackAndGoLayerSettings> oldLayerSettings)
        {
            foreach (var layer in subNodes)
            {
                // Recursion only happens inside this branch, so skipping a layer here also drops
                // all of its descendants.
                if (layer.PackCapabilities.CanPack)
                {
                    if (!oldLayerSettings.TryGetValue(layer, out PackAndGoLayerSettings layerSettings))
                    {
                        // A child without stored settings takes its parent node's PackOptions,
                        // which for fresh nodes trace back to the root's.
                        layerSettings = new PackAndGoLayerSettings(layer, wrappedParent.PackAndGoLayerSettings.PackOptions);
                    }
                    var wrappedLayer = new PackAndGoLayerSettingsNode(layerSettings)
                    {
                        NodeIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.NodeIconDrawer<BaseLayer>(layer)
                    };

                    if (!layer.IsLeaf)
                    {
                        addWrappedLayers(wrappedLayer, layer.SubNodes, oldLayerSettings);
                    }

                    // The child is attached only after its own subtree is filled, and siblings
                    // keep the order of subNodes.
                    wrappedParent.SubNodes.Add(wrappedLayer);
                }
            }

        }


    }
}
