/*
 * Answers layer check and expansion queries for the whole viewer by asking the LayerNodeStates of
 * every map control held by the manager. Each method returns true as soon as one control says yes,
 * so the result is an OR over all controls and is false when there are none.
 */
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibViewer.Helpers
{
    public class CombinedLayerCheckStateProvider : ILayerCheckStateProvider
    {
        private readonly MapViewerManager main;

        public CombinedLayerCheckStateProvider(MapViewerManager main)
        {
            this.main = main;
        }

        public bool IsExpanded(BaseLayer layer)
        {
            foreach (var mapControl in main.MapControls)
            {
                if (mapControl.LayerNodeStates.IsExpanded(layer))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsChecked(BaseLayer layer)
        {
            foreach (IMapControl mapControl in main.MapControls)
            {
                if (mapControl.LayerNodeStates.IsChecked(layer))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only if a single control has the layer and all its ancestors checked; checks spread
        /// across different controls do not add up to a true result.
        /// </summary>
        public bool IsFullyChecked(BaseLayer layer)
        {
            foreach (IMapControl mapControl in main.MapControls)
            {
                if (mapControl.LayerNodeStates.IsFullyChecked(layer))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
