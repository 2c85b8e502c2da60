/*
 * Saves and loads a print-layout project. Its content is the page setup of the root LayoutLayer,
 * the layer tree, separately stored graphics symbology, and the tree node states of the active or
 * first map control. SaveXml builds a new document. Each exported layer gets an integer id in a
 * dictionary, and ExportLayerStates uses these ids to refer to layers. Load reads the same element
 * names back and rebuilds a dictionary from id to layer, so the tree states can be matched to the
 * new layers. Load brackets its changes with BeginTreeUpdate and EndTreeUpdate and reports
 * failures through an ImportErrorLogger instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Xml;


namespace QUARONEX.LibViewer.Project
{
    public class PrintProject : BaseProject
    {

        public const string Extension = ".xmt";


        public PrintProject(MapViewerManager main, string filepath) :
            base(main, filepath)
        {
            
        }


        public override XmlDocument SaveXml(LayerExportImportSettings exportSettings, bool saveSavedWindowLayouts = true)
        {
            XmlDocument doc = XmlHelper.CreateEmptyDoc();
            XmlNode projectNode = XmlHelper.createNode(doc, doc, "Project");

            exportSettings.ExportApplicationAndVersion(doc, projectNode);
            
            XmlHelper.exportValue(exportSettings, doc, projectNode, "Name", this.Name);

            XmlNode layoutNode = doc.CreateElement("Layout");
            projectNode.AppendChild(layoutNode);
            // The direct cast requires the root layer to be a LayoutLayer; any other type throws
            // InvalidCastException.
            LayoutLayer layout = (LayoutLayer)main.RootLayer;
            // Page setup is stored as attributes of the Layout element, under the same names that
            // Load reads.
            XmlHelper.exportAttribute(exportSettings, doc, layoutNode, "Landscape", layout.Landscape);
            XmlHelper.exportAttribute(exportSettings, doc, layoutNode, "PageWidth", layout.PageWidth);
            XmlHelper.exportAttribute(exportSettings, doc, layoutNode, "PageHeight", layout.PageHeight);
            XmlHelper.exportAttribute(exportSettings, doc, layoutNode, "RasterizeAll", layout.RasterizeAll);
            XmlHelper.exportAttribute(exportSettings, doc, layoutNode, "RasterizeMapControlLayer", layout.RasterizeMapControlLayer);

            // Both spatial references are cleared before the layers are exported; Load clears them
            // the same way before importing.
            exportSettings.DefaultSpatRef = null;
            exportSettings.TargetSpatRef = null;

            //*******************************************************************************
            // Export Layers
            //*******************************************************************************
            Dictionary<BaseLayer, int> layerDict = new Dictionary<BaseLayer, int>();
            // A one-element array holds the running id, passed by ref so that numbering continues
            // across all top-level layers instead of restarting for each.
            int[] layerCounter = new int[1] { 0 };

            XmlNode layersNode = XmlHelper.createNode(doc, projectNode, "Layers");
            foreach (BaseLayer layer in main.HiddenRootLayer.SubNodes)
            {
                // Layers for which the export returns null are left out of the Layers element.
                XmlNode xmlColLayerNode = BaseProject.ExportLayerAndSubLayers(exportSettings, layer, doc, layerDict, ref layerCounter[0]);
                if (xmlColLayerNode != null)
                {
                    layersNode.AppendChild(xmlColLayerNode);
                }
            }

            // Written after the layers, as a child of the project node.
            main.ExportSeparateGraphicsSymbology(exportSettings, projectNode);

            //*******************************************************************************
            // Export MapViewer
            //*******************************************************************************
            XmlNode mapViewerNode = doc.CreateElement("MapViewer");
            // The MapViewer element goes under Layout, not under Project, which is where Load
            // looks for it. The element is written even when there is no map control, and it is
            // then empty.
            layoutNode.AppendChild(mapViewerNode);

            MapControl mapControl = main.GetActiveOrFirstMapControl();
            if (mapControl != null)
            {
                XmlNode layerNodeStates = doc.CreateElement("TreeNodeStates");
                // layerDict, filled during the layer export above, supplies the ids written for
                // each node state, so this step must follow the layer export.
                BaseProject.ExportLayerStates(exportSettings, mapControl.LayerNodeStates, mapControl.LayerNodeStates, layerDict, layerNodeStates, doc);
                mapViewerNode.AppendChild(layerNodeStates);
            }

            return doc;
        }

        public override void Load()
        {
            // Errors are collected here and reported once, in the outer finally block.
            ImportErrorLogger errorLogger = new ImportErrorLogger();
            IDisposable xmlDocAdapter = null;
            try
            {
                // The adapter is disposed in the finally block; the two trailing out values are
                // not needed here.
                XmlDocument xmlDoc = OpenXmlDocument(this.FilePath, this.ProjectFolder, out xmlDocAdapter, out _, out _);
                LayerExportImportSettings importSettings = new LayerExportImportSettings(main, this.ProjectFolder, false, true, false);

                XmlNode projectNode = xmlDoc.SelectSingleNode("Project");

                // The application and version details read here are then copied onto the project.
                importSettings.CheckApplicationAndVersion(projectNode, errorLogger);

                this.LibGoVersion = importSettings.LibGoVersion;
                this.Version = importSettings.Version;
                this.InfoVersion = importSettings.InfoVersion;
                this.Application = importSettings.Application;

                // Reset before import; if import code sets it, the project is marked changed at
                // the end of a successful load.
                importSettings.ProjectChangedWhileLoading = false;

                // Without a Layout element, no page setup, layers, tree states or symbology are
                // loaded.
                XmlNode layoutNode = projectNode.SelectSingleNode("Layout");
                if (layoutNode != null)
                {
                    LayoutLayer layout = main.RootLayer as LayoutLayer;

                    main.BeginTreeUpdate();
                    try
                    {
                        // Each value starts from the layout's current setting, which is what gets
                        // applied if the import leaves the variable untouched.
                        bool isLandscape = layout.Landscape;
                        XmlHelper.importAttribute<bool>(importSettings, layoutNode, "Landscape", ref isLandscape, errorLogger);
                        double pageWidth = layout.PageWidth;
                        XmlHelper.importAttribute<double>(importSettings, layoutNode, "PageWidth", ref pageWidth, errorLogger);
                        double pageHeight = layout.PageHeight;
                        XmlHelper.importAttribute<double>(importSettings, layoutNode, "PageHeight", ref pageHeight, errorLogger);

                        layout.Landscape = isLandscape;
                        // For a landscape page the two stored dimensions are passed in swapped
                        // order: with PageWidth 297 and PageHeight 210, the call is
                        // GetPaperSize(210, 297).
                        layout.PaperSize = NamedPaperSize.GetPaperSize(isLandscape ? pageHeight : pageWidth, isLandscape ? pageWidth : pageHeight);

                        bool rasterizeAll = layout.RasterizeAll;
                        // The rasterize flags are optional; the layout changes only when the
                        // attribute is read.
                        if (XmlHelper.importOptionalAttribute<bool>(importSettings, layoutNode, "RasterizeAll", ref rasterizeAll, errorLogger))
                        {
                            layout.RasterizeAll = rasterizeAll;
                        }
                        bool rasterizeMapControlLayer = layout.RasterizeMapControlLayer;
                        if (XmlHelper.importOptionalAttribute(importSettings, layoutNode, "RasterizeMapControlLayer", ref rasterizeMapControlLayer, errorLogger))
                        {
                            layout.RasterizeMapControlLayer = rasterizeMapControlLayer;
                        }

                        importSettings.DefaultSpatRef = null;
                        importSettings.TargetSpatRef = null;

                        //*******************************************************************************
                        // Import Layers
                        //*******************************************************************************
                        Dictionary<int, BaseLayer> layerDict = new Dictionary<int, BaseLayer>();
                        // Filled by the layer import, its contents are added to the current
                        // selection after the layers are placed in the tree.
                        LayerCollection layerCollection = new LayerCollection();

                        
                        XmlNode layersNode = projectNode.SelectSingleNode("Layers");
                        // topLayerList receives the top-level layers; layerDict maps the saved ids
                        // to the new layers for the tree state import below.
                        Dictionary<Guid, BaseLayer> layerDictViaGuid = new Dictionary<Guid, BaseLayer>();
                        List<BaseLayer> topLayerList = new List<BaseLayer>();
                        if (layersNode != null)
                        {
                            foreach (XmlNode layerAndSubLayersNode in layersNode.ChildNodes)
                            {
                                BaseProject.ImportLayersAndSubLayers(importSettings, layerAndSubLayersNode, topLayerList, layerDict, layerDictViaGuid, layerCollection, errorLogger);
                            }
                        }
                        foreach (BaseLayer topLayer in topLayerList)
                        {
                            // Graphics layers go under GraphicsGroup and all others under
                            // LayerGroup, based only on the layer type.
                            if (topLayer is BaseGraphicsLayer)
                            {
                                main.GraphicsGroup.SubNodes.Add(topLayer);
                            }
                            else
                            {
                                main.LayerGroup.SubNodes.Add(topLayer);
                            }
                        }
                        main.LayerSelection.AddToSelection(layerCollection, false, false);

                        //*******************************************************************************
                        // Import MapViewer
                        //*******************************************************************************
                        XmlNode mapViewerNode = layoutNode.SelectSingleNode("MapViewer");
                        MapControl mapControl = main.GetActiveOrFirstMapControl();
                        // Tree states are restored only when both the MapViewer element and a map
                        // control exist.
                        if (mapViewerNode != null && mapControl != null)
                        {
                            XmlNode layerNodeStates = mapViewerNode.SelectSingleNode("TreeNodeStates");
                            if (layerNodeStates != null)
                            {
                                BaseProject.ImportLayerStates(importSettings, mapControl.LayerNodeStates, mapControl, layerNodeStates, layerDict, errorLogger);
                            }
                        }

                        


                        //*******************************************************************************
                        // Import Misc.
                        //*******************************************************************************
                        main.LoadSeparateGraphicsSymbology(importSettings, projectNode, errorLogger);
                        
                        
                        // Runs after layers and symbology are loaded. It zooms the first
                        // MapControl in MapControls, which may differ from the active control used
                        // for the tree states.
                        main.ZoomToFullExtent(main.MapControls.OfType<MapControl>().FirstOrDefault());
                        main.ResetExtentQueue();

                        main.UndoRedoManager.ClearUndoRedos();
                        // The freshly loaded project is marked as saved, with empty undo history.
                        // It is then marked changed again only if the import flagged a change.
                        main.ProjectWasSaved();

                        if (importSettings.ProjectChangedWhileLoading)
                        {
                            main.ProjectWasChanged();
                        }
                    }
                    catch
                    {
                        // On failure, the undo history is cleared so it keeps no entries from the
                        // partial load; the exception is then rethrown to the outer catch.
                        main.UndoRedoManager.ClearUndoRedos();
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure, so every BeginTreeUpdate above is paired
                        // with EndTreeUpdate.
                        main.LayerSelectionChanged();
                        main.EndTreeUpdate();
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception from the load, including the rethrown one, is logged here and
                // not passed to the caller.
                errorLogger.LogException(e);
            }
            finally
            {
                if (xmlDocAdapter != null)
                {
                    xmlDocAdapter.Dispose();
                }

                // Reports the collected errors, if there are any, once the document adapter has
                // been released.
                errorLogger.GlobalLogErrorIfAny(null);
            }
        }
        
    }
}
