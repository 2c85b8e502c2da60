/*
 * Reloads data only for the selected layers and the nodes nested under them, with Ctrl+F as the
 * default shortcut. All candidates are gathered first and reloaded afterwards.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class ReloadSelectedLayersCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public ReloadSelectedLayersCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Reload_Data_of_Selected_Layers, 
                ResLibViewerImages.refresh, arrangeable, _button, _menuItem, true, "AddData")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override Keys DefaultKey1 => Keys.Control | Keys.F;

        public override void OnClick(object sender, EventArgs e)
        {
            // Gathering finishes before any ReloadData call runs, so no reload happens while the
            // selection is still being enumerated.
            UniqueList<IReloadData> layersToReload = new UniqueList<IReloadData>();
            // NodeAndSubNodesRecursive walks each selected layer together with its nested nodes,
            // so selecting a group also reaches its reload-capable members. An empty selection
            // reloads nothing.
            foreach (BaseLayer layer in main.LayerSelection.SelectedLayers)
                layersToReload.AddRange(layer.NodeAndSubNodesRecursive
                                             .OfType<IReloadData>()
                                             .Where(l => l.AllowReloadData));
            layersToReload.ForEach(l => l.ReloadData());
        }
        #endregion ICommand
    }
}
