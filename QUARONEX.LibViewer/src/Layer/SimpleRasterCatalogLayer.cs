/*
 * Builds one map layer that mosaics a list of raster files. Each item keeps its own raster, active
 * flag and optional clip polygon, and the layer holds the items in simpleRasterCatalogItems
 * together with a shared RasterCatalogCache that stores the catalog nodata value and resampling
 * type. Layers are built through the static CreateRasterCatalogLayer overloads, whether from file
 * lists, XML import or duplication; these fill the cache, create the items and pass both to the
 * private constructor. Context-menu handlers add, remove, activate and calibrate items and write
 * cut-line or used-area shapefiles, then usually call ItemsChanged and refresh the maps. A
 * cut-line feature layer, matched to items by its RelPath column, supplies each item's clip
 * polygon through SetItemPolygons, and removing the layer saves its items as XML so that adding it
 * back can rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector.Helpers.BorderInfo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The item list is the List field below. The base class reads it through the
    /// rasterCatalogItems override near the end of the class, so adding to or removing from that
    /// list changes what the base class enumerates.
    /// </summary>
    public class SimpleRasterCatalogLayer : BaseRasterCatalogLayer
    {
        /// <summary>
        /// Items in tree order. The list is readonly and is only changed in place: OnSubNodeMoved
        /// reorders it, AddFiles and RemoveItems grow and shrink it, and RemoveLayerInternal
        /// disposes and clears it.
        /// </summary>
        protected readonly List<SimpleRasterCatalogItem> simpleRasterCatalogItems;

        /// <summary>
        /// Every file becomes an item. An item starts active only when activeFiles is non-null and
        /// contains its exact path string, so a null activeFiles leaves every item inactive. The
        /// nodata value and nearest-neighbour resampling are set on the new cache before any item
        /// is created from it.
        /// </summary>
        public static SimpleRasterCatalogLayer CreateRasterCatalogLayer(List<string> files, List<string> activeFiles, int bandCount, RasterPixelType pixelType, double noDataValue, MapViewerManager main, string name)
        {
            // Each catalog gets a fresh pool and cache, so its nodata and resampling settings are
            // its own. The share is offered inside the using block, while this usage still holds
            // the cache.
            using (SharedUsage<RasterCatalogCache> catalogCache = new SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache()))
            {
                catalogCache.Resource.CatalogNoDataValue = noDataValue;
                catalogCache.Resource.OnTheFlyResampleType = ResamplingTypes.NearestNeighbor;

                List<SimpleRasterCatalogItem> rasterCatalogItems = new List<SimpleRasterCatalogItem>();

                foreach (string file in files)
                {
                    SimpleRasterCatalogItem item = SimpleRasterCatalogItem.Create(catalogCache.Resource, file);
                    item.IsActive = activeFiles != null && activeFiles.Contains(file);
                    rasterCatalogItems.Add(item);
                }

                // The second overload picks the spatial reference and builds the layer from these
                // items.
                return CreateRasterCatalogLayer(catalogCache.OfferShare(), rasterCatalogItems, bandCount, pixelType, main, name);
            }
        }

        /// <summary>
        /// Picks the mosaic's spatial reference from the first item that has one. It falls back to
        /// geographic WGS84 when the list is empty or no item has one. The initial raster levels
        /// are then built from an empty virtual item list with the given band count and pixel type.
        /// </summary>
        public static SimpleRasterCatalogLayer CreateRasterCatalogLayer(SharedUsageOffer<RasterCatalogCache> catalogCache, List<SimpleRasterCatalogItem> rasterCatalogItems, int bandCount, RasterPixelType pixelType, MapViewerManager main, string name)
        {
            ISpatRef spatRef = SpatRefHelpers.GcsWgs84;

            foreach (SimpleRasterCatalogItem rasterCatalogItem in rasterCatalogItems)
            {
                if (rasterCatalogItem.RasterInfo.SpatRef != null)
                {
                    spatRef = rasterCatalogItem.RasterInfo.SpatRef;
                    break;
                }
            }

            // The levels start with no items. The constructor reads the catalog pixel type back
            // from them, and the items are attached separately.
            using (var levelsUsage = SharedRasterLevelsPool.Default.MakeShared(CreateMosaic(catalogCache, new List<VirtualRasterItem>(), spatRef, null, null, bandCount, pixelType, 0)))
            {
                return new SimpleRasterCatalogLayer(levelsUsage.OfferShare(), main, name, catalogCache, rasterCatalogItems);
            }
        }

        #region Shared Raster Catalog Functions

        /// <summary>
        /// Writes the base layer properties, then the catalog data. The catalog data is skipped
        /// when the pack-and-go settings export this layer as a plain RasterLayer, because that
        /// output is not a catalog.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

            if (GetPackAndGoType(exportSettings as PackAndGoSettings) != typeof (RasterLayer))
            {
                // These are written here because CatalogPixelType and CatalogNoDataValue carry
                // NotExportable and so are left out of the general property export.
                XmlHelper.exportValue(exportSettings, XmlDoc, node, "BandCount", CatalogBandCount);
                XmlHelper.exportValue(exportSettings, XmlDoc, node, "PixelType", catalogPixelType);

                exportCatalogItemsToXml(exportSettings, XmlDoc, node);
            }

            return node;
        }

        /// <summary>
        /// Returns RasterLayer only when pack-and-go settings exist and hold an entry for this
        /// layer with ConnectionInfoOnly false. Null settings, a missing entry or a connection-only
        /// export all keep this layer's own type.
        /// </summary>
        public override Type GetPackAndGoType(PackAndGoSettings exportImportSettings)
        {
            var layerSettings = exportImportSettings?.GetPackAndGoLayerSettings(this);

            if (layerSettings is { ConnectionInfoOnly: false })
            {
                return typeof (RasterLayer);
            }

            return GetType();
        }

        /// <summary>
        /// Reverses ExportLayerToXml. When their nodes are absent, the name defaults to the unnamed
        /// string, the band count to 1 and the pixel type to PT_DOUBLE. Items and nodata are loaded
        /// into the new cache, and layer properties are applied last, once the layer exists.
        /// </summary>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            try
            {
                using (var catalogCache = new SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache()))
                {
                    //Name
                    string name = ResLibGoStrings.unnamed;
                    XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
                    int bandCount = 1;
                    RasterPixelType pixelType = RasterPixelType.PT_DOUBLE;
                    XmlHelper.importValue(importSettings, xmlNode, "BandCount", ref bandCount, errorLogger);
                    XmlHelper.importValue(importSettings, xmlNode, "PixelType", ref pixelType, errorLogger);

                    List<SimpleRasterCatalogItem> rasterCatalogItems = loadCatalogItemsFromXml(importSettings, xmlNode, errorLogger, catalogCache.Resource);

                    SimpleRasterCatalogLayer layer = CreateRasterCatalogLayer(catalogCache.OfferShare(), rasterCatalogItems, bandCount, pixelType,
                        importSettings.Main, name);
                    layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
                    return layer;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from a single item, aborts the whole import. It is
                // rethrown with a message naming the layer kind, and the original exception is
                // kept as the inner exception.
                throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, "SimpleRasterCatalog") , ex);
            }
        }

        /// <summary>
        /// Writes the cache's nodata value, then one child per item under a new Items node in list
        /// order. Import restores that order as the item order.
        /// </summary>
        private void exportCatalogItemsToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode)
        {
            XmlHelper.exportValue(exportSettings, XmlDoc, xmlNode, "NoDataValue", CatalogNoDataValue);

            XmlNode itemsXml = XmlHelper.createNode(XmlDoc, xmlNode, "Items");

            foreach (SimpleRasterCatalogItem catalogItem in simpleRasterCatalogItems.Cast<SimpleRasterCatalogItem>())
            {
                catalogItem.ExportToXml(exportSettings, XmlDoc, itemsXml);
            }
        }

        private static List<SimpleRasterCatalogItem> loadCatalogItemsFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger, RasterCatalogCache catalogCache)
        {
            // Used when the XML has no NoDataValue node.
            double noDataValue = float.MinValue;
            XmlHelper.importValue(importSettings, xmlNode, "NoDataValue", ref noDataValue, errorLogger);

            List<SimpleRasterCatalogItem> rasterCatalogItems = new List<SimpleRasterCatalogItem>();

            //Items
            XmlNode itemsXml = xmlNode.SelectSingleNode("Items");

            // A missing Items element gives an empty item list rather than an error.
            if (itemsXml != null)
            {
                foreach (XmlNode xmlNode1 in itemsXml.SelectNodes("Item"))
                {
                    rasterCatalogItems.Add(SimpleRasterCatalogItem.ImportFromXml(catalogCache, importSettings,xmlNode1, errorLogger));
                }
            }

            // The cache settings are applied only after every item has been imported; all returned
            // items share this cache.
            catalogCache.CatalogNoDataValue = noDataValue;
            catalogCache.OnTheFlyResampleType = ResamplingTypes.NearestNeighbor;

            return rasterCatalogItems;
        }

        #endregion

        #region Layer Setup

        /// <summary>
        /// The field must be assigned before the loop, because the rasterCatalogItems override
        /// reads it and returns null until then. Each item then gets Init(this) so it is attached
        /// to this layer.
        /// </summary>
        private SimpleRasterCatalogLayer(SharedUsageOffer<ManagedRasterLevels> rasterLevels, MapViewerManager main, string name, SharedUsageOffer<RasterCatalogCache> catalogCache, List<SimpleRasterCatalogItem> rasterCatalogItems)
            : base(rasterLevels, main, name, catalogCache, true)
        {
            simpleRasterCatalogItems = rasterCatalogItems;
            foreach (RasterCatalogItem rasterCatalogItem in this.rasterCatalogItems)
            {
                rasterCatalogItem.Init(this);
            }

            // Taken from the levels built in CreateRasterCatalogLayer. The setter also re-clamps
            // the nodata value and the target range to the type and calls ItemsChanged, so the
            // TargetMax default is clamped here too.
            CatalogPixelType = rasterLevels.Resource.FullRasterInfo.PixelType;
            
            // Restricts the cut-lines picker to feature layers that have a RelPath column, which
            // is the column IsCutFeatureForItem matches against item paths.
            propbag["CutLines"].setAttribute(new LayerSelectAttribute(Main, new PredicateLayerClassifier(p => p is FeatureLayer f && f.FeatureTable.Columns.Contains("RelPath"))));

            // The property grid offers only pixel types listed in DataRaster.SupportedPixelTypes.
            propbag["CatalogPixelType"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().GetRestrictedList(DataRaster.SupportedPixelTypes));
        }

        /// <summary>
        /// Keeps the item order in step with the tree: after a catalog item node moves, the list is
        /// rebuilt from the child nodes in their new order.
        /// </summary>
        protected override void OnSubNodeMoved(BaseLayer movedNode)
        {
            base.OnSubNodeMoved(movedNode);

            if (movedNode is SimpleRasterCatalogItemLayer)
            {
                List<SimpleRasterCatalogItem> newSimpleRasterCatalogItems = new List<SimpleRasterCatalogItem>(simpleRasterCatalogItems.Count);

                foreach (SimpleRasterCatalogItemLayer layer in SubNodes.OfType<SimpleRasterCatalogItemLayer>())
                {
                    newSimpleRasterCatalogItems.Add((SimpleRasterCatalogItem)layer.RasterCatalogItem);
                }

                // The new order is applied only when the node count equals the item count, so a
                // tree with fewer item nodes than items never drops items from the list.
                if (newSimpleRasterCatalogItems.Count == simpleRasterCatalogItems.Count)
                {
                    simpleRasterCatalogItems.Clear();
                    simpleRasterCatalogItems.AddRange(newSimpleRasterCatalogItems);
                    ItemsChanged();
                }
            }
        }

        /// <summary>
        /// Removes items from the list, unloads loaded rasters, deletes each item's child node and
        /// clears undo entries for both node and item. Tree and drawing updates are suspended for
        /// the batch. An exception is logged and ends the loop, leaving later items in place. The
        /// finally block resumes updates in reverse order and calls ItemsChanged whether or not
        /// every item was removed.
        /// </summary>
        public virtual void RemoveItems(params SimpleRasterCatalogItem[] items)
        {
            SuspendSubNodesInsertedEvent = true;
            Main.SuspendDrawing();
            Main.BeginTreeUpdate();

            try
            {
                foreach (SimpleRasterCatalogItem item in items)
                {
                    simpleRasterCatalogItems.Remove(item);

                    if (item.RasterItem.IsLoaded)
                    {
                        item.RasterItem.Unload();
                    }

                    // Matches by item reference rather than by path, so two items with the same
                    // file path cannot remove each other's node.
                    var node = SubNodes.FirstOrDefault(l => l is SimpleRasterCatalogItemLayer c && c.SimpleRasterCatalogItem == item);

                    if (node != null)
                    {
                        // Undo entries that point at the removed node or item are dropped along
                        // with it.
                        Main.UndoRedoManager.RemoveUndoRedoFor(node);
                        SubNodes.Remove(node);
                    }

                    Main.UndoRedoManager.RemoveUndoRedoFor(item);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.EndTreeUpdate();
                Main.ResumeDrawing();
                SuspendSubNodesInsertedEvent = false;

                ItemsChanged();
            }
        }

        /// <summary>
        /// Child item icons are refreshed along with the layer icon.
        /// </summary>
        protected override void setLayerIcon()
        {
            base.setLayerIcon();

            foreach (var layerWithText in SubNodes.OfType<SimpleRasterCatalogItemLayer>())
            {
                layerWithText.UpdateIcon();
            }
        }

        /// <summary>
        /// Rebuilds every item node from the list. The null guard covers the time before the
        /// constructor body assigns the list, when the override still returns null.
        /// </summary>
        public override void ReCreateItemNodes()
        {
            if (rasterCatalogItems == null)
            {
                return;
            }

            SuspendSubNodesInsertedEvent = true;

            Main.BeginTreeUpdate();

            try
            {
                //remove RasterCatalogItemLayers
                for (var i = SubNodes.Count - 1; i >= 0; i--)
                {
                    var layerNode = SubNodes[i];

                    if (layerNode is SimpleRasterCatalogItemLayer or LoadingItemsLabelNode)
                    {
                        // Removed nodes are also taken out of the selection so it holds no
                        // detached nodes.
                        Main.LayerSelection.SelectedLayers.Remove(layerNode);
                        SubNodes.RemoveAt(i);
                    }
                }

                //Create new ones
                foreach (SimpleRasterCatalogItem simpleRasterCatalogItem in simpleRasterCatalogItems)
                {
                    SimpleRasterCatalogItemLayer catalogItemLayer =
                        new SimpleRasterCatalogItemLayer(Main, simpleRasterCatalogItem, LayerAdjustable);
                    SubNodes.Add(catalogItemLayer);
                }
            }
            finally
            {
                Main.EndTreeUpdate();
                SuspendSubNodesInsertedEvent = false;
            }
        }

        #endregion

        #region Context Menu Functions

        protected override void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip, IMapControl mapControl)
        {
            base.createZoomToContextMenuItems(contextMenuStrip, mapControl);

            contextMenuStrip.Items.Add(
                ResLibViewerStrings.Zoom_to_Raster_Catalog,
                ResLibViewerImages.FullExtent,
                (s, e) =>
                {
                    // Focus is returned to the map after the zoom.
                    OnZoomToCatalog(mapControl);
                    mapControl.Focus();
                });
        }

        /// <summary>
        /// Unions the projected extent of every item, active or not. With no items the extent stays
        /// empty and the map does not move.
        /// </summary>
        private void OnZoomToCatalog(IMapControl mapControl)
        {
            Extent extent = Extent.Empty;
            foreach (RasterCatalogItem rasterCatalogItem in rasterCatalogItems)
            {
                Extent itemExtent = rasterCatalogItem.ProjectedExtent;
                extent.Union(ref itemExtent);
            }
            if (extent.isEmpty)
            {
                return;
            }

            Main.ZoomTo(in extent, mapControl);
            mapControl.Focus();
        }

        /// <summary>
        /// Activation entries are always added, but the extent-based one only for 2D map controls.
        /// Editing entries need the AddData extension, and calibration needs both
        /// MosaicLayerRadiometricCalibration and AddData. The stretch-transfer entry appears only
        /// while the stretch is Custom. Depending on whether a cut-line layer is set, the menu
        /// offers either cut-line creation or, with SatelliteSceneSearchMosaic enabled, cut-line
        /// adjustment.
        /// </summary>
        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
            menu.Items.Add(new ToolStripSeparator());

            // Activation by view extent needs a 2D MapControl because it reads MapInfo.Extent.
            if (mapControl is MapControl map2D)
            {
                menu.Items.Add(
                    ResLibViewerStrings.Activate_items_in_view_extent,
                    ResLibViewerImages.Check_All,
                    (s, e) =>
                    {
                        OnActivateInCurrentExtent(map2D);

                    });
            }

            menu.Items.Add(
                ResLibViewerStrings.Deactivate_all,
                ResLibViewerImages.Uncheck_All,
                OnDeactivateAll);

            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());

                menu.Items.Add(
                    ResLibViewerStrings.Add_raster_to_catalog,
                    ResLibViewerImages.plus,
                    OnAddToCatalog);

                menu.Items.Add(
                    ResLibViewerStrings.Update_Folder,
                    ResLibViewerImages.refresh,
                    OnRefreshRasterFolder);

                menu.Items.Add(
                    ResLibViewerStrings.Remove_Unavailable_Rasters,
                    ResLibViewerImages.layer_delete,
                    OnRemoveUnavailableRasters);
            }

            if (Main.AppConfig.IsExtensionEnabled("MosaicLayerRadiometricCalibration") && Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());

                menu.Items.Add(
                    ResLibViewerStrings.Radiometric_Calibration,
                    null,
                    OnRadiometricCalibration);

                if (StretchType == StretchType.Custom)
                {
                    menu.Items.Add(
                        "Apply layer custom stretch to items", 
                        null, 
                        OnApplyCustomStretchToItems);
                }
            }

            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());

                // GetCutLineLayer returns null both when no cut lines are set and when the set
                // layer is not in the table of contents, so creation is offered in either case.
                if (GetCutLineLayer() == null)
                {
                    menu.Items.Add(
                        ResLibViewerStrings.Create_Cut_Lines_Layer,
                        null,
                        OnCreateCutlinesLayer);
                }
                else if (Main.AppConfig.IsExtensionEnabled("SatelliteSceneSearchMosaic"))
                {
                    menu.Items.Add(
                        "Adjust Cutlines",
                        null,
                        OnAdjustCutlines);
                }

                menu.Items.Add(
                    ResLibViewerStrings.Create_Used_Areas_Layer,
                    null,
                    OnCreateUsedAreasLayer);
            }
        }

        /// <summary>
        /// Lets the user pick a usable-areas layer from the polygon feature layers that have a
        /// RelPath column, excluding the cut-line layer itself. The adjustment form then opens over
        /// the main form without blocking.
        /// </summary>
        private void OnAdjustCutlines(object sender, EventArgs e)
        {
            FeatureLayer cutlineLine = GetCutLineLayer();

            if (cutlineLine == null)
            {
                return;
            }

            RootWrappedObjectNode enumRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(Main.LayerGroup,
                new PredicateLayerClassifier(p =>
                    p is FeatureLayer f && f.ShapeType == GeometryType.Polygon && f != cutlineLine &&
                    f.FeatureTable.Columns.Contains("RelPath")));

            SelectFromTreeForm dialog = new SelectFromTreeForm("Select Usable Areas Layer", enumRoot);
            DialogResult dlgResult = dialog.ShowDialogEx();

            if (dlgResult == DialogResult.OK)
            {
                AdjustCutlineForm adjcutForm = new AdjustCutlineForm(this, (FeatureLayer)dialog.SelectedObject);
                adjcutForm.ShowOnTopOf(Main.Form);
            }
        }

        /// <summary>
        /// Writes a polygon layer of the area each active item contributes. Items are taken in
        /// active order. Each footprint is the item's extent in map coordinates, clipped by its cut
        /// feature when one exists, minus every polygon already claimed by earlier items. The
        /// output keeps the cut-line layer's schema when there is one, otherwise it has a single
        /// RelPath column.
        /// </summary>
        private void OnCreateUsedAreasLayer(object sender, EventArgs e)
        {
            string fileName = BrowseHelpers.BrowseSaveVector(Main, GuiHelpers.VectorOutputRestoreKey, "UsedAreas");

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            Main.SuspendDrawing();

            FeatureTable destTable = null;

            try
            {
                FeatureLayer cutLineLayer = GetCutLineLayer();

                if (cutLineLayer != null)
                {
                    // An empty copy keeps the cut-line columns so that CopyAttributes below can
                    // fill them.
                    destTable = FeatureTableHelpers.CreateEmptyCopy(cutLineLayer.FeatureTable, fileName);
                }
                else
                {
                    destTable = FeatureTableHelpers.CreateFeatureTable(fileName, GeometryType.Polygon, false,
                        [DataTableHelpers.CreateColumn("RelPath", typeof (string), null, true)], SpatialReference,
                        Main.SpatialReference);
                }

                using (destTable.Edit())
                {
                    // Polygons already claimed by earlier items; each later item subtracts all of
                    // them.
                    List<DMultiPolygon> geometricUnion = [];

                    foreach (RasterCatalogItem item in ActiveRasterCatalogItems)
                    {
                        // Null when no cut-line layer is set, so the full extent polygon is used.
                        FeatureRow cutFeature = cutLineLayer?.FirstOrDefault(f => IsCutFeatureForItem(item, f));

                        DMultiPolygon itemPoly = new DMultiPolygon(item.RasterInfo.Extent, item.RasterInfo.SpatRef)
                            .To(Main.SpatialReference);

                        // A cut feature whose geometry is not a multipolygon is treated as if
                        // there were no cut feature. An empty intersection gives null.
                        DMultiPolygon rowPoly = cutFeature?.Geometry is DMultiPolygon poly
                            ? poly.ComputeIntersection(itemPoly)?.GetPolygonComponents()
                            : itemPoly;

                        // Subtraction stops once nothing is left. A null rowPoly means earlier
                        // items fully cover this item, and it gets no row.
                        foreach (var polygon in geometricUnion)
                        {
                            rowPoly = rowPoly?.ComputeDifference(polygon).GetPolygonComponents();

                            if (rowPoly == null)
                            {
                                break;
                            }
                        }

                        if (rowPoly != null)
                        {
                            FeatureRow newFeature = destTable.CreateAndAttachNewFeature();

                            if (cutFeature != null)
                            {
                                FeatureTableHelpers.CopyAttributes(cutFeature, newFeature, (Dictionary<string, string>)null, null);
                            }

                            // RelPath is written relative to the output file's folder, which is
                            // the form that IsCutFeatureForItem later matches as a path suffix.
                            newFeature["RelPath"] = Path.GetDirectoryName(fileName).RelativePathTo(item.FilePath);
                            // The feature keeps the full polygon; only the copy added to
                            // geometricUnion is shrunk.
                            newFeature.Geometry = rowPoly;

                            // With feathering, the claimed polygon is shrunk inward by
                            // featheringPixels times the larger cell size before it joins the
                            // union, so later items keep an overlap band with earlier ones. For
                            // example, 2 pixels with cells of 10 by 5 give a buffer of -20,
                            // leaving a 20-unit strip inside each earlier polygon for later items.
                            if (featheringPixels > 0)
                            {
                                rowPoly = rowPoly
                                    .ComputeBuffered(-featheringPixels * Math.Max(CellSizeX, CellSizeY), geoCheck: GeoOpCheckMode.Default).GetPolygonComponents();
                            }

                            // Shrinking can erase a thin polygon entirely; it then claims nothing.
                            if (rowPoly != null)
                            {
                                geometricUnion.Add(rowPoly);
                            }
                        }
                    }
                }

                // The new layer is inserted at this layer's index under the same parent.
                Main.AddLayersToParent(ParentNode, NodeIndex, true,
                    FeatureLayer.CreateFromTable(destTable, Main));
            }
            catch (Exception exception)
            {
                // On failure the partly written table is disposed and the error is logged.
                destTable?.Dispose();
                GlobalLog.LogError(exception);
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }

        /// <summary>
        /// Writes one polygon per item into a new shapefile and makes it this catalog's cut-line
        /// layer. With approxDataExtent, each polygon traces the item's data area on a pyramid
        /// level, then is generalised, buffered and re-simplified until it fits the vertex limit.
        /// Otherwise, or when tracing gives nothing, the item's full extent rectangle is used.
        /// Cancelling or an error deletes the output file.
        /// </summary>
        private void OnCreateCutlinesLayer(object sender, EventArgs e)
        {
            string fileName = BrowseHelpers.BrowseSaveVector(Main, GuiHelpers.VectorOutputRestoreKey, "CutLines");

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // The dialog is shown only after an output file has been chosen; cancelling either one
            // ends the command.
            CreateCutLinesForm form = new CreateCutLinesForm();
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }

            bool approxDataExtent = form.ApproxDataExtent;
            int maxVertextCount = form.MaxVertextCount;
            int pyramidSize = form.PyramidSize;
            double buffer = form.Buffer;

            Main.SuspendDrawing();
            try
            {
                using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibViewerStrings.Create_Cut_Lines_Layer))
                using (IProgressBar progressBar = processInfo.Pbc?.Create(ResLibViewerStrings.Create_Cut_Lines_Layer))
                {
                    FeatureTable destTable = FeatureTableHelpers.CreateFeatureTable(fileName, GeometryType.Polygon, false,
                        [DataTableHelpers.CreateColumn("RelPath", typeof (string), null, true)], SpatialReference,
                        Main.SpatialReference);

                    try
                    {
                        using (destTable.Edit())
                        {
                            // Progress share per item. With no items the loop body never runs.
                            double rowProgress = 1.0 / simpleRasterCatalogItems.Count;

                            // Every item is processed, active or not.
                            foreach (var item in simpleRasterCatalogItems.Select(i => i.RasterItem))
                            {
                                using (SharedUsage<ManagedRasterLevels> rasterLevelsUsage = item.GetRasterUsage())
                                {
                                    var rasterLevels = rasterLevelsUsage.Resource;

                                    DMultiPolygon poly = null;

                                    if (approxDataExtent)
                                    {
                                        // Nodata is chosen in this order: the raster's own value;
                                        // then the catalog nodata, if clamping it to this raster's
                                        // pixel type leaves it unchanged; then 0. For example, a
                                        // catalog nodata of 300 that this raster's type clamps to
                                        // 255 is rejected, and 0 is used.
                                        double? noDataValue = rasterLevels.FullRasterInfo.NullableNoDataValue;

                                        if (!noDataValue.HasValue)
                                        {
                                            if (CatalogNoDataValue.HasValue)
                                            {
                                                if (RasterHelpers.ClampToPixelType(rasterLevels.FullRasterInfo, CatalogNoDataValue.Value) == CatalogNoDataValue.Value)
                                                {
                                                    noDataValue = CatalogNoDataValue.Value;
                                                }
                                            }
                                        }

                                        if (!noDataValue.HasValue)
                                        {
                                            noDataValue = 0.0;
                                        }

                                        // Raster reading for the trace happens under the main
                                        // lock.
                                        using (Main.CreateLock())
                                        {
                                            var lowerLevel = 0;

                                            // Picks a pyramid level near pyramidSize pixels on the
                                            // longer side. The longer side is divided by
                                            // pyramidSize, then floor(log2) is taken. For example,
                                            // 8000 by 6000 with pyramidSize 500 gives 16, so level
                                            // 4, while a longer side of 300 gives 0 and level 0.
                                            // Without pyramids level 0 is used.
                                            if (rasterLevels.HasPyramids)
                                            {
                                                int size;

                                                if (rasterLevels.FullRasterInfo.Width > rasterLevels.FullRasterInfo.Height)
                                                {
                                                    size = rasterLevels.FullRasterInfo.Width / pyramidSize;
                                                }
                                                else
                                                {
                                                    size = rasterLevels.FullRasterInfo.Height / pyramidSize;
                                                }

                                                if (size > 0)
                                                {
                                                    size = (int)Math.Log(size, 2);
                                                }

                                                lowerLevel = size;
                                            }

                                            // The chosen level is capped at MaxLevel.
                                            DataRaster levelRaster = rasterLevels.GetLevelRaster(Math.Min(rasterLevels.MaxLevel, lowerLevel));

                                            // Polygons that DataMasks.createOtherPolys returns for
                                            // this nodata value are flattened into one
                                            // multipolygon.
                                            poly = DMultiPolygon.Create(DataMasks.createOtherPolys(levelRaster, noDataValue.Value, false, 0,
                                                out var maskRaster).Values
                                                .SelectMany(p => p.Polygon.Polygons).ToImmutableArray());

                                            // The mask raster it also returns is not used and is
                                            // discarded at once.
                                            maskRaster.Discard();
                                            
                                            DouglasPeuckerLineSimplifier simplification = new DouglasPeuckerLineSimplifier(false);

                                            // Generalisation tolerance, as a multiple of the
                                            // smaller cell side of the chosen level.
                                            double tolerance = 0.9;

                                            poly = poly.CreateGeneralizedMultiPolygon(
                                                (Math.Min(levelRaster.CellSize.X, levelRaster.CellSize.Y)) * tolerance,
                                                simplification);

                                            // A non-zero buffer grows the traced polygon, or
                                            // shrinks it when negative. For a geographic level
                                            // raster, the buffer is divided by a fixed factor
                                            // first.
                                            double itemBuffer = buffer;

                                            if (poly != null && itemBuffer != 0)
                                            {
                                                if(levelRaster.SpatRef != null && levelRaster.SpatRef.IsGeographic())
                                                {
                                                    itemBuffer /= 111319.49079327358;
                                                }

                                                poly = poly.ComputeBuffered(itemBuffer, geoCheck: GeoOpCheckMode.Default).GetPolygonComponents();
                                            }

                                            // Repeats generalisation until the point count is at
                                            // most maxVertextCount; a null result also ends the
                                            // loop. The first pass reuses the 0.9 multiplier, and
                                            // later passes use 1.9, 2.9 and so on.
                                            while (poly != null && poly.PointCount > maxVertextCount)
                                            {
                                                poly = poly.CreateGeneralizedMultiPolygon(
                                                    (Math.Min(levelRaster.CellSize.X, levelRaster.CellSize.Y)) *
                                                    tolerance, simplification);
                                                tolerance += 1;
                                            }
                                        }
                                    }

                                    // Fallback rectangle when tracing is off or produced nothing.
                                    if (poly == null)
                                    {
                                        poly = new DMultiPolygon(rasterLevels.FullRasterInfo.Extent,
                                            rasterLevels.FullRasterInfo.SpatRef);
                                    }

                                    // Reprojected to the table's destination reference. An item
                                    // whose projection comes back null gets no row.
                                    poly = poly.To(destTable.DestSpatRef);

                                    if (poly != null)
                                    {
                                        FeatureRow feature = destTable.CreateAndAttachNewFeature();
                                        feature["RelPath"] = Path.GetDirectoryName(fileName).RelativePathTo(item.FilePath);
                                        feature.Geometry = poly;
                                    }
                                }

                                // Cancellation is checked after each item, so the current item's
                                // row is already written when the loop stops.
                                if (processInfo.Canceled)
                                {
                                    break;
                                }

                                progressBar?.IncrementProgress(rowProgress);
                            }
                        }

                        // A cancelled run keeps no partial file.
                        if (processInfo.Canceled)
                        {
                            destTable.Dispose();
                            FileHelpers.DeleteShapeFile(fileName);
                        }
                        else
                        {
                            FeatureLayer destLayer = FeatureLayer.CreateFromTable(destTable, Main);

                            // Hollow fill with red outlines, so the cut lines sit over the rasters
                            // without hiding them.
                            destLayer.Symbology.FillBrush = FillBrush.Hollow;

                            destLayer.Symbology.LinePen =
                                MultiPen.Create("Red", null, new[] { SimpleSinglePen.Create(Color.Red) });

                            destLayer.UpdateIcon();

                            Main.AddLayersToParent(ParentNode, NodeIndex, true, destLayer);

                            // Assigning CutLines reassigns the clip polygons and defers event
                            // wiring to the next background draw.
                            CutLines = new LayerGuid(destLayer);

                            UpdatePropertyVisibility();

                            Main.RefreshMaps(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
                        }
                    }
                    catch
                    {
                        // Removes the output file and rethrows, so the outer catch logs the error
                        // and drawing still resumes.
                        destTable?.Dispose();
                        FileHelpers.DeleteShapeFile(fileName);
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
        
        /// <summary>
        /// Calibrates active items one at a time against a chosen reference item, with every
        /// property change collected in one undo group. Item nodes are rebuilt first so the
        /// selection dialog and the layer list match the current items.
        /// </summary>
        private void OnRadiometricCalibration(object sender, EventArgs e)
        {
            Main.SuspendDrawing();

            try
            {
                ReCreateItemNodes();

                RootWrappedObjectNode enumRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this,
                    new PredicateLayerClassifier(l =>
                        l is SimpleRasterCatalogItemLayer layer && layer.SimpleRasterCatalogItem.IsActive));

                SelectFromTreeForm dialog = new SelectFromTreeForm(ResLibViewerStrings.Select_Reference_Layer, enumRoot);
                DialogResult dlgResult = dialog.ShowDialogEx();

                if (dlgResult == DialogResult.OK)
                {
                    SimpleRasterCatalogItemLayer refLayer = dialog.SelectedObject as SimpleRasterCatalogItemLayer;

                    if (refLayer != null)
                    {
                        SelectObjectForm selObjForm = new SelectObjectForm(
                            ResLibViewerStrings.Radiometric_Calibration,
                            ResLibViewerStrings.type,
                            Enum.GetValues<RadiometricCalibrationType>());

                        if (selObjForm.ShowDialogEx() == DialogResult.OK)
                        {
                            // Active item layers, including the reference. The reference is
                            // removed next and becomes the first entry of the calibrated list.
                            var rasters = SubNodes.OfType<SimpleRasterCatalogItemLayer>().Where(l => l.SimpleRasterCatalogItem.IsActive).ToList();

                            var totalRasters = rasters.Count;

                            rasters.Remove(refLayer);
                            var doneRasters = new List<SimpleRasterCatalogItemLayer>(rasters.Count) { refLayer };

                            using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibViewerStrings.Radiometric_Calibration))
                            using (IProgressBar progressBar = processInfo.Pbc?.Create(ResLibViewerStrings.Radiometric_Calibration))
                            {
                                bool calibrated;
                                UndoRedoOperationGroup undoGroup = new UndoRedoOperationGroup();

                                // Up to three passes, each calling CalibrateBest until no pair is
                                // left: clip on both sides, then clip only on the uncalibrated
                                // side, then no clip. The first two passes run only when
                                // TryRadiometicCalibrationWithClip is set and a cut-line layer
                                // exists.
                                if (SimpleRasterCatalogItem.TryRadiometicCalibrationWithClip && GetCutLineLayer() != null)
                                {
                                    //With Clip of rasters
                                    do
                                    {
                                        calibrated = CalibrateBest(processInfo, rasters, doneRasters, (RadiometricCalibrationType)selObjForm.SelectedObject, true, true, undoGroup);

                                        processInfo.ThrowIfCancellationRequested();
                                        // Progress is calibrated items over all active items, with
                                        // the reference counted. For example, 10 active items with
                                        // 3 calibrated gives 4/10 = 0.4.
                                        progressBar?.SetProgress(doneRasters.Count / (double)totalRasters);
                                    } while (calibrated);

                                    //With Clip for reference raster
                                    do
                                    {
                                        calibrated = CalibrateBest(processInfo, rasters, doneRasters, (RadiometricCalibrationType)selObjForm.SelectedObject, true, false, undoGroup);

                                        processInfo.ThrowIfCancellationRequested();
                                        progressBar?.SetProgress(doneRasters.Count / (double)totalRasters);
                                    } while (calibrated);
                                }

                                do
                                {
                                    calibrated = CalibrateBest(processInfo, rasters, doneRasters, (RadiometricCalibrationType)selObjForm.SelectedObject, false, false, undoGroup);

                                    processInfo.ThrowIfCancellationRequested();
                                    progressBar?.SetProgress(doneRasters.Count / (double)totalRasters);
                                } while (calibrated);

                                // Added once, after every pass has finished.
                                Main.UndoRedoManager.AddUndo(undoGroup);
                            }

                            // Items still in the list either had no overlap with any calibrated
                            // item or failed calibration; they are named through their ToString.
                            if (rasters.Count > 0)
                            {
                                MessageBoxEx.Show($"{string.Join(", ", rasters)} could not be calibrated.");
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
            finally
            {
                // Runs after cancellation or error too, so partial calibration results are shown.
                ItemsChanged();
                RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);

                Main.ResumeDrawing();
            }
        }

        /// <summary>
        /// Moves the layer's custom stretch into each item. For every band, the item's own transfer
        /// function, or a linear one from its statistics, is composed with the layer's transfer,
        /// and the result becomes the item's custom transfer. The layer stretch is then reset to
        /// None with a target range of 0 to 255, leaving the composed stretch only in the items.
        /// </summary>
        private void OnApplyCustomStretchToItems(object sender, EventArgs e)
        {
            Main.SuspendDrawing();

            UndoRedoOperationGroup undoGroup = new UndoRedoOperationGroup();

            try
            {
                double targetRange = TargetMax - TargetMin;
                double targetMin = TargetMin;

                foreach (SimpleRasterCatalogItem catalogItem in simpleRasterCatalogItems)
                {
                    List<DVector2>[] points = new List<DVector2>[BandCount];

                    for (int i = 0;i < BandCount; i++)
                    {
                        BandTransferFunction originalTf;

                        if (catalogItem.CustomValueTransfer)
                        {
                            // Items that already have a custom transfer keep their own function as
                            // the first stage.
                            originalTf = catalogItem.StretchFunctions.Transfers[i];
                        }
                        else
                        {
                            // Otherwise the first stage runs linearly from the band's approximate
                            // min to its max, with y normalised into the target range after the
                            // item's scale and offset are applied. For example, a target of 0 to
                            // 1000, stats of 100 to 900, scale 1 and offset 0 give the points
                            // (100, 0.1) and (900, 0.9).
                            var stats = catalogItem.RasterItem.TryGetBandStats(ProcessInfo.NoDialog, i, true, false, GetStatsMode.Approximate);
                            originalTf = new BandTransferFunction([
                                new DVector2(stats.min, ((stats.min * catalogItem.ValueScaleFactor + catalogItem.ValueOffset) - targetMin) / targetRange),
                                new DVector2(stats.max, ((stats.max * catalogItem.ValueScaleFactor + catalogItem.ValueOffset) - targetMin) / targetRange)]);
                        }

                        // The first stage as a line, used to find where it reaches each level of
                        // the layer's transfer.
                        DLine src = new DLine(originalTf.points.ToImmutableArray(), null);

                        var xs = originalTf.points.Select(p => p.X).ToList();
                        
                        // For each layer transfer point, the x values where the first stage
                        // reaches that point's normalised level are added, so the composed
                        // function keeps the layer's breakpoints. Continuing the example, a layer
                        // point at 500 gives level 0.5 and adds item value 500.
                        foreach (double targetPoint in StretchFunctions.Transfers[i].points.Select(p => p.X))
                        {
                            src.getCutsAtY(ref xs, (targetPoint - targetMin) / targetRange);
                        }

                        // Sorted and then deduplicated, so the new function has increasing x
                        // values without repeats.
                        xs.Sort();

                        // Each new point maps item value p through the first stage to a normalised
                        // level, back into the target range, then through the layer's transfer.
                        points[i] = xs.Distinct().Select(p => new DVector2(p, StretchFunctions.Transfers[i].Transfer(originalTf.Transfer(p) * targetRange + targetMin))).ToList();
                    }

                    // Undo snapshots are taken before the values change.
                    undoGroup.Add(catalogItem.CreatePropertyChangeUndo(nameof(StretchFunctions)));
                    undoGroup.Add(catalogItem.CreatePropertyChangeUndo(nameof(SimpleRasterCatalogItem.CustomValueTransfer)));

                    catalogItem.StretchFunctions = new RasterTransferFunctions(points.Select(t => new BandTransferFunction(t.ToArray())).ToArray());
                    catalogItem.CustomValueTransfer = true;

                    catalogItem.UpdatePropertyVisibility();
                }

                undoGroup.Add(CreatePropertyChangeUndo(nameof(StretchType)));
                undoGroup.Add(CreatePropertyChangeUndo(nameof(TargetMin)));
                undoGroup.Add(CreatePropertyChangeUndo(nameof(TargetMax)));

                // The layer is reset only after all items hold their composed functions.
                StretchType = StretchType.None;
                TargetMin = 0;
                TargetMax = 255;

                UpdatePropertyVisibility();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
            finally
            {
                // Registered in finally, so changes made before a failure can still be undone.
                Main.UndoRedoManager.AddUndo(undoGroup);

                ItemsChanged();
                RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);

                Main.ResumeDrawing();
            }
        }

        /// <summary>
        /// Moves one uncalibrated layer into doneLayers. It searches every pair of an uncalibrated
        /// layer and a calibrated one for the largest overlap area, then calibrates that layer
        /// against its partner. A layer that fails is skipped for the rest of this call and the
        /// search repeats. Returns false once no overlapping pair is left.
        /// </summary>
        private bool CalibrateBest(ProcessInfo processInfo, List<SimpleRasterCatalogItemLayer> list, List<SimpleRasterCatalogItemLayer> doneLayers, RadiometricCalibrationType radiometricCalibrationType, bool clipOfList, bool clipOfDone, UndoRedoOperationGroup undoGroup)
        {
            // Layers that failed during this call. The next call starts with an empty set and
            // tries them again.
            UniqueList<SimpleRasterCatalogItemLayer> badLayers = [];
            Tuple<SimpleRasterCatalogItemLayer, SimpleRasterCatalogItemLayer> equalSize;

            while (true)
            {
                double equalSizeArea = 0;
                equalSize = null;

                foreach (var layer in list.Where(l => !badLayers.Contains(l)))
                {
                    var i0 = layer.RasterCatalogItem.RasterItem.ClipPolygon;

                    // Uses the clip polygon only when clipOfList asks for it and one exists,
                    // otherwise the projected extent polygon.
                    if (!clipOfList || i0 == null)
                    {
                        i0 = layer.RasterCatalogItem.ProjectedExtentPolygon;
                    }

                    foreach (var otherLayer in doneLayers)
                    {
                        var i1 = otherLayer.RasterCatalogItem.RasterItem.ClipPolygon;

                        if (!clipOfDone || i1 == null)
                        {
                            i1 = otherLayer.RasterCatalogItem.ProjectedExtentPolygon;
                        }

                        DMultiPolygon isect = i0.ComputeIntersection(i1).GetPolygonComponents();

                        if (isect != null)
                        {
                            var area = isect.Area;

                            // Overlap with the reference layer counts 1.5 times, so the reference
                            // is preferred when areas are close. For example, an overlap of 100
                            // with the reference scores 150 and beats 140 with another calibrated
                            // layer.
                            if (otherLayer == doneLayers[0])
                            {
                                area *= 1.5;
                            }

                            // Strictly greater, so the first pair found wins a tie and a zero-area
                            // overlap is never chosen.
                            if (area > equalSizeArea)
                            {
                                equalSizeArea = area;
                                equalSize = new(layer, otherLayer);
                            }
                        }
                    }
                }

                if (equalSize == null)
                {
                    return false;
                }

                // Clipping is used during calibration when either side was clipped for the overlap
                // search.
                if (equalSize.Item1.SimpleRasterCatalogItem.Calibrate(processInfo, equalSize.Item2.SimpleRasterCatalogItem, clipOfList || clipOfDone, radiometricCalibrationType, undoGroup))
                {
                    break;
                }

                badLayers.Add(equalSize.Item1);
            }

            // Reached only after a successful calibration; the layer becomes a possible partner in
            // later calls.
            list.Remove(equalSize.Item1);
            doneLayers.Add(equalSize.Item1);
            equalSize.Item1.SimpleRasterCatalogItem.UpdatePropertyVisibility();

            return true;
        }

        /// <summary>
        /// Scans a chosen folder and its subfolders for files with the listed raster extensions and
        /// adds those not already in the catalog.
        /// </summary>
        private void OnRefreshRasterFolder(object sender, EventArgs e)
        {
            string restorePath = Main.OtherSettings.DefaultDataDirectory;

            string path = GuiHelpers.BrowseDirectory(restorePath, GuiHelpers.RasterInputRestoreKey, false);

            if (path != null)
            {
                UniqueList<string> newFiles = new UniqueList<string>();

                foreach (string searchPattern in "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2".Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (string file in FileHelpers.GetFiles(path, searchPattern, SearchOption.AllDirectories))
                    {
                        newFiles.Add(file);
                    }
                }

                // Removes paths already in the catalog from the found files, ignoring case, so
                // only new files are added.
                foreach (RasterCatalogItem rasterCatalogItem in rasterCatalogItems)
                {
                    string foundFile = newFiles.FirstOrDefault(s => string.Equals(rasterCatalogItem.FilePath, s, StringComparison.InvariantCultureIgnoreCase));
                    if (foundFile != null)
                    {
                        newFiles.Remove(foundFile);
                    }
                }

                if (newFiles.Count > 0)
                {
                    AddFiles(newFiles);
                }
            }
        }

        private void OnRemoveUnavailableRasters(object sender, EventArgs e)
        {
            Main.SuspendDrawing();

            try
            {
                // Every item whose file fails the FileHelpers.CheckFileExists check is removed.
                // RemoveItems handles the nodes, undo entries and ItemsChanged.
                RemoveItems(simpleRasterCatalogItems.Where(p => !FileHelpers.CheckFileExists(p.FilePath, 500)).ToArray());

                RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }

        private void OnAddToCatalog(object sender, EventArgs e)
        {
            string[] files = GuiHelpers.BrowseFiles("Raster|" + RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter(), 0, null, "RasterCatalogItems");

            // AddFiles ignores a null file list.
            AddFiles(files);
        }

        /// <summary>
        /// Appends files as active items, each with its own node. Files whose band count differs
        /// from the catalog's are skipped and listed together in one error message. An exception,
        /// for example while opening a file's raster info, is logged and ends the loop. Tree and
        /// drawing updates resume in finally.
        /// </summary>
        private void AddFiles(IEnumerable<string> files)
        {
            if (files != null)
            {
                SuspendSubNodesInsertedEvent = true;
                Main.SuspendDrawing();
                Main.BeginTreeUpdate();

                try
                {
                    List<string> errorMessages = [];

                    foreach (string file in files)
                    {
                        var rasterInfo = RasterCreator.OpenRasterInfo(file);

                        if (rasterInfo.BandCount == CatalogBandCount)
                        {
                            // The raster info read for the band check is passed on to create the
                            // item.
                            SimpleRasterCatalogItem catalogItem = SimpleRasterCatalogItem.Create(catalogCacheUsage.Resource, file, rasterInfo);
                            catalogItem.Init(this);
                            catalogItem.IsActive = true;
                            simpleRasterCatalogItems.Add(catalogItem);

                            SimpleRasterCatalogItemLayer catalogItemLayer = new SimpleRasterCatalogItemLayer(Main, catalogItem, LayerAdjustable);
                            SubNodes.Add(catalogItemLayer);
                        }
                        else
                        {
                            errorMessages.Add(Path.GetFileName(file) + $": {ResLibGoStrings.All_Rasters_must_have_the_same_band_count}");
                        }
                    }

                    if (errorMessages.Count > 0)
                    {
                        MessageBoxEx.Show(string.Join(Environment.NewLine, errorMessages), ResLibViewerStrings.Add_raster_to_catalog, icon: MessageBoxExIcon.Error);
                    }

                    // Gives the new items their clip polygons from the current cut-line layer.
                    SetItemPolygons();
                    ItemsChanged();

                    RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
                }
                catch (Exception exception)
                {
                    GlobalLog.LogError(exception);
                }
                finally
                {
                    Main.EndTreeUpdate();
                    Main.ResumeDrawing();
                    SuspendSubNodesInsertedEvent = false;
                }
            }
        }

        /// <summary>
        /// Activates items whose projected extent intersects the map view. Without Ctrl, every
        /// other item is deactivated; with Ctrl held, other items keep their state.
        /// </summary>
        private void OnActivateInCurrentExtent(MapControl mapControl)
        {
            if (mapControl == null)
            {
                return;
            }

            // The Ctrl state is read once, before any dialog can change it.
            bool control = CurrentKeyState.IsControlPressed();

            Main.BeginTreeUpdate();
            Main.SuspendDrawing();

            try
            {
                UniqueList<RasterCatalogItem> intersectingItems = new UniqueList<RasterCatalogItem>();

                foreach (var rasterCatalogItem in rasterCatalogItems)
                {
                    Extent itemExtent = rasterCatalogItem.ProjectedExtent;

                    if (Extent.Intersects(in itemExtent, in mapControl.MapInfo.Extent))
                    {
                        intersectingItems.Add(rasterCatalogItem);
                    }
                }

                // More than 50 hits asks for confirmation. Answering No returns early through the
                // finally block, so no item changes.
                if (intersectingItems.Count > 50)
                {
                    var result = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Activate__0__items_, intersectingItems.Count), ResLibViewerStrings.Activate_items_in_view_extent, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question);

                    if (result == MessageBoxExResult.No)
                    {
                        return;
                    }
                }

                // ItemsChanged and the refresh run only when some item's state actually changed.
                bool changed = false;

                foreach (var rasterCatalogItem in rasterCatalogItems)
                {
                    if (intersectingItems.Contains(rasterCatalogItem))
                    {
                        if (!rasterCatalogItem.IsActive)
                        {
                            rasterCatalogItem.IsActive = true;
                            changed = true;
                        }
                    }
                    else if (!control && rasterCatalogItem.IsActive)
                    {
                        rasterCatalogItem.IsActive = false;
                        changed = true;
                    }
                }

                if (changed)
                {
                    ItemsChanged();
                    RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.ResumeDrawing();
                Main.EndTreeUpdate();
            }
        }

        /// <summary>
        /// Deactivates every item. Nothing further happens when none was active.
        /// </summary>
        private void OnDeactivateAll(object sender, EventArgs e)
        {
            Main.BeginTreeUpdate();
            Main.SuspendDrawing();

            try
            {
                bool changed = false;

                foreach (var rasterCatalogItem in rasterCatalogItems)
                {
                    if (rasterCatalogItem.IsActive)
                    {
                        rasterCatalogItem.IsActive = false;
                        changed = true;
                    }
                }

                if (changed)
                {
                    ItemsChanged();
                    RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.ResumeDrawing();
                Main.EndTreeUpdate();
            }
        }

        #endregion

        #region Duplicate Support

        public override bool CanDuplicateLayer => true;

        /// <summary>
        /// Makes a new catalog from the same files, raster info, cached statistics and active
        /// flags, with a new cache that carries the nodata value. The new layer is inserted just
        /// below this one. Any error is logged and null is returned.
        /// </summary>
        public override DataLayer DuplicateLayer()
        {
            try
            {
                using (var catalogCache = new SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache()))
                {
                    List<SimpleRasterCatalogItem> catalogItems = new List<SimpleRasterCatalogItem>();

                    foreach (RasterCatalogItem rasterCatalogItem in rasterCatalogItems)
                    {
                        var item = SimpleRasterCatalogItem.Create(catalogCache.Resource, rasterCatalogItem.FilePath, rasterCatalogItem.RasterInfo, rasterCatalogItem.RasterItem.GetCachedOriginalStats());
                        item.IsActive = rasterCatalogItem.IsActive;
                        catalogItems.Add(item);
                    }
                    catalogCache.Resource.CatalogNoDataValue = CatalogNoDataValue;
                    catalogCache.Resource.OnTheFlyResampleType = ResamplingTypes.NearestNeighbor;

                    var layer = CreateRasterCatalogLayer(catalogCache.OfferShare(), catalogItems, CatalogBandCount, CatalogPixelType, Main, Name);
                    LayerExportImportSettings exportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(), false);
                    LayerExportImportSettings importSettings = new LayerExportImportSettings(Main, new ExportImportSettings(), true);

                    // Copies the remaining layer properties by exporting them to XML and applying
                    // that XML to the new layer.
                    layer.ApplyPropertiesFrom(importSettings, CreatePropertiesXmlNode(exportSettings), new ImportErrorLogger(), null);
                    Main.AddLayersToParent(ParentNode, NodeIndex + 1, true, layer);

                    return layer;
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);   
            }

            return null;
        }

        #endregion

        #region Undo Functions

        /// <summary>
        /// Item XML saved on removal. OnAddingToTree rebuilds the items from it and then clears it.
        /// </summary>
        private XmlDocument layerRemoveUndoInfo;
        /// <summary>
        /// False means clip polygons and cut-line events still need setting up; DrawBgGraphics does
        /// that on the next draw.
        /// </summary>
        private bool cutLayerInitialized = true;
        
        public override bool RemoveLayerCanBeUndone => true;

        /// <summary>
        /// Snapshots the items as XML before teardown, so undoing the removal can recreate them. A
        /// failed snapshot is logged and removal continues.
        /// </summary>
        public override void RemoveLayerInternal()
        {
            try
            {
                LayerExportImportSettings exportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(null, true, true), false);

                XmlDocument document = XmlHelper.CreateEmptyDoc();
                XmlNode topNode = document.CreateElement(LayerNodeName);
                document.AppendChild(topNode);

                exportCatalogItemsToXml(exportSettings, document,topNode);

                layerRemoveUndoInfo = document;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not save LayerRemoveUndoInfo.");
            }

            // Undo entries for items and child nodes are dropped before the base removal runs.
            simpleRasterCatalogItems.ForEach(Main.UndoRedoManager.RemoveUndoRedoFor);
            SubNodes.ForEach(Main.UndoRedoManager.RemoveUndoRedoFor);

            base.RemoveLayerInternal();

            // Items are disposed and the list cleared, and the cut-line event handler is detached
            // last.
            simpleRasterCatalogItems.ForEach(i => i.Dispose());
            simpleRasterCatalogItems.Clear();

            UnWireCutPolyEvents();
        }

        /// <summary>
        /// Restores the items when the layer is added back after RemoveLayerInternal, but only when
        /// it has no cache usage and a snapshot exists.
        /// </summary>
        protected override void OnAddingToTree()
        {
            if (catalogCacheUsage == null)
            {
                if (layerRemoveUndoInfo != null)
                {
                    try
                    {
                        // A new cache is created for the restored items.
                        catalogCacheUsage = new SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache());

                        LayerExportImportSettings importSettings = new LayerExportImportSettings(Main, null, false, true, false);

                        ImportErrorLogger errorLogger = new ImportErrorLogger();

                        //Items

                        var topNode = layerRemoveUndoInfo.SelectSingleNode(LayerNodeName);

                        List<SimpleRasterCatalogItem> rasterCatalogItems = loadCatalogItemsFromXml(importSettings, topNode, errorLogger, catalogCacheUsage.Resource);

                        simpleRasterCatalogItems.AddRange(rasterCatalogItems);

                        // The this. prefix selects the property rather than the local list of the
                        // same name. Since removal cleared the list, the loop reaches only the
                        // restored items.
                        foreach (RasterCatalogItem rasterCatalogItem in this.rasterCatalogItems)
                        {
                            rasterCatalogItem.Init(this);
                        }

                        // Clip polygons and event wiring are deferred to the next draw.
                        cutLayerInitialized = false;
                        // Registers this layer with the layer cache manager under keyObject.
                        Main.LayerCacheManager.AddUser(keyObject, this);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex, "Could not load LayerRemoveUndoInfo.");
                    }

                    // The snapshot is cleared whether or not loading succeeded.
                    layerRemoveUndoInfo = null;
                }
            }

            base.OnAddingToTree();
        }

        #endregion

        /// <summary>
        /// Cut-line setup waits for drawing so the cut-line layer can be resolved once layers are
        /// loaded. It runs once each time cutLayerInitialized is reset.
        /// </summary>
        public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            //We want cut lines to be set after layers were loaded
            if (!cutLayerInitialized)
            {
                SetItemPolygons();
                WireCutPolyEvents();

                cutLayerInitialized = true;
            }

            base.DrawBgGraphics(nodeStates, mapInfo, renderer);
        }
        
        #region Catalog Properties

        private RasterPixelType catalogPixelType;

        /// <summary>
        /// Left out of property export; ExportLayerToXml writes it as PixelType instead.
        /// </summary>
        [PropGrid]
        [NotExportable]
        [Category("Catalog")]
        public RasterPixelType CatalogPixelType
        {
            get => catalogPixelType;
            // Changing the pixel type re-runs the nodata and target setters, so their values are
            // clamped to the new type's range.
            set
            {
                catalogPixelType = value;
                CatalogNoDataValue = catalogCacheUsage.Resource.CatalogNoDataValue;
                TargetMin = targetMin;
                TargetMax = targetMax;
                ItemsChanged();
            }
        }

        private double targetMin;

        [PropGrid]
        [Category("Catalog")]
        public double TargetMin
        {
            get => targetMin;
            set
            {
                // Clamped to the range GetPossibleMinMax reports for the catalog pixel type.
                // ItemsChanged runs even when the value is unchanged.
                RasterHelpers.GetPossibleMinMax(catalogPixelType, null, out var min, out var max);
                targetMin = MiscHelpers.Clamp(value, min, max);
                ItemsChanged();
            }
        }

        /// <summary>
        /// Default upper target. The constructor sets the pixel type, which re-clamps this default
        /// to that type's range.
        /// </summary>
        private double targetMax = 65535;

        [PropGrid]
        [Category("Catalog")]
        public double TargetMax
        {
            get => targetMax;
            set
            {
                // Clamped independently of TargetMin; the two setters do not order the pair.
                RasterHelpers.GetPossibleMinMax(catalogPixelType, null, out var min, out var max);
                targetMax = MiscHelpers.Clamp(value, min, max);
                ItemsChanged();
            }
        }

        /// <summary>
        /// Stored in the shared cache rather than in a field, and written by
        /// exportCatalogItemsToXml instead of the property export.
        /// </summary>
        [PropGrid]
        [NotExportable]
        [Category("Catalog")]
        public double? CatalogNoDataValue
        {
            get => catalogCacheUsage.Resource.CatalogNoDataValue;
            set
            {
                // A null assignment is ignored, so this setter cannot clear the value.
                if (value.HasValue)
                {
                    RasterHelpers.GetPossibleMinMax(catalogPixelType, null, out var min, out var max);
                    catalogCacheUsage.Resource.CatalogNoDataValue = MiscHelpers.Clamp(value.Value, min, max);
                    ItemsChanged();
                }
            }
        }

        private double? cellsizeOverride;

        [PropGrid]
        [Category("Catalog")]
        public double? CellsizeOverride
        {
            get => cellsizeOverride;
            // Only positive values are kept; zero, negative values and null all clear the
            // override. For example, -5 stores null. ItemsChanged runs whenever the incoming value
            // differs from the stored one.
            set
            {
                if (value != cellsizeOverride)
                {
                    if (value > 0)
                    {
                        cellsizeOverride = value;
                    }
                    else
                    {
                        cellsizeOverride = null;
                    }
                    ItemsChanged();
                }
            }
        }

        private double? anchorOverride;

        [PropGrid]
        [Category("Catalog")]
        public double? AnchorOverride
        {
            get => anchorOverride;
            // Any value, including null, is stored as given.
            set
            {
                if (value != anchorOverride)
                {
                    anchorOverride = value;
                    ItemsChanged();
                }
            }
        }

        #endregion

        public override void UpdatePropertyVisibility()
        {
            base.UpdatePropertyVisibility();

            // OnlyUseRasterWithCutline is shown only while a cut-line layer reference is set.
            propbag["OnlyUseRasterWithCutline"].Browsable = cutLines != null;
        }

        public override void OnSpatRefChanged()
        {
            base.OnSpatRefChanged();
            // Clip polygons are reassigned after the spatial reference changes.
            SetItemPolygons();
        }

        /// <summary>
        /// Resolves the stored reference. A layer that is not a feature layer, or is not currently
        /// in the table of contents, counts as none.
        /// </summary>
        public FeatureLayer GetCutLineLayer()
        {
            FeatureLayer cutLineLayer = cutLines?.GetLayer(Main) as FeatureLayer;

            if (cutLineLayer != null && cutLineLayer.IsCurrentlyInToc)
            {
                return cutLineLayer;
            }

            return null;
        }

        /// <summary>
        /// Gives each item the geometry of its matching cut feature. It uses null when there is no
        /// cut-line layer, no matching row, or a geometry that is not a multipolygon, then calls
        /// ItemsChanged.
        /// </summary>
        public void SetItemPolygons()
        {
            FeatureLayer layer = GetCutLineLayer();

            if (layer == null)
            {
                simpleRasterCatalogItems.ForEach(i => i.RasterItem.ClipPolygon = null);
            }
            else
            {
                simpleRasterCatalogItems.ForEach(i => i.RasterItem.ClipPolygon = GetCutPolygon(layer, i));
            }

            ItemsChanged();
        }

        public DMultiPolygon GetCutPolygon(FeatureLayer layer, RasterCatalogItem item)
        {
            FeatureRow featureRow = GetCutFeature(layer, item);

            if (featureRow?.Geometry is DMultiPolygon poly)
            {
                return poly;
            }

            return null;
        }

        /// <summary>
        /// Matches by path suffix after turning backslashes into forward slashes, ignoring case.
        /// For example, an item at D:\data\tiles\a.tif matches a RelPath of tiles/a.tif. Empty,
        /// blank or non-string RelPath values match nothing.
        /// </summary>
        public bool IsCutFeatureForItem(RasterCatalogItem item, FeatureRow featureRow)
        {
            var relPath = featureRow["RelPath"] as string;

            if (string.IsNullOrWhiteSpace(relPath))
            {
                return false;
            }

            //Hard compare includes possible root drive identifiers.
            return item.FilePath.Replace("\\", "/").EndsWith(relPath.Replace("\\", "/"), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The first matching row in the layer's enumeration wins; a null layer gives null.
        /// </summary>
        public FeatureRow GetCutFeature(FeatureLayer layer, RasterCatalogItem item)
        {
            if (layer == null)
            {
                return null;
            }

            return layer.FirstOrDefault(f => IsCutFeatureForItem(item, f));
        }

        /// <summary>
        /// The layer the Changed handler is attached to. It is kept so the handler can be detached
        /// from that same layer even after CutLines points elsewhere.
        /// </summary>
        private FeatureLayer usedCutLineLayer;

        /// <summary>
        /// Attaches only when the cut-line layer can be resolved now.
        /// </summary>
        private void WireCutPolyEvents()
        {
            FeatureLayer layer = GetCutLineLayer();

            if (layer != null)
            {
                usedCutLineLayer = layer;
                usedCutLineLayer.Changed += CutLineLayer_Changed;
            }
        }

        /// <summary>
        /// Recomputes clip polygons and refreshes on schema, geometry, row, filter or reload
        /// changes, or when a changed attribute is the RelPath column. Other attribute edits are
        /// ignored.
        /// </summary>
        private void CutLineLayer_Changed(FeatureLayerChanges changes)
        {
            if(changes.HasAnyOf(FeatureLayerChangeFlags.ColumnDefinitionChanged | FeatureLayerChangeFlags.ColumnHelperChanged | FeatureLayerChangeFlags.GeometryChanged | FeatureLayerChangeFlags.FeatureRowDeleted |
                                FeatureLayerChangeFlags.FeatureRowCreated | FeatureLayerChangeFlags.FeatureRowReCreated | FeatureLayerChangeFlags.FilterChanged | FeatureLayerChangeFlags.FilteredEntriesChanged | FeatureLayerChangeFlags.CompleteReload) 
                || changes.ChangedAttributes != null && changes.ChangedAttributes.Any(c => c.ColumnName.Equals("RelPath", StringComparison.InvariantCultureIgnoreCase)))
            {
                SetItemPolygons();
                RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
            }
        }

        private void UnWireCutPolyEvents()
        {
            if (usedCutLineLayer != null)
            {
                usedCutLineLayer.Changed -= CutLineLayer_Changed;
                usedCutLineLayer = null;
            }
        }

        private LayerGuid cutLines = null;

        [PropGrid]
        [Category("Geometry")]
        [Editor(typeof(CutLinesLayerSelectTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(LayerGuidStringConverter))]
        public LayerGuid CutLines
        {
            get => cutLines;
            // Detaches from the old layer first, so at most one cut-line layer holds the handler.
            set
            {
                UnWireCutPolyEvents();

                // LayerGuid.Empty is treated as no reference.
                if (object.Equals(value, LayerGuid.Empty))
                {
                    value = null;
                }

                cutLines = value;
                // Wiring to the new layer waits for the next draw, but the clip polygons are
                // reassigned at once.
                cutLayerInitialized = false;

                SetItemPolygons();
            }
        }

        private bool onlyUseRasterWithCutline;

        [PropGrid]
        [Category("Geometry")]
        public bool OnlyUseRasterWithCutline
        {
            get => onlyUseRasterWithCutline;
            // Reassigns clip polygons and triggers ItemsChanged after the flag that filters
            // activeRasterCatalogItems changes.
            set
            {
                if (value != onlyUseRasterWithCutline)
                {
                    onlyUseRasterWithCutline = value;
                    SetItemPolygons();
                }
            }
        }

        /// <summary>
        /// Exposes the owned list to the base class; it is null until the constructor body runs.
        /// </summary>
        protected override IEnumerable<RasterCatalogItem> rasterCatalogItems => simpleRasterCatalogItems;

        /// <summary>
        /// With the flag on and a cut-line reference set, only active items that have a clip
        /// polygon count as active, so items without a matching cut feature drop out.
        /// </summary>
        protected override IEnumerable<RasterCatalogItem> activeRasterCatalogItems
        {
            get
            {
                if (onlyUseRasterWithCutline && cutLines != null)
                {
                    return base.activeRasterCatalogItems.Where(r => r.RasterItem.ClipPolygon != null);
                }
                return base.activeRasterCatalogItems;
            }
        }
        public IEnumerable<RasterCatalogItem> ActiveRasterCatalogItems => activeRasterCatalogItems;

        /// <summary>
        /// Width, counted in cells of the larger cell size, by which each claimed polygon is shrunk
        /// in OnCreateUsedAreasLayer. Zero or less turns the shrink off.
        /// </summary>
        private int featheringPixels = 2;

        [PropGrid]
        [Category("Geometry")]
        public int FeatheringPixels
        {
            get => featheringPixels;
            set
            {
                // ItemsChanged runs only on a real change.
                if (featheringPixels != value)
                {
                    featheringPixels = value;
                    ItemsChanged();
                }
            }
        }
    }
}
