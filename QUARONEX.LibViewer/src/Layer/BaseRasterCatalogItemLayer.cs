/*
 * Shows one RasterCatalogItem as its own node in the viewer's layer tree. Its map extent, point
 * and extent hit tests and selection outlines all come from the item's projected extent polygon.
 * The node's check box is bound to the item's IsActive flag, and a real change tells the owning
 * catalog layer to rebuild through ItemsChanged. The icon, selection symbology and draw phases are
 * borrowed from that catalog layer, and renaming, removal, undo and XML export are turned off.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using System;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public abstract class BaseRasterCatalogItemLayer : BaseLayer
    {
        /// <summary>
        /// The catalog entry behind this node; its CatalogLayer supplies the icon, the selection
        /// symbology and the draw phases used below.
        /// </summary>
        public readonly RasterCatalogItem RasterCatalogItem;

        /// <summary>
        /// rasterCatalogItem must be non-null, because its Name is read in the base-constructor
        /// call before the body runs; the icon is set at once so the node shows the catalog layer's
        /// icon from creation.
        /// </summary>
        protected BaseRasterCatalogItemLayer(MapViewerManager main, RasterCatalogItem rasterCatalogItem) : base(main, rasterCatalogItem.Name, false)
        {
            RasterCatalogItem = rasterCatalogItem;

            UpdateIcon();
        }

        #region Main
        /// <summary>
        /// Assigns the catalog layer's icon as it is at call time, so it must be called again if
        /// that icon is replaced later.
        /// </summary>
        public void UpdateIcon()
        {
            NodeIcon = RasterCatalogItem.CatalogLayer.NodeIcon;
        }
        #endregion

        public override QUARONEX.LibGo.Vector.Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // A null state provider counts as fully checked, so callers without tree state get the
            // item's full projected extent; an unchecked or partly checked node gives
            // Extent.Empty.
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                return RasterCatalogItem.ProjectedExtent;
            }
            else
            {
                return Extent.Empty;
            }
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            // Point picking ignores nodeStates and uses a plain inside test on the extent polygon;
            // an item without a polygon is never picked.
            var geom = RasterCatalogItem.ProjectedExtentPolygon;

            if (geom != null && geom.IsInsideSimple(pos))
            {
                layers.Add(this);
            }
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            // Catalog items are only reported for extent queries that include background layers.
            if (includeBgLayers)
            {
                var geom = RasterCatalogItem.ProjectedExtentPolygon;
                if (geom != null && geom.HitTest(extent))
                {
                    layers.Add(this);
                }
            }
        }

        public override BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            featureInfo = null;

            var geom = RasterCatalogItem.ProjectedExtentPolygon;
            // The snap tolerance is converted from pixels by multiplying with mapInfo.MinCellSize,
            // e.g. 5 pixels at a cell size of 0.5 gives 2.5 in the cell size's units.
            if (geom != null && geom.HitTest(pos, Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize))
            {
                return this;
            }

            return null;
        }

        protected override MapRefresh OnLayerSelectionChanged()
        {
            // Selecting the item only changes the selection overlay, so only that phase is
            // refreshed.
            return MapRefresh.Selection;
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            // Exceptions while drawing are handed to OnDrawException rather than thrown to the
            // caller.
            try
            {
                if (isSelected)
                {
                    var vectorpolygon = RasterCatalogItem.ProjectedExtentPolygon;
                    if (vectorpolygon != null)
                        renderer.DrawGeometry(vectorpolygon, mapInfo, RasterCatalogItem.CatalogLayer.SelectionSymbology);

                    // Besides the extent outline, the raster item's clip polygon is outlined when
                    // one is set.
                    var vectorpolygon2 = RasterCatalogItem.RasterItem.ClipPolygon;

                    if (vectorpolygon2 != null)
                        renderer.DrawGeometry(vectorpolygon2, mapInfo, RasterCatalogItem.CatalogLayer.SelectionSymbology);
                }
            }
            catch (Exception exp)
            {
                OnDrawException(exp);
            }
        }

        #region Resource Sharing

        public override MapRefresh UsedDrawPhases
        {
            get
            {
                // Both draw-phase properties report the catalog layer's UsedDrawPhasesEx, so an
                // item asks for the same phases as its catalog.
                return RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx; //Demand during rendering
            }
        }

        public override MapRefresh UsedDrawPhasesEx
        {
            get
            {
                return RasterCatalogItem.CatalogLayer.UsedDrawPhasesEx;   //Demand mode
            }
        }
        #endregion

        #region TreeView
        /// <summary>
        /// Check state lives on the catalog item itself, not in per-view node state.
        /// </summary>
        public sealed override bool UseCentralCheckState
        {
            get
            {
                return true;
            }
        }

        public sealed override System.Windows.Forms.CheckState CentralCheckState
        {
            get
            {
                return RasterCatalogItem.IsActive ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            }
            set
            {
                // Any value other than Checked, including Indeterminate, makes the item inactive.
                bool newActive = value == System.Windows.Forms.CheckState.Checked;

                // The catalog layer is only notified on a real change; setting the current state
                // again does nothing.
                if (RasterCatalogItem.IsActive != newActive)
                {
                    RasterCatalogItem.IsActive = newActive;

                    RasterCatalogItem.CatalogLayer.ItemsChanged();
                }
            }
        }

        public sealed override bool UseCheckBox
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Import/Export
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID)
        {
            return null;
        }
        #endregion

        #region Deconstruct

        public override PackCapabilities PackCapabilities
        {
            get
            {
                return default;
            }
        }

        #endregion

        #region Node Editing

        /// <summary>
        /// Label editing, node removal and undo of adding or removing are all disabled for item
        /// nodes.
        /// </summary>
        public override bool IsNodeLabelEditAllowed
        {
            get
            {
                return false;
            }
        }

        public override bool IsNodeRemoveAllowed
        {
            get
            {
                return false;
            }
        }
        public override void OnRemoveLayerRequest(Object sender, EventArgs args)
        {
        }

        public override bool RemoveLayerCanBeUndone
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region UndoRedo
        public override bool AddLayerCanBeUndone
        {
            get
            {
                return false;
            }
        }
        #endregion

        public override void OnSpatRefChanged()
        {
            //Nothing to do here
        }
    }
}
