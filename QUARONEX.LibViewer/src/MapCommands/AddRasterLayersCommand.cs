/*
 * Opens one raster file chosen in a file-path dialog and adds it to the map as a layer. The dialog
 * filter lists the extensions RasterCreator supports, followed by a catch-all entry. Loading
 * starts from the manager's data-layer spatial reference and asks the user when the file holds
 * several subdatasets. A null layer shows an error message unless the loader set isUdr. Any
 * exception is logged rather than shown.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AddRasterLayersCommand : AddLayersCommand
    {
        public AddRasterLayersCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Add_Raster_Layer, null, false, _button, _menuItem)
        {
        }

        protected override MapViewerManager.LoadLayerMode LoadLayerMode => MapViewerManager.LoadLayerMode.RasterFile;

        protected override string getFileFilter()
        {
            // Filter entries alternate description and pattern, so the supported raster patterns
            // come first and "*.*" second.
            return "Raster|" + RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter() + "|" + ResLibViewerStrings.All + "|*.*";
        }

        public override void OnClick(object sender, EventArgs e)
        {
            try
            {
                GetFilePathForm form = new GetFilePathForm(ResLibViewerStrings.Open_Raster, ResLibViewerStrings.Connection + ":", null, getFileFilter(), GuiHelpers.RasterInputRestoreKey, GetType().FullName);
                if (GuiHelpers.ShowDialogEx(form, this.main.Form) == DialogResult.OK)
                {
                    string[] subDatasets = null;
                    // Passed by ref, so the loader may replace it; the updated value is not used
                    // afterwards.
                    ISpatRef searchSpatialReference = main.DataLayerSpatialReference;
                    BaseLayer layer = this.main.LoadRasterLayers(form.FilePath, subDatasets, MapViewerManager.LoadSubDatasetsMode.AskIfMultiple, null, ref searchSpatialReference, out bool isUdr);
                    if (layer != null)
                        this.main.AddLayers(layer);
                    else if (!isUdr)
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Error_at_loading, form.FilePath), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                }
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception, ResLibViewerStrings.Add_Layer);
            }
        }

        /// <summary>
        /// This command opts out of keyboard shortcuts.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
