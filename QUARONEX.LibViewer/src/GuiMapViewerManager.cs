/*
 * Shared base for managers that own a WinForms window: it supplies the main-thread progress
 * dialog, asks for file paths of imported layers only on a retry, picks how pyramid creation is
 * confirmed and returns keyboard focus to the active map.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using System.Windows.Forms;

namespace QUARONEX.LibViewer
{
    public abstract class GuiMapViewerManager : MapViewerManager
    {
        protected GuiMapViewerManager(MapViewerManagerSettings mapViewerManagerSettings, object lockObject) : base(mapViewerManagerSettings, lockObject)
        {
        }
        public override IProcessDialogProvider? ProcessDialogProvider => LibGo.WinForms.Helpers.MainThreadProgressDialogProvider.Instance;

        public override void ConfirmImportedLayerConnection(LayerExportImportSettings importSettings, string layerName, ref string connection, bool alreadyTried)
        {
            // The first attempt keeps the stored connection; only on a retry is CheckFilePath used
            // to obtain a path.
            if (alreadyTried) { 
                connection = importSettings.CheckFilePath(layerName, connection);
            }
        }

        public override void ConfirmImportedFeatureLayerLoader(LayerExportImportSettings importSettings, string layerName, ref LibGo.Data.Feature.FeatureTableLoader? loader, bool alreadyTried)
        {
            if (alreadyTried)
            {
                string newConnection = importSettings.CheckFilePath(layerName, loader.Connection);
                // An empty path drops the loader by setting it to null; a different path yields a
                // loader with the adjusted connection, and an unchanged path keeps the original
                // loader.
                if (string.IsNullOrEmpty(newConnection))
                {
                    loader = null;
                    return;
                }
                if (newConnection != loader.Connection)
                {
                    loader = loader.GetWithAdjustedConnection(newConnection);
                }
            }
        }
        public override IAskToCreatePyramid GetAskToCreatePyramid(bool multiRasters)
        {
            // With AlwaysCreatePyramids set no question is asked; otherwise the asker depends on
            // whether several rasters are loaded at once.
            if (OtherSettings.AlwaysCreatePyramids)
            {
                // always create Pyramids using the default settings
                return new AlwaysCreatePyramid(PyramidOptions.Default, true);
            }
            return multiRasters ? new MultiCreatePyramidAsker(true) : new CreatePyramidAsker(true);
        }
        public override void ReturnFocusToMap()
        {
            GetActiveMapControl()?.Focus();
        }
        /// <summary>
        /// Returns null here; derived managers may supply their own toolbar tree.
        /// </summary>
        public virtual HiddenArrangeableRootNode? GetDefaultToolbars()
        {
            return null;
        }
       
    }
}
