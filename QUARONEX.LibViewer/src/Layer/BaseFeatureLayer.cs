/*
 * Defines the shared behaviour of vector feature layers in the map viewer. It maps a geometry type
 * to a symbology category, builds the layer's right-click menu, and sends menu clicks to
 * selection, attribute-table, reload and property or symbology transfer operations. Subclasses
 * supply features, columns, selection counts and selectability through abstract members, and can
 * add menu entries through four empty hooks that run at fixed points while the menu is built.
 * Copying properties or symbology between layers writes the source layer to an XML node and
 * imports that node into the target, collecting errors in an ImportErrorLogger that reports them
 * once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.UITypeEditors;

namespace QUARONEX.LibViewer.Layer
{
    public abstract class BaseFeatureLayer : DataLayer, IFeatureLayerColumns, IReloadData
    {
        #region Class Data

        /// <summary>
        /// Set once in the constructor from ShapeType. The apply-to actions use it to choose target
        /// layers, so only layers with the same category receive copied settings.
        /// </summary>
        public readonly SymbologyPropertyType symbPropType;
        /// <summary>
        /// Starts as an empty Symbology in the constructor; being readonly, the reference stays the
        /// same for the layer's lifetime.
        /// </summary>
        public readonly Symbology Symbology;

        #endregion

        #region Public Interface

        /// <summary>
        /// The new modifier hides a base member of the same name. Single and multi variants share a
        /// category, for example both MultiPolygon and SinglePolygon give Polygon, None gives Null,
        /// and any other value falls to Unknown.
        /// </summary>
        public static new SymbologyPropertyType GetSymbologyPropertyType(GeometryType geometryType)
        {
            switch (geometryType)
            {
                case GeometryType.MultiPoint:
                case GeometryType.Point:
                    return SymbologyPropertyType.Point;

                case GeometryType.MultiPolygon:
                case GeometryType.SinglePolygon:
                    return SymbologyPropertyType.Polygon;

                case GeometryType.Polyline:
                case GeometryType.Line:
                    return SymbologyPropertyType.LineString;

                case GeometryType.None:
                    return SymbologyPropertyType.Null;

                default:
                    return SymbologyPropertyType.Unknown;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// ShapeType must be assigned before symbPropType, which is derived from it. When the
        /// LoadDeactivated setting is on, the new layer's node is unchecked in every map control
        /// the manager holds.
        /// </summary>
        protected BaseFeatureLayer(MapViewerManager main, string name, GeometryType shapeType) : base(main, name, true)
        {
            ShapeType = shapeType;
            symbPropType = GetSymbologyPropertyType(ShapeType);
            Symbology = new Symbology();
            if (Main.OtherSettings.LoadDeactivated)
            {
                foreach (var mapControl in Main.MapControls)
                {
                    mapControl.LayerNodeStates.SetChecked(this, false);
                }
            }
        }

        #endregion

        #region Properties

        public GeometryType ShapeType { get; }
        /// <summary>
        /// Layers without geometry show no checkbox in the layer tree.
        /// </summary>
        public override bool UseCheckBox => ShapeType != GeometryType.None;

        #endregion

        #region Actions

        /// <summary>
        /// Has the event-handler signature so it can be passed straight to a menu item as its click
        /// callback; it forwards to the virtual ReloadData.
        /// </summary>
        protected void OnReloadData(object sender, EventArgs e)
        {
            ReloadData();
        }

        #endregion

        #region Actions

        /// <summary>
        /// The base version only logs an error with a stack trace. The Reload Data menu entry is
        /// added only when AllowReloadData is true.
        /// </summary>
        public virtual void ReloadData()
        {
            GlobalLog.LogError(LoggingStackTrace.Create(), "ReloadData is not supported.");
        }

        /// <summary>
        /// The base version only logs an error; it is reached from the Open Attribute Table menu
        /// entry, which appears only when HasAttributeTable is true.
        /// </summary>
        public virtual void ShowAttributeTable()
        {
            GlobalLog.LogError(LoggingStackTrace.Create(), "ShowAttributeTable is not supported.");
        }

        /// <summary>
        /// The base version only logs an error; it is reached from the close entry, which appears
        /// only when an attribute table is reported open.
        /// </summary>
        public virtual void HideAttributeTable()
        {
            GlobalLog.LogError(LoggingStackTrace.Create(), "HideAttributeTable is not supported.");
        }

        #endregion

        #region IFeatureLayerColumns

        public abstract bool AllowReloadData { get; }
        public abstract bool HasAttributeTable { get; }
        public abstract bool HasOpenAttributeTable { get; }
        public abstract IEnumerable<string> ColumnNames { get; }
        /// <summary>
        /// Sealed, so subclasses report their selection size only through SelectedFeaturesCount,
        /// and the value is never null for feature layers.
        /// </summary>
        public sealed override int? SelectionCount => SelectedFeaturesCount;

        public abstract int SelectedFeaturesCount { get; }
        public abstract void SelectAll();
        public abstract void InvertSelection();
        public abstract IEnumerable<IFeatureColumn> BaseColumns { get; }
        public abstract IEnumerable<IFeature> BaseEnumerateFeatures { get; }
        public abstract IEnumerable<IFeature> BaseEnumerateSelectedFeatures { get; }
        public abstract IEnumerable<IFeatureKey> BaseEnumerateAllSelectedFeatureKeys { get; }
        /// <summary>
        /// The make-selectable menu actions call this on every feature layer in the manager,
        /// including this one.
        /// </summary>
        protected abstract void SetFeatureSelectable(bool selectable);

        #endregion

        #region Apply Common Properties

        /// <summary>
        /// Exports the other layer's symbology as an XML node and imports it into this layer. An
        /// exception is caught into the same logger, and GlobalLogErrorIfAny runs in every case, so
        /// import errors and a thrown exception are reported together in one place.
        /// </summary>
        public void ApplySymbologyFrom(BaseFeatureLayer otherFeatureLayer)
        {
            var logger = new ImportErrorLogger();
            try
            {
                var xmlExportImportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                ImportLayerPropertiesFromXml(xmlExportImportSettings, otherFeatureLayer.CreateSymbologyXmlNode(), logger);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }

            logger.GlobalLogErrorIfAny(null);
        }

        /// <summary>
        /// Uses two separate settings objects, one passed to the export of the source layer's
        /// properties and one to the import into this layer, so the two steps do not share a
        /// settings instance.
        /// </summary>
        public void ApplyPropertiesFrom(BaseFeatureLayer otherFeatureLayer)
        {
            var logger = new ImportErrorLogger();
            try
            {
                var xmlExportImportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                var xmlExportImportSettings2 = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                ImportLayerPropertiesFromXml(xmlExportImportSettings2, otherFeatureLayer.CreatePropertiesXmlNode(xmlExportImportSettings), logger);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }

            logger.GlobalLogErrorIfAny(null);
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Entries are added in a fixed order: default items, attribute table, export hook,
        /// selection submenu, loading hook, reload, duplicate, file and property transfer,
        /// additional hook, then Properties last. Most editing entries appear only when the AddData
        /// extension is enabled. Clear Selection appears only when at least one feature is
        /// selected.
        /// </summary>
        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            var menu = createDefaultContextMenu(mapControl);
            if (HasAttributeTable)
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Open_Attribute_Table, ResLibViewerImages.table, OnAttributeTable);
                if (HasOpenAttributeTable)
                {
                    menu.Items.Add(ResLibViewerStrings.CloseAttributeTable, null, OnCloseAttributeTable);
                }
            }
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                CreateExportContextMenuItems(menu, mapControl);
            }

            menu.Items.Add(new ToolStripSeparator());
            var selectItem = new ToolStripMenuItem(ResLibViewerStrings.Selection, ResLibViewerImages.SelectFeature);
            menu.Items.Add(selectItem);
            selectItem.DropDownItems.Add(ResLibViewerStrings.Select_All_Features, ResLibViewerImages.SelectFeature, OnSelectAllFeatures);
            if (SelectedFeaturesCount > 0)
            {
                selectItem.DropDownItems.Add(ResLibViewerStrings.ClearSelection, ResLibViewerImages.UnselectFeatures, OnClearSelection);
            }
            selectItem.DropDownItems.Add(ResLibViewerStrings.Clear_Selection_of_Other_Layers, null, OnClearSelectionOfOtherLayers);
            selectItem.DropDownItems.Add(new ToolStripSeparator());
            selectItem.DropDownItems.Add(ResLibViewerStrings.Invert_Selection, null, OnInvertSelection);

            CreateSelectionContextMenuItems(menu, mapControl, selectItem);

            // True when at least one feature layer other than this one exists, so the
            // only-selectable choices are offered only when more than one layer could be chosen.
            if (Main.BaseFeatureLayers.Any(f => !ReferenceEquals(f, this)) &&
                Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                // multiple layers
                selectItem.DropDownItems.Add(new ToolStripSeparator());
                selectItem.DropDownItems.Add(ResLibViewerStrings.Make_this_the_only_selectable_FeatureLayer, null, OnMakeThisTheOnlySelectable);
                selectItem.DropDownItems.Add(ResLibViewerStrings.Make_all_FeatureLayers_selectable, null, OnMakeAllSelectable);
            }

            CreateLoadingContextMenuItems(menu, mapControl);

            if (AllowReloadData)
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Reload_Data, ResLibViewerImages.refresh, OnReloadData);
            }

            // Duplicating needs geometry, the layer's own CanDuplicateLayer permission and the
            // AddData extension.
            if (ShapeType != GeometryType.None && CanDuplicateLayer && 
                Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Duplicate_Layer, null, OnDuplicateLayer);
            }

            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                // save
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Save_Layer_File, null, OnExportLayerFile);

                // properties
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Export_Properties, null, OnExportProperties);
                menu.Items.Add(ResLibViewerStrings.Import_Properties, null, OnImportProperties);
                menu.Items.Add(ResLibViewerStrings.Apply_Properties_to, null, OnApplyPropertiesTo);

                // symbology
                if (ShapeType != GeometryType.None)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Export_Symbology, null, OnExportSymbology);
                    menu.Items.Add(ResLibViewerStrings.Import_Symbology, null, OnImportSymbology);
                    menu.Items.Add(ResLibViewerStrings.Apply_Symbology_to, null, OnApplySymbologyTo);
                }
            }

            CreateAdditionalContextMenuItems(menu, mapControl);

            // properties
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnLayerProperties);

            return menu;
        }

        /// <summary>
        /// Empty by default; entries added here appear after the attribute-table items and before
        /// the selection submenu.
        /// </summary>
        protected virtual void CreateExportContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
        }

        /// <summary>
        /// Called after the built-in selection entries, so added items follow Invert Selection in
        /// the submenu.
        /// </summary>
        protected virtual void CreateSelectionContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl, ToolStripMenuItem selectionItem)
        {
        }

        /// <summary>
        /// Entries added here appear before the Reload Data item.
        /// </summary>
        protected virtual void CreateLoadingContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
        }

        /// <summary>
        /// Entries added here appear just above the final Properties item.
        /// </summary>
        protected virtual void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
        }

        #endregion

        #region Context Menu Actions

        private void OnAttributeTable(object sender, EventArgs e)
        {
            ShowAttributeTable();
        }

        private void OnCloseAttributeTable(object sender, EventArgs e)
        {
            HideAttributeTable();
        }

        private void OnDuplicateLayer(object sender, EventArgs e)
        {
            DuplicateLayer();
        }

        /// <summary>
        /// Drawing is suspended while every other layer clears its selection and is resumed in
        /// finally, so a failing clear cannot leave drawing suspended.
        /// </summary>
        private void OnClearSelectionOfOtherLayers(object sender, EventArgs e)
        {
            Main.SuspendDrawing();
            try
            {
                foreach (var f in Main.BaseFeatureLayers)
                {
                    if (!ReferenceEquals(f, this))
                    {
                        f.ClearFeatureSelection();
                    }
                }
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }

        private void OnClearSelection(object sender, EventArgs e)
        {
            ClearFeatureSelection();
        }

        private void OnInvertSelection(object sender, EventArgs e)
        {
            InvertSelection();
        }

        private void OnSelectAllFeatures(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Includes this layer, so after this runs every feature layer accepts selection.
        /// </summary>
        private void OnMakeAllSelectable(object sender, EventArgs e)
        {
            foreach (var f in Main.BaseFeatureLayers)
            {
                f.SetFeatureSelectable(true);
            }
        }

        /// <summary>
        /// Sets this layer selectable and every other feature layer unselectable in a single pass.
        /// </summary>
        private void OnMakeThisTheOnlySelectable(object sender, EventArgs e)
        {
            foreach (var f in Main.BaseFeatureLayers)
            {
                f.SetFeatureSelectable(ReferenceEquals(f, this));
            }
        }

        /// <summary>
        /// Targets every other feature layer whose symbology category matches this one's. For
        /// example, a Point layer's properties also reach MultiPoint layers, because both map to
        /// SymbologyPropertyType.Point. Separate settings are used for the export and the import
        /// step.
        /// </summary>
        protected virtual void OnApplyPropertiesTo(object sender, EventArgs e)
        {
            var logger = new ImportErrorLogger();
            try
            {
                var xmlExportImportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                var xmlExportImportSettings2 = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                ApplyPropertiesTo(new PredicateLayerClassifier(l => !ReferenceEquals(l, this) && l is BaseFeatureLayer f && f.symbPropType == symbPropType),
                                  CreatePropertiesXmlNode(xmlExportImportSettings), xmlExportImportSettings2, logger);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }

            logger.GlobalLogErrorIfAny(null);
        }

        /// <summary>
        /// Uses the same target filter as OnApplyPropertiesTo but sends only the symbology node.
        /// Errors are gathered and reported once after all targets are processed.
        /// </summary>
        private void OnApplySymbologyTo(object sender, EventArgs e)
        {
            var logger = new ImportErrorLogger();
            try
            {
                var xmlExportImportSettings = new LayerExportImportSettings(Main, new ExportImportSettings(null), true);
                ApplyPropertiesTo(new PredicateLayerClassifier(l => !ReferenceEquals(l, this) && l is BaseFeatureLayer f && f.symbPropType == symbPropType),
                                  CreateSymbologyXmlNode(), xmlExportImportSettings, logger);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }

            logger.GlobalLogErrorIfAny(null);
        }

        #endregion
    }
}
