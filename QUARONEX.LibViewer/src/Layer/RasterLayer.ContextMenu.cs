/*
 * Builds the right-click menu of a raster layer and carries out its entries. createContextMenu
 * decides each entry from the layer's state: projected levels, map extent, pyramid level, temp or
 * raw file, edit mode, sidecar files, and which application extensions are enabled. The handlers
 * it wires up save a virtual calculated raster, export or import the shared DEM settings with
 * undo, and create or open a value attribute table built from the histogram. Other handlers preset
 * a TMS cache download area, copy georeferencing to rasters of the same size under one undo group,
 * and open the histogram viewer. setLayerIcon composes the tree icon from the same raster info.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using IMapControl = QUARONEX.LibViewer.IMapControl;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace QUARONEX.LibViewer.Layer
{
    public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem, ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
    {
        /// <summary>
        /// Picks a base image (DEM when useAsDem, single-band when the full raster has one band,
        /// RGB otherwise), scales it onto a square bitmap and overlays an orange "R" when the full
        /// raster has RPC parameters. The result is wrapped in an ImageIconDrawer and assigned to
        /// NodeIcon.
        /// </summary>
        protected virtual void setLayerIcon()
        {
            // The bitmap is premultiplied ARGB and has the default icon size on both sides, so any
            // base image is stretched to fill it.
            var img = new Bitmap(LibGo.Drawing.Vector.Symbology.DefaultIconSize, LibGo.Drawing.Vector.Symbology.DefaultIconSize, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            using (var g = Graphics.FromImage(img))
            {
                // useAsDem is checked before the band count, so a one-band raster used as a DEM
                // gets the DEM image, not the single-band one.
                g.DrawImage(useAsDem ? ResLibViewerImages.DEM_RasterLayer : ( RasterLevels.FullRasterInfo.BandCount == 1 ? ResLibViewerImages.SingleBand_RasterLayer :  ResLibViewerImages.RGB_RasterLayer), 0, 0, img.Width, img.Height);
                if (RasterLevels.FullRasterInfo.RpcParameters != null) {  
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The letter is drawn at pixel offset 12,12 from the top-left corner of the
                    // icon.
                    g.DrawString("R", new Font("Arial", 8.25f), Brushes.DarkOrange, new PointF(12, 12));
                    g.Dispose();
                }
            }
            NodeIcon = new ImageIconDrawer(img, LibGo.Drawing.Vector.Symbology.GetDefaultIconSize());
        }

        /// <summary>
        /// Duplicating is refused while editMode is set; createContextMenu reads this to decide
        /// whether to add the Duplicate Layer entry.
        /// </summary>
        public override bool CanDuplicateLayer
        {
            get
            {
                return !editMode;
            }
        }

        /// <summary>
        /// Starts from the default menu and appends groups of entries, each group preceded by a
        /// separator. Zoom, export, georeferencing, reload, duplicate, TMS and statistics entries
        /// all need ProjectedLevels to be non-null. The symbology, histogram and attribute table
        /// entries are added regardless. The subclass hook runs last but one, and Properties is
        /// appended after it, so it stays the final entry.
        /// </summary>
        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            MapControl mapControl2;
            LibGo.Vector.Extent extent;

            LargeIconContextMenuStrip menu = createDefaultContextMenu(mapControl);
            if (ProjectedLevels != null)
            {
                extent = GetMapExtent();
                if (!extent.isEmpty)
                {
                    // The zoom entries need the concrete MapControl because they read
                    // MapInfo.CellSize; with any other IMapControl implementation none of them is
                    // added.
                    mapControl2 = mapControl as MapControl;
                    if (mapControl2 != null)
                    {
                        menu.Items.Add(new ToolStripSeparator());
                        menu.Items.Add(ResLibViewerStrings.Zoom_to_actual_Pixels_Full_Raster, ResLibViewerImages.zoom_1to1, (object s, EventArgs e) =>
                        {
                            OnZoomToActualPixels(mapControl2);
                        });

                        // The suggested level comes from the map's current cell size in X plus the
                        // bias and minUsedLevel; the current-level entry is only offered when that
                        // level is not 0, and its label shows the level number.
                        var level = ProjectedLevels.GetSuggestedLevel(mapControl2.MapInfo.CellSize.X, pyramidLevelBiasValue, minUsedLevel);
                        if (level != 0)
                            menu.Items.Add(String.Format(ResLibViewerStrings.Zoom_to_actual_Pixels_Current_Level, level), ResLibViewerImages.zoom_pyramid, (object s, EventArgs e) =>
                            {
                                OnZoomToActualPixelsCurrentLevel(mapControl2);
                            }).Enabled = pyramidLevelBias != PyramidLevelBias.High;

                        // Hidden when minUsedLevel already equals ProjectedLevels.MaxLevel; like
                        // the entry above, it is disabled under a High bias.
                        if (minUsedLevel != ProjectedLevels.MaxLevel)
                            menu.Items.Add(ResLibViewerStrings.ZoomToSpecifiedPyramidLevel, ResLibViewerImages.zoom_specific, (object s, EventArgs e) =>
                            {
                                OnZoomToSpecifiedLevel(mapControl2);
                            }).Enabled = pyramidLevelBias != PyramidLevelBias.High;
                    }
                }
                // The export group needs the DataExport extension and a non-empty extent, which is
                // fetched again here because the zoom block may have been skipped.
                if (Main.AppConfig.IsExtensionEnabled("DataExport"))
                {
                    extent = GetMapExtent();
                    if (!extent.isEmpty)
                    {
                        menu.Items.Add(new ToolStripSeparator());
                        // A temp raster only changes the label; both labels use the same
                        // OnExportRaster handler.
                        if(RasterLevels.IsTempRaster)
                        {
                            menu.Items.Add(ResLibViewerStrings.Save_Temp_Raster_to, ResLibViewerImages.layer_export, OnExportRaster);
                        } else
                        {
                            menu.Items.Add(ResLibViewerStrings.Export_Raster, ResLibViewerImages.layer_export, OnExportRaster);
                        }
                        
                        // The VCRF entry appears only when the data source is a virtual calculated
                        // raster connection, since OnSaveVCRF rebuilds the calculator from
                        // dataSource.
                        if (VirtualCalculatedRasterReaderProvider.IsVCRFConnection(dataSource))
                        {
                            menu.Items.Add(ResLibViewerStrings.SaveAsVCRFFile, ResLibViewerImages.file, OnSaveVCRF);
                        }
                    }
                }
                // Georeferencing needs AllowCustomTransform and the AddData extension. Applying it
                // to other layers also needs this layer to hold a customTransformation, and
                // overriding the spatial reference also needs AllowReloadData.
                if (AllowCustomTransform && Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.GeoReferencing, ResLibViewerImages.georectify, OnGeoReferencing);
                    if (customTransformation != null)
                    {
                        menu.Items.Add(ResLibViewerStrings.Apply_GeoReferencing_to_other_Layer, null, OnApplyGeoReferencing);
                    }
                    if (AllowReloadData)
                    {
                        menu.Items.Add(new ToolStripSeparator());
                        menu.Items.Add(ResLibViewerStrings.Override_Spatial_Reference, null, OnOverrideSpatialReference);
                    }
                }
                if (AllowReloadData && Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Reload_Data, ResLibViewerImages.refresh, OnReloadData);
                }
                if (CanDuplicateLayer && Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Duplicate_Layer, null, OnDuplicateLayer);
                }
                // The TMS cache download is offered only while caching is on and offline mode is
                // off.
                if(UseTmsCaching && !UseOfflineMode)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Download_TMS_Cache, null, OnDownLoadTmsCache);
                }
                // Recomputing statistics is offered only for real raw files whose reader/writer is
                // not in edit mode.
                if (RasterLevels.RasterReaderWriter.IsRealRawFile && !RasterLevels.RasterReaderWriter.EditMode && Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Recompute_Statistics, null, OnRecomputeStats);
                }
            }
            // Layer file, property and symbology import/export depend only on the AddData
            // extension, not on ProjectedLevels.
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Save_Layer_File, null, OnExportLayerFile);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Export_Properties, null, OnExportProperties);
                menu.Items.Add(ResLibViewerStrings.Import_Properties, null, OnImportProperties);
                menu.Items.Add(ResLibViewerStrings.Apply_Properties_to, null, OnApplyPropertiesTo);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Export_Symbology, null, OnExportSymbology);
                menu.Items.Add(ResLibViewerStrings.Import_Symbology, null, OnImportSymbology);
                menu.Items.Add(ResLibViewerStrings.Apply_Symbology_to, null, OnApplySymbologyTo);
                // The DEM settings pair is added only for layers used as DEM when the View3D
                // extension is enabled.
                if (useAsDem && Main.AppConfig.IsExtensionEnabled("View3D"))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(ResLibViewerStrings.Export_Common_DEM_Settings, null, OnExportCommonDemSettings);
                    menu.Items.Add(ResLibViewerStrings.Import_Common_DEM_Settings, null, OnImportCommonDemSettings);
                }
            }
            if (Main.AppConfig.IsExtensionEnabled("AddData") && this.RasterLevels.IsRealRawFile)
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Open_Containing_Folder, ResLibViewerImages.Folder, OpenContainingFolder);
            }
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Show_Histogram, ResLibViewerImages.raster_histogram, OnShowHistogram);
            // The layer info entry is skipped when LayerInfo is null or empty.
            if (!String.IsNullOrEmpty(LayerInfo))
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Show_Layer_Info, null, delegate (object e, EventArgs args)
                {
                    ShowLayerInfo(LayerInfo, Name + " " + ResLayerProperties.LayerInfo_DisplayName, ResLayerProperties.LayerInfo_DisplayName);
                });
            }
            // With a sidecar file FilePath + ".vat.dbf" present and no edit mode, the table can be
            // opened. Otherwise, creating one is offered only for a single-band PT_SHORT raster
            // with a file path, outside edit mode and with AddData enabled. An existing sidecar
            // during edit mode therefore gets neither entry.
            if (FilePath != null && !editMode && FileHelpers.CheckFileExists(FilePath + ".vat.dbf"))
            {
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ResLibViewerStrings.Open_Attribute_Table, ResLibViewerImages.table, OpenAttributeTable);
            }
            else
            {
                if (Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    if (FilePath != null && BandCount == 1 && PixelType == RasterPixelType.PT_SHORT && !editMode)
                    {
                        menu.Items.Add(new ToolStripSeparator());
                        menu.Items.Add(ResLibViewerStrings.Create_Attribute_Table, ResLibViewerImages.table, CreateAttributeTable);
                    }
                }
            }
            // Subclass entries go before the final separator and Properties entry.
            CreateAdditionalContextMenuItems(menu, mapControl);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnLayerProperties);
            return menu;
        }

        /// <summary>
        /// Loads the calculator definition from dataSource first, then asks for a .vcrf path
        /// defaulting to the cleaned layer name. A load failure therefore shows no dialog. An empty
        /// or null path skips the save, and any exception is written to the global log.
        /// </summary>
        private void OnSaveVCRF(object sender, EventArgs e)
        {
            try
            {
                RasterCalculatorCreator calc = RasterCalculatorCreator.LoadFromFilePath(dataSource, out string _);
                string VcrfFile = GuiHelpers.BrowseSaveFile("Virtual Calculated Raster File (*.vcrf)|*.vcrf", null, Main.OtherSettings.DefaultDataDirectory, GuiHelpers.RasterOutputRestoreKey, FileHelpers.CleanFileName(this.Name), true, true);
                if(!string.IsNullOrEmpty(VcrfFile))
                {
                    calc.Save(VcrfFile);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Imports DEM settings into the shared Main.View3dExtension.DemProps object and records
        /// them for undo. It first snapshots every writable property of this layer as a
        /// PropertyChangeOperation holding the current value, then imports, then keeps only the
        /// snapshots whose property value changed. Import problems and exceptions are collected in
        /// the ImportErrorLogger and written to the global log in finally.
        /// </summary>
        private void OnImportCommonDemSettings(object sender, EventArgs e)
        {
            String dir = Main.OtherSettings.DefaultDataDirectory;

            // BrowseFile returns null when the dialog is cancelled, which the check below handles
            // by doing nothing.
            String fileName = GuiHelpers.BrowseFile(ResLibViewerStrings.Symbology_file + " (*.demsym)|*.demsym", 1, dir, "LayerSymbologies", null);
            ImportErrorLogger problems = new ImportErrorLogger();
            try
            {
                if (fileName != null)
                {
                    ExportImportSettings settings;
                    var doc = XmlHelper.LoadFromFile(fileName, out settings);
                    var node = doc.SelectSingleNode("Symbology");

                    var op = new UndoRedoOperationGroup();
                    var ops = new List<PropertyChangeOperation>();
                    if (op != null)
                    {
                        // Each PropertyChangeOperation stores p.Value as it was before the import,
                        // which is the value undo restores.
                        foreach (var p in propbag.PropSpecs.Values)
                        {
                            if (!p.IsReadOnly)
                                ops.Add(new PropertyChangeOperation(this, p.Name, p.DisplayName, p.Value, true));
                        }
                    }

                    // do Properties
                    var propnode = node.SelectSingleNode("DemProperties");
                    if (propnode != null)
                    {
                        // The temporary bag exposes the properties of the shared DemProps object,
                        // so importing into it writes straight into that object rather than into
                        // this layer's own bag.
                        var tpbg = new PropBag();
                        tpbg.addProperties(Main.View3dExtension.DemProps, null, null, new Attribute[] { new PropGridAttribute() });
                        tpbg.ImportPropertiesFromXml(settings, propnode, problems);
                        // After the import both the View3D extension and this layer are notified
                        // so dependent views pick up the new values.
                        Main.View3dExtension.OnDemPropsChanged();
                        PropValueEdited(null);
                    }

                    if (op != null)
                    {
                        // Runs over the snapshots in reverse and compares each stored value with
                        // the current one. For example, with three writable properties of which
                        // only one changed, the group gets a single operation.
                        for (int i = ops.Count - 1; i >= 0; i--)
                        {
                            var pc = ops[i];
                            if (!Equals(propbag.PropSpecs[pc.PropertyName].Value, pc.PropertyValue))
                                op.Add(pc);
                        }
                    }
                    // An import that changed nothing adds no entry to the undo history.
                    if (op.Count > 0)
                        Main.UndoRedoManager.AddUndo(op);
                }
            }
            catch (Exception ex)
            {
                problems.LogException(ex);
            }
            finally
            {
                problems.GlobalLogErrorIfAny();
            }
        }

        /// <summary>
        /// Writes a .demsym file with a Symbology root and a DemProperties child, filled from the
        /// same shared DemProps object that the import writes into. The export passes
        /// CategoryKeySurfaceSettings where the import passes null. Nothing happens when the save
        /// dialog returns null.
        /// </summary>
        private void OnExportCommonDemSettings(object sender, EventArgs e)
        {
            String dir = Main.OtherSettings.DefaultDataDirectory;
            String name = FileHelpers.CleanFileName(Name, false);
            string type = "LayerSymbologies";

            string fileName = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.Symbology_file + " (*.demsym)|*.demsym", "demsym", dir, type, name);

            if (fileName != null)
            {
                // The export settings take the directory of the chosen file as their base.
                ExportImportSettings settings = new ExportImportSettings(System.IO.Path.GetDirectoryName(fileName), true, true);
                XmlDocument doc = XmlHelper.CreateEmptyDoc();
                var node = doc.createNode(doc, "Symbology");

                var tpbg = new PropBag();
                tpbg.addProperties(Main.View3dExtension.DemProps, null, CategoryKeySurfaceSettings, new Attribute[] { new PropGridAttribute() });
                var n_Dem_props = doc.createNode(node, "DemProperties");
                tpbg.ExportPropertiesToXml(settings, doc, n_Dem_props, true);

                doc.Save(fileName);
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to add their own entries; createContextMenu calls it
        /// just before the Properties entry.
        /// </summary>
        protected virtual void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
        }

        /// <summary>
        /// Computes statistics of the first band under a cancellable progress scope and writes one
        /// row per non-empty histogram bin into a new FilePath + ".vat.dbf" table with an int Value
        /// and a double Count column. It then adds the table as a feature layer at this layer's
        /// position, shows the table and rebuilds the sub-layers. Exceptions are logged to the
        /// progress scope.
        /// </summary>
        private void CreateAttributeTable(object sender, EventArgs e)
        {
            using (LibGo.Helpers.ProcessInfo.Create(out var processInfo, ResLibViewerStrings.Create_Attribute_Table, CancellationValue.CreateAllowed()))
            {
                try
                {
                    // Index 0 is the only band; the menu offers this action only for single-band
                    // rasters.
                    var stats = RasterLevels.GetFullRaster()[0].ComputeStats(processInfo);
                    List<DataColumn> list = new List<DataColumn>();
                    list.Add(DataTableHelpers.CreateColumn("Value", typeof(int), null, true));
                    list.Add(DataTableHelpers.CreateColumn("Count", typeof(double), null, true));
                    FeatureTable table = FeatureTableLoader.CreateLoader(FilePath + ".vat.dbf").CreateNew(GeometryType.Point, false, list);
                    table.StartEditing();
                    Histogram histogram = stats.hist;
                    // Empty bins are skipped, so a raster holding only the values 3 and 7 yields
                    // two rows, with Value set to each bin's integer middle and Count to its pixel
                    // count.
                    for (int i = 0; i < histogram.BinCount; i++)
                    {
                        ulong count = histogram.GetCount(i);
                        if (count > 0L)
                        {
                            FeatureRow featureRow = table.CreateAndAttachNewFeature();
                            int integerMiddle = histogram.GetBinIntegerMiddle(i);
                            featureRow["Value"] = integerMiddle;
                            featureRow["Count"] = count;
                        }
                    }
                    // Rows become part of the table only once editing is stopped here, before the
                    // layer is built from it.
                    table.StopEditing(processInfo);
                    FeatureLayer layer = FeatureLayer.CreateFromTable(table, Main, System.IO.Path.GetFileNameWithoutExtension(Name));
                    Main.AddLayersToParent(ParentNode, NodeIndex, true, layer);
                    layer.ShowAttributeTable();
                    ReCreateSubLayers();
                }
                catch (Exception ex)
                {
                    processInfo.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Reuses a loaded feature layer whose FilePath matches the sidecar path, compared without
        /// regard to case. Otherwise it loads the file with the map's current spatial reference and
        /// inserts it next to this layer. In both cases the attribute table is then shown.
        /// </summary>
        private void OpenAttributeTable(object sender, EventArgs e)
        {
            FeatureLayer layer = null;

            foreach (FeatureLayer rasterLayer in Main.FeatureLayers)
            {
                if (String.Equals(FilePath + ".vat.dbf", rasterLayer.FilePath, StringComparison.OrdinalIgnoreCase))
                {
                    layer = rasterLayer;
                    break;
                }
            }
            if (layer == null)
            {
                ISpatRef spatRef = Main.SpatialReference;
                layer = Main.LoadFeatureLayer(FilePath + ".vat.dbf", System.IO.Path.GetFileNameWithoutExtension(Name), null, null, null, ref spatRef);
                Main.AddLayersToParent(ParentNode, NodeIndex, true, layer);
            }
            layer.ShowAttributeTable();
        }

        /// <summary>
        /// Presets the download area from the active or first linked map. The visible extent is
        /// adjusted with Expand(0.9, 0.9, true) and then intersected with this layer's extent. With
        /// no map control the area stays Empty, and the form is opened either way.
        /// </summary>
        private void OnDownLoadTmsCache(object sender, EventArgs e)
        {
            var area = Extent.Empty;
            MapControl control = Main.GetActiveOrFirstLinkedMapControl();
            if (control != null)
            {
                area = control.MapInfo.Extent;
                area.Expand(0.9, 0.9, true);
                var ext = GetMapExtent();
                area = Extent.Intersect(ref area, ref ext);
            }

            GuiHelpers.ShowOnTopOf(new DownloadTmsCacheForm(this, area), Main.Form);
        }

        /// <summary>
        /// Offers every other raster layer whose pixel width and height match this one, so a
        /// 1000x800 source only lists 1000x800 targets. For each checked target it records the old
        /// CustomTransformation for undo, assigns a new transformation built from this layer's
        /// points and settings, and refreshes the maps. All targets share one undo group, and
        /// drawing is suspended until finally resumes it.
        /// </summary>
        private void OnApplyGeoReferencing(object sender, EventArgs e)
        {
            RootWrappedObjectNode treeItems = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(Main.LayerGroup, new PredicateLayerClassifier(l =>
                {
                    RasterLayer otherLayer = l as RasterLayer;
                    if (l != this && otherLayer != null && this.RasterLevels.FullRasterInfo.Width == otherLayer.RasterWidth && this.RasterLevels.FullRasterInfo.Height == otherLayer.RasterHeight)
                        return true;
                    return false;
                }), null);

            LibGo.WinForms.TreeViewAdv.SelectFromTreeForm form = new LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_target_Layers, treeItems, LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.Checkbox);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK && form.SelectedObjects.Length > 0)
            {
                Main.SuspendDrawing();
                try
                {
                    UndoRedoOperationGroup op = new UndoRedoOperationGroup();
                    foreach (RasterLayer layer in form.SelectedObjects.Cast<RasterLayer>())
                    {
                        var pp = layer.propbag["CustomTransformation"];
                        // The old value is captured before the assignment so undo can put it back.
                        op.Add(new PropertyChangeOperation(layer, pp.Name, pp.DisplayName, pp.Value, true));

                        // Each target gets its own CustomTransformation instance built from this
                        // layer's entered and computed point lists, spatial reference and
                        // coordinate transform type.
                        layer.CustomTransformation = new CustomTransformation(customTransformation.EnteredFromPoints, customTransformation.EnteredToPoints,
                        customTransformation.FromPoints, customTransformation.ToPoints, false, customTransformation.SpatRef, customTransformation.PointCoordTansformType);
                        layer.RefreshMapsIfNeeded(layer.UsedDrawPhasesEx);
                    }

                    Main.UndoRedoManager.AddUndo(op);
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
        }

        //Public method for preventing flickering
        public void RefreshMapsIfNeeded(MapRefresh mapRefresh)
        {
            if ((mapRefresh & MapRefresh.HeightBuffer) == MapRefresh.HeightBuffer)
                Main.RefreshMaps(mapRefresh);
            else
                Main.RefreshMapsIfNeeded(this, mapRefresh); //to prevent flickering
        }

        /// <summary>
        /// Up to 20 bands, every band is shown. Above 20, a Direct renderer shows the mapped bands
        /// that lie in range, and any other renderer shows only BandMapping[0]. Bands whose
        /// statistics are null or have an infinite or NaN minimum or maximum are dropped, and a
        /// message follows if any were dropped. The viewer opens only if at least one band remains.
        /// </summary>
        private void OnShowHistogram(object sender, EventArgs e)
        {
            UniqueList<int> bandsIndices = new UniqueList<int>();
            var minMaxFine = true;

            using (LibGo.Helpers.ProcessInfo.Create(out var processInfo, ResLibViewerStrings.Show_Histogram))
            {
                try
                {
                    if (BandCount > 20)
                    {
                        if (RendererType == RendererType.Direct)
                        {
                            // UniqueList keeps each band once, so with 25 bands a mapping of {3,
                            // 3, -1} yields just band 3, and -1 is skipped as out of range.
                            foreach (int index in this.BandMapping)
                                if (index > -1 && index < BandCount)
                                    bandsIndices.Add(index);
                        }
                        else
                        {
                            bandsIndices.Add(BandMapping[0]);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < BandCount; i++)
                            bandsIndices.Add(i);
                    }

                    // Iterates a copy so bands can be removed from the list inside the loop.
                    foreach (var bandIndex in bandsIndices.ToArray())
                    {
                        var stats = tfAttr.Stats.GetBandStatsProvider(bandIndex).GetStats(processInfo);
                        if (stats == null || Double.IsInfinity(stats.min) || Double.IsInfinity(stats.max) ||
                            Double.IsNaN(stats.min) || Double.IsNaN(stats.max))
                        {
                            minMaxFine = false;
                            bandsIndices.Remove(bandIndex);
                        }
                    }
                }
                catch (Exception ex) 
                {
                    processInfo.LogError(ex);
                    // After an exception the handler returns without showing the message or the
                    // viewer.
                    return;
                }
            }

            if (!minMaxFine)
                MessageBoxEx.Show(ResLibGoStrings.Could_not_compute_statistics,
                    ResLibGoStrings.Statistics, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

            if (bandsIndices.Count > 0)
                GuiHelpers.ShowOnTopOf(new HistogramViewerForm(Name, tfAttr.Stats, bandsIndices, RasterWidth, RasterHeight),
                Main.Form, null);
        }

        /// <summary>
        /// The default just calls DuplicateLayer; createContextMenu wires it to the Duplicate Layer
        /// entry.
        /// </summary>
        protected virtual void OnDuplicateLayer(object sender, EventArgs e)
        {
            DuplicateLayer();
        }
    }
}
