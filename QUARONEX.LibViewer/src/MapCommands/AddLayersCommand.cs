/*
 * Lets the user add data layers either from a file dialog or, with Ctrl held, from a dockable file
 * tree form. GetFilters builds the dialog's (description, pattern) pairs from the raster and
 * feature formats the loaders support, plus entries that depend on enabled extensions.
 * getFileFilter joins those pairs into the dialog's filter string. The chosen files go to
 * MapViewerManager.AddLayersFromFile with the mode from LoadLayerMode, which subclasses can
 * override.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibViewer.MapCommands
{
    public class AddLayersCommand : ButtonBaseCommand
    {
        /// <summary>
        /// The command is registered with the required extension "AddData".
        /// </summary>
        public AddLayersCommand(MapViewerManager _main, string name, System.Drawing.Image icon, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
          : base(_main, name, icon, arrangeable, _button, _menuItem, true, new string[] { "AddData" })
        {
        }

        /// <summary>
        /// Subclasses override this to narrow which layer kinds are loaded; the base loads all.
        /// </summary>
        virtual protected MapViewerManager.LoadLayerMode LoadLayerMode
        {
            get
            {
                return MapViewerManager.LoadLayerMode.All;
            }
        }

        /// <summary>
        /// The form is cached while open, and the FormClosed handler clears it so the next request
        /// builds a new one.
        /// </summary>
        Forms.DockableAddLayerFromFileTreeForm addLayerFromFileTreeForm;

        virtual protected string getFileFilter()
        {
            // Each pair becomes "description|pattern", joined by "|"; e.g. ("Metadata", "*.xml")
            // and ("All", "*.*") give Metadata|*.xml|All|*.*.
            return string.Join("|", GetFilters(main.AppConfig).Select(p=>p.Item1 + "|" + p.Item2));
        }

        public static List<(string, string)> GetFilters(AppConfig appConfig)
        {
            List<(string, string)> filters = new List<(string, string)>();

            var knownRasterExtensions = RasterCreator.GetSupportedFileExtensions();
            var knownFeatureExtensions = FeatureTableLoader.GetSupportedFileExtensions();

            //LayerAndFeatureFilter:

            var layerFilter = knownRasterExtensions.GetOpenFileFilter() + "DIM*.XML;" +
                              knownFeatureExtensions.GetOpenFileFilter() + "*.layer;*.xgl;";
                                
            if (appConfig.IsExtensionEnabled("KMLImportExport"))
            {
                // KML and KMZ patterns are appended only when no raster or feature loader already
                // claims them, so they are not listed twice.
                if (!knownRasterExtensions.CanOpen(".kml") && !knownFeatureExtensions.CanOpen(".kml"))
                {
                    layerFilter += "*.kml;";
                }

                if (!knownRasterExtensions.CanOpen(".kmz") && !knownFeatureExtensions.CanOpen(".kmz"))
                {
                    layerFilter += "*.kmz;";
                }
            }

            // glTF and Collada files appear only when both BasicGraphicsEditTools and View3D are
            // enabled, the same condition as the tiled 3D entry below.
            if (appConfig.IsExtensionEnabled("BasicGraphicsEditTools") && appConfig.IsExtensionEnabled("View3D"))
            {
                layerFilter += "*.glb;*.gltf;";
                layerFilter += "*.dae;"; //Collada
            }

            filters.Add((ResLibViewerStrings.Layer, layerFilter));
            
            //Metadata
            if (appConfig.IsExtensionEnabled("WMSSupport"))
            {
                filters.Add(("WMS/Metadata", "*.xml"));
            }
            else
            {
                filters.Add(("Metadata", "*.xml"));
            }

            //3D Tiles & model:
            if (appConfig.IsExtensionEnabled("BasicGraphicsEditTools") && appConfig.IsExtensionEnabled("View3D"))
            {
                // tiles.xml and tileset.json carry no wildcard, so they match only files with
                // exactly those names.
                var  filterString = "tiles.xml;tileset.json"; //3D Tile Package
                filterString += ";*.zip;*.tmdl"; //3D Tile Package
                filters.Add(("Tiled 3D Model", filterString));
            }
                       
            // The catch-all entry is always added last.
            filters.Add((ResLibViewerStrings.All, "*.*"));

            return filters;
        }

        public Forms.DockableAddLayerFromFileTreeForm GetOrCreateForm()
        {
            // Without a license and with no form open, this returns null.
            if (addLayerFromFileTreeForm == null && IsLicensed)
            {
                addLayerFromFileTreeForm = new Forms.DockableAddLayerFromFileTreeForm(main);
                addLayerFromFileTreeForm.FormClosed += (sender, args) =>
                {
                    addLayerFromFileTreeForm = null;
                };
            }
            return addLayerFromFileTreeForm;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.IsControlPressed())
            {
                var form = GetOrCreateForm();
                form.Show(main.DockPanel, main.Form);
            }
            else
            {
                // A cancelled dialog returns null, and nothing is loaded.
                var files = GuiHelpers.BrowseFiles(getFileFilter(), 1, main.OtherSettings.DefaultDataDirectory, GuiHelpers.DataFilesRestoreKey);
                if (files != null)
                {
                    main.AddLayersFromFile(LoadLayerMode, files);
                }
            }
        }        
    }
}
