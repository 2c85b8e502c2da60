/*
 * Reloads the data of every layer in the map viewer that supports reloading, either when clicked
 * or through its default shortcut Ctrl+R.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class ReloadLayersCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public ReloadLayersCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Reload_Data, 
                ResLibViewerImages.refresh, arrangeable, _button, _menuItem, true, "AddData")
        {
        }

        #endregion Public Constructors

        #region ICommand

        public override Keys DefaultKey1 => Keys.Control | Keys.R;

        public override void OnClick(object sender, EventArgs e)
        {
            // OfType skips layers that do not implement IReloadData, and the filter drops those
            // whose AllowReloadData is false. With no qualifying layers nothing happens.
            main.AllLayers.OfType<IReloadData>().Where(l => l.AllowReloadData).ForEach(l => l.ReloadData());
        }

        #endregion ICommand
    }
}
