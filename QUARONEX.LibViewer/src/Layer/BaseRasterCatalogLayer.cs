/*
 * Abstract raster layer that mosaics a set of RasterCatalogItems into one virtual raster.
 * LoadRasterLevels, under Main's lock, collects the active items, settles on a spatial reference,
 * builds mosaic levels with CreateMosaic and shares them through SharedRasterLevelsPool;
 * ItemsChanged releases those levels and the layer's resources. When useSubNodes is set,
 * subclasses create one child node per item in ReCreateItemNodes, first on expansion, and a fully
 * checked, expanded node hands point picking, extent queries and hit tests to those children. The
 * shared catalog cache is taken in the constructor and released in RemoveLayerInternal.
 */
using QUARONEX.LibViewer.Helpers.UndoRedo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibViewer.Layer
{
    public abstract class BaseRasterCatalogLayer : RasterLayer
    {
        /// <summary>
        /// PropValueEdited compares edited specs against this key, via ToCategoryKey, to detect
        /// catalog-setting changes.
        /// </summary>
        public const string CategoryKeyCatalog = "Catalog";

        /// <summary>
        /// Every catalog entry, active or not; activeRasterCatalogItems filters it.
        /// </summary>
        protected abstract IEnumerable<RasterCatalogItem> rasterCatalogItems { get; }

        /// <summary>
        /// Band count and pixel type are read once from the initial levels' full raster info and
        /// passed to every CreateMosaic call.
        /// </summary>
        public readonly int CatalogBandCount;
        protected RasterPixelType catalogPixelType;

        /// <summary>
        /// When either override is set, CreateMosaic rebuilds the mosaic grid, and getActiveItems
        /// only adopts the items' spatial reference if no other was suggested.
        /// </summary>
        protected double? cellsizeOverride;
        protected double? anchorOverride;

        /// <summary>
        /// Lease on the shared catalog cache, taken in the constructor and disposed and cleared in
        /// RemoveLayerInternal.
        /// </summary>
        protected SharedUsage<RasterCatalogCache> catalogCacheUsage;

        protected readonly bool useSubNodes;
        /// <summary>
        /// Set by LoadRasterLevels to whether at least one active item was collected; GetMapExtent
        /// and GetRasters depend on it.
        /// </summary>
        private bool tilesActive;

        /// <summary>
        /// Passed unchanged through CreateMosaic to the mosaic reader.
        /// </summary>
        protected int featheringPixels;

        public abstract void ReCreateItemNodes();

        public override decimal SortIndex { get { return 101; } } // default for raster layers

        public double? CatalogNoDataValue { get { return catalogCacheUsage.Resource.CatalogNoDataValue; } }

        /// <summary>
        /// Filtered lazily, so each enumeration sees the items' current IsActive flags; virtual so
        /// subclasses can change the filter.
        /// </summary>
        protected virtual IEnumerable<RasterCatalogItem> activeRasterCatalogItems { get { return rasterCatalogItems.Where(r => r.IsActive); } }

        /// <summary>
        /// Placeholder child shown until ReCreateItemNodes first runs.
        /// </summary>
        protected class LoadingItemsLabelNode : SimpleLabelNode
        {
            public LoadingItemsLabelNode(MapViewerManager main) : base(main, ResLibViewerStrings.Loading_Items___)
            {
            }
        }

        /// <summary>
        /// Band count and pixel type come from rasterLevels; the file path and background settings
        /// are hidden from the property grid because the catalog manages them, and with sub nodes a
        /// placeholder gives the node a child before the item nodes exist.
        /// </summary>
        protected BaseRasterCatalogLayer(SharedUsageOffer<ManagedRasterLevels> rasterLevels, MapViewerManager main, string name, SharedUsageOffer<RasterCatalogCache> catalogCache, bool useSubNodes) : base(rasterLevels, main, name)
        {
            catalogCacheUsage = catalogCache.Take();

            CatalogBandCount = rasterLevels.Resource.FullRasterInfo.BandCount;
            catalogPixelType = rasterLevels.Resource.FullRasterInfo.PixelType;

            propbag["FilePath"].Browsable = false;
            propbag["BackGroundValue"].Browsable = false;
            propbag["BackGroundTolerance"].Browsable = false;

            this.useSubNodes = useSubNodes;

            if (this.useSubNodes)
            {
                SubNodes.Add(new LoadingItemsLabelNode(Main));
            }
        }

        protected override void setBackGroundValue(double newValue)
        {
            //backgroundValue is managed by catalog layer. Can not be set!
        }

        protected override void CheckIfDirectWmsIsPossible()
        {
            //directWmsRequestPossible is always false.
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // Ignores nodeStates; without active items found at the last load the layer reports an
            // empty extent.
            if (tilesActive)
            {
                return ProjectedLevels.FullRasterInfo.Extent;
            }
            else
                return Extent.Empty;
        }

        public IEnumerable<IManagedRasterLevelsItem> GetRasters(ILayerCheckStateProvider layerNodeStates)
        {
            // Three cases: without sub nodes, this layer (if tiles are active) and then every
            // active item; with sub nodes and a null provider or an expanded node, only the items;
            // with sub nodes and a collapsed node, only this layer when tiles are active.
            if (!useSubNodes || layerNodeStates == null || layerNodeStates.IsExpanded(this))
            {
                if (!useSubNodes && tilesActive)
                {
                    yield return this;
                }

                foreach (var item in activeRasterCatalogItems)
                {
                    yield return item;
                }
            }
            else if (tilesActive)
            {
                yield return this;
            }
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            // Children are queried only when sub nodes are used and the node is fully checked and
            // expanded; otherwise RasterLayer treats the whole mosaic as one layer.
            if (useSubNodes && nodeStates != null && nodeStates.IsFullyChecked(this) && nodeStates.IsExpanded(this))
            {
                foreach (var subnode in SubNodes)
                {
                    subnode.GetLayers(nodeStates, mapInfo, pos, layers);
                }
            }
            else
            {
                base.GetLayers(nodeStates, mapInfo, pos, layers);
            }
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            // Nothing is reported unless background layers are requested.
            if (includeBgLayers)
            {
                if (useSubNodes && nodeStates != null && nodeStates.IsFullyChecked(this) && nodeStates.IsExpanded(this))
                {
                    foreach (var subnode in SubNodes)
                    {
                        subnode.GetLayers(nodeStates, mapInfo, extent, includeBgLayers, layers);
                    }
                }
                else
                {
                    base.GetLayers(nodeStates, mapInfo, extent, includeBgLayers, layers);
                }
            }
        }

        public override BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            // The first child in SubNodes order that reports a hit wins; if none does, the result
            // is null even where the mosaic itself covers the point.
            if (useSubNodes && nodeStates != null && nodeStates.IsFullyChecked(this) && nodeStates.IsExpanded(this))
            {
                foreach (var subnode in SubNodes)
                {
                    var result = subnode.GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);
                    if (result != null)
                    {
                        return result;
                    }
                }

                featureInfo = null;
                return null;
            }
            else
            {
                return base.GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            // Nothing is drawn, children included, without a state provider or when the node is
            // not fully checked.
            if (nodeStates != null && nodeStates.IsFullyChecked(this))
            {
                if (isSelected)
                {
                    if (!useSubNodes || nodeStates.IsExpanded(this))
                    {
                        // The selection extent is computed once, and only outlines whose bounding
                        // extent intersects it are drawn.
                        var selectionExtent = SelectionSymbology.GetAdjustedExtent(renderer.CacheInstance, mapInfo, 1f, symbolMode: false);
                        foreach (var rrrItem in activeRasterCatalogItems)
                        {
                            var vectorpolygon = rrrItem.ProjectedExtentPolygon;
                            if (vectorpolygon != null)
                            {
                                var vectorpolygonBase = vectorpolygon.Extent;
                                if (Extent.Intersects(ref selectionExtent, ref vectorpolygonBase))
                                    renderer.DrawGeometry(vectorpolygon, mapInfo, SelectionSymbology);
                            }

                            var vectorpolygon2 = rrrItem.RasterItem.ClipPolygon;

                            if (vectorpolygon2 != null)
                            {
                                var vectorpolygon2Base = vectorpolygon2.Extent;
                                if (Extent.Intersects(ref selectionExtent, ref vectorpolygon2Base))
                                    renderer.DrawGeometry(vectorpolygon2, mapInfo, SelectionSymbology);
                            }
                        }
                    }
                    else
                    {
                        base.DrawSelections(nodeStates, mapInfo, renderer);
                    }
                }

                // Children draw their own selections in reverse order whether or not this layer is
                // selected.
                foreach (var child in SubNodesReversed)
                {
                    child.DrawSelections(nodeStates, mapInfo, renderer);
                }
            }
        }

        #region UndoRedo
        public override bool RemoveLayerCanBeUndone
        {
            get
            {
                return false; //Catalog item remove unterstützend undo -> zu komplex als Zustand zu sichern.
            }
        }
        #endregion

        #region LayerDuplicate
        public override bool CanDuplicateLayer
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region LayerTransformation
        public override bool AllowCustomTransform
        {
            get
            {
                return false;
            }
        }
        #endregion

        public override bool AllowReloadData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Base removal runs first; the null-conditional dispose and clearing mean a repeated call
        /// finds nothing to release.
        /// </summary>
        public override void RemoveLayerInternal()
        {
            base.RemoveLayerInternal();

            catalogCacheUsage?.Dispose();
            catalogCacheUsage = null;
        }

        protected override void OnAddingToTree()
        {
            // When re-added after having been expanded, the item nodes are rebuilt before the
            // layer joins the tree.
            if (wasExpandedOnce)
            {
                ReCreateItemNodes();
            }

            Main.HiddenRootLayer.GetTreeModelEvents().NodesInserted += SubNodesInserted;

            baseOnAddingToTree();
        }

        protected override void OnAddedToTree()
        {
            baseOnAddedToTree();

            // Any levels built before the layer joined the tree are released, so later loads use
            // its current state.
            ItemsChanged();
        }

        private bool wasExpandedOnce;
        /// <summary>
        /// Item nodes are created on the first expansion only; the selection refresh follows
        /// because DrawSelections outlines items only while expanded when sub nodes are used.
        /// </summary>
        public override void OnNodeExpanded()
        {
            base.OnNodeExpanded();
            if (!wasExpandedOnce)
            {
                wasExpandedOnce = true;
                ReCreateItemNodes();
            }

            Main.RefreshMaps(MapRefresh.Selection);
        }

        public override void OnNodeCollapsed()
        {
            base.OnNodeCollapsed();

            Main.RefreshMaps(MapRefresh.Selection);
        }

        /// <summary>
        /// Empty override: sort requests leave this layer's children in their current order.
        /// </summary>
        public override void SortLayers(IComparer<BaseLayer> comparer, bool recursive, LayerDragDropOperation undoOp)
        {
        }

        /// <summary>
        /// Called after item check changes, resample type changes and pyramid offset changes;
        /// levels are released only if some exist, and DEM users are told when the layer serves as
        /// a DEM.
        /// </summary>
        public void ItemsChanged()
        {
            if (_rasterLevelsUsage != null)
            {
                resetRasterLevels();
            }

            disposeResources();

            if (UseAsDem)
            {
                Main.DemsChanged(this);
            }
        }

        #region Loading 

        private void resetRasterLevels()
        {
            // Teardown runs under Main's lock; failures are logged rather than thrown, and the
            // lock is always released.
            Main.EnterLock();
            try
            {
                resetProjectedLevels();

                if (_rasterLevelsUsage != null)
                {
                    _rasterLevelsUsage.Dispose();
                    _rasterLevelsUsage = null;
                }

                RemoveLayerCache();
            }
            catch (Exception exp)
            {
                GlobalLog.LogError(exp);
            }
            finally
            {
                Main.ExitLock();
            }
        }


        protected override void LoadRasterLevels()
        {
            Main.EnterLock();
            try
            {
                // Already loaded: returning inside the try still releases the lock, but skips
                // OnRasterLevelsLoaded below.
                if (_rasterLevels != null) return;


                using (ProcessInfo.Create(out var info, ResLibViewerStrings.Gathering_Catalog_Info))
                {
                    using (info.Pbc?.Create(ResLibViewerStrings.Gathering_Catalog_Info))
                    {
                        resetProjectedLevels();
                        // Set before building, because CreateMosaic hands the cache's
                        // OnTheFlyResampleType to ManagedRasterLevels.Create.
                        catalogCacheUsage.Resource.OnTheFlyResampleType = currentProjectedResampleType;

                        ISpatRef spatRef = Main.SpatialReference;
                        // getActiveItems may replace spatRef with the items' common spatial
                        // reference.
                        List<VirtualRasterItem> items = getActiveItems(ref spatRef);
                        tilesActive = items.Count > 0;

                        // With no spatial reference one mosaic serves both roles; when it equals
                        // the map's or cannot be transformed the same shared levels are reused;
                        // otherwise transforms are set up and a second mosaic is built directly in
                        // the map's spatial reference without overrides.
                        if (spatRef != null)
                        {
                            _rasterLevelsUsage = SharedRasterLevelsPool.Default.MakeShared(CreateMosaic(catalogCacheUsage.OfferShare(), items, spatRef, cellsizeOverride, anchorOverride, CatalogBandCount, catalogPixelType, featheringPixels));

                            if (spatRef.IsEqualOrCannotTransform(Main.SpatialReference))
                            {
                                _projectedLevelsUsage = _rasterLevelsUsage;
                            }
                            else
                            {
                                fwTransform = spatRef.GetReprojectionTransform(Main.SpatialReference);
                                bwTransform = Main.SpatialReference.GetReprojectionTransform(spatRef);

                                _projectedLevelsUsage = SharedRasterLevelsPool.Default.MakeShared(CreateMosaic(catalogCacheUsage.OfferShare(), items, Main.SpatialReference, null, null, CatalogBandCount, catalogPixelType, featheringPixels));
                            }
                        }
                        else
                        {
                            _rasterLevelsUsage = _projectedLevelsUsage = SharedRasterLevelsPool.Default.MakeShared(CreateMosaic(catalogCacheUsage.OfferShare(), items, null, cellsizeOverride, anchorOverride, CatalogBandCount, catalogPixelType, featheringPixels));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // On failure the projected levels are reset and pointed at whatever raster levels
                // exist, possibly none.
                GlobalLog.LogError(exp);
                resetProjectedLevels();
                _projectedLevelsUsage = _rasterLevelsUsage;
            }
            finally
            {
                Main.ExitLock();
            }

            // Sub layers and the properties form are updated on the form's UI thread through
            // BeginInvoke when called from another thread, otherwise directly.
            if (Main.Form != null && Main.Form.InvokeRequired)
            {
                Main.Form.BeginInvoke(OnRasterLevelsLoaded);
            }
            else
            {
                OnRasterLevelsLoaded();
            }
        }

        private void OnRasterLevelsLoaded()
        {
            ReCreateSubLayers();
            Main.RefreshSelectedLayersPropertiesForm();
        }

        private List<VirtualRasterItem> getActiveItems(ref ISpatRef suggestedSpatRef)
        {
            // Example: map in A, all items in B, no overrides gives B; with a cell size override
            // the caller keeps A, unless none was suggested.
            bool equalSpatRefForAllItems = !this.cellsizeOverride.HasValue && !this.anchorOverride.HasValue;

            ISpatRef collectedSpatRef = null;

            List<VirtualRasterItem> items = new List<VirtualRasterItem>();
            if (rasterCatalogItems != null)
            {
                foreach (var item in activeRasterCatalogItems)
                {
                    try
                    {
                        // An item whose adjustments or raster info fail is logged, reported by
                        // message and left out of the mosaic.
                        item.SetValueAdjustments();

                        if (collectedSpatRef == null)
                        {
                            collectedSpatRef = item.RasterInfo.SpatRef;
                        }
                        else if (!collectedSpatRef.IsEqualOrCannotTransform(item.RasterInfo.SpatRef))
                        {
                            equalSpatRefForAllItems = false;
                        }

                        items.Add(item.RasterItem);
                    }
                    catch (Exception exp)
                    {
                        GlobalLog.LogWarning(exp);
                        Main.ShowMessage(item.FilePath + ": " + exp.Message, 5000);
                    }
                }

                if (collectedSpatRef != null)
                {
                    if (equalSpatRefForAllItems || suggestedSpatRef == null)
                    {
                        suggestedSpatRef = collectedSpatRef;
                    }
                }
            }

            return items;
        }
        #endregion

        #region Parameterän
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            Main.SuspendDrawing();
            try
            {
                base.PropValueEdited(spec);

                if (UseAsDem && spec != null)
                {
                    // For DEM layers, edits in the Catalog or Geometry category also refresh the
                    // height buffer.
                    if (spec.CategoryKey == PropBag.APropSpec.ToCategoryKey(CategoryKeyCatalog) || spec.CategoryKey == PropBag.APropSpec.ToCategoryKey("Geometry"))
                    {
                        RefreshMapsIfNeeded(MapRefresh.HeightBuffer);
                    }
                }
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
        #endregion

        protected static ManagedRasterLevels CreateMosaic(SharedUsageOffer<RasterCatalogCache> catalogCache, List<VirtualRasterItem> items, ISpatRef spatRef, double? cellsizeOverride, double? anchorOverride, int catalogBandCount, RasterPixelType catalogPixelType, int featheringPixels)
        {
            List<VirtualRasterItem> outItems;
            // GetMosaicInformation supplies a grid covering all items, using the catalog's no-data
            // value.
            RasterInformation info = RasterCreator.GetMosaicInformation(items, catalogBandCount, catalogPixelType, catalogCache.Resource.CatalogNoDataValue, spatRef, out outItems, true);

            if (cellsizeOverride.HasValue || anchorOverride.HasValue)
            {
                var cellsize = info.CellSize;
                // Both cell dimensions are built from the single override value.
                if (cellsizeOverride.HasValue) cellsize = new DVector2(cellsizeOverride.Value);

                var ext = info.Extent;

                // Only the origin is snapped to the anchor; the extent's size is then divided by
                // the cell size.
                if (anchorOverride.HasValue)
                    ext.Min = RasterHelpers.GetSnappedOrigin(ext.Min, cellsize, new DVector2(anchorOverride.Value));

                // Rounding up covers partial cells, e.g. a width of 1000 with cell size 3 gives
                // 334 columns.
                var xSize = (int)Math.Ceiling(ext.Width / cellsize.X);
                var ySize = (int)Math.Ceiling(ext.Height / cellsize.Y);

                info = new RasterInformation(xSize, ySize, info.PixelType, info.NullableNoDataValue, info.BandCount, ext.Min, cellsize, info.SpatRef);
            }

            outItems.Reverse();

            // The second argument to Create is true only when at least one item remains.
            return ManagedRasterLevels.Create(MosaicRasterReader.CreateMosaicRasterReader("RasterCatalog", info, catalogCache, outItems, null, "RasterCatalog", featheringPixels, true), outItems.Count > 0, catalogCache.Resource.OnTheFlyResampleType, null);
        }

        protected override void setUseDynamicPyramidLevelOffset()
        {
            // A change of the dynamic pyramid offset is applied by releasing the levels through
            // ItemsChanged.
            ItemsChanged();
        }

        protected override void setCurrentProjectedResampleType()
        {
            base.setCurrentProjectedResampleType();

            var rt = projectedResampleType;
            // The Direct renderer forces nearest-neighbour resampling; ItemsChanged then releases
            // the levels so the next load passes the new type to the cache.
            if (this.RendererType == QUARONEX.LibGo.Drawing.Raster.Helpers.RendererType.Direct)
                rt = ResamplingTypes.NearestNeighbor;
            currentProjectedResampleType = rt;

            ItemsChanged();
        }
    }
}
