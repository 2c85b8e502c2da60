/*
 * Abstract map layer that pairs a vector geometry with symbology, label text, scale-range limits,
 * snapping and hit testing, context-menu exports, a property-grid bag, reprojection, XML/KML
 * serialization and 3D-extent tracking. Two geometries are kept: OrigGeometry holds source
 * coordinates and geometry holds the copy shown in the map's spatial reference, rebuilt from
 * OrigGeometry by OnSpatRefChanged. Snapping, tracing, layer picking and hit tests all go through
 * GetHitTestGeometry, so a subclass that overrides it changes all of them at once. The property
 * bag is created lazily by GetPropBag, and every visibility update is skipped until it exists.
 * Geometry changes set checkView3DExtent, which PrepareRender later consumes to re-evaluate
 * whether the layer lies in the loaded 3D world extent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Controls;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Vector based layer which has a label member and symbology
    /// </summary>
    public abstract class GraphicsElementLayer : BaseGraphicsLayer, IOnScreenInfo, IOnScreenLogo, ISnapInfo
    {
#region labeling related:
        /// <summary>
        /// Token that GetReplacedText swaps for the layer Name; the constructor assigns it to text,
        /// so a new layer's label shows its own name.
        /// </summary>
        public const string LayerNameLabelPlaceHolder = "[LayerName]";
        /// <summary>
        /// Raw label text, which may still contain the placeholder; after an XML import,
        /// "&lt;newLine&gt;" markers in it are turned into CRLF line breaks.
        /// </summary>
        protected string text;
#endregion
        
        /// <summary>
        /// Passed to the property-bag builder and to visibility updates;
        /// UpdatePropertyVisibilityInternal skips all symbology-dependent rules while it is null.
        /// </summary>
        protected QUARONEX.LibGo.Drawing.Vector.Symbology symbology;
        public Symbology Symbology => symbology;
        public abstract void UpdateLayerIcon();
        public abstract SymbologyPropertyType SymbPropType { get; }

        /// <summary>
        /// Layers of this kind draw only in the selection and foreground phases; PropValueEdited
        /// and PerformChange reuse these flags when requesting a refresh.
        /// </summary>
        public override QUARONEX.LibViewer.MapRefresh UsedDrawPhases => QUARONEX.LibViewer.MapRefresh.Selection | QUARONEX.LibViewer.MapRefresh.Foreground;

        /// <summary>
        /// Taken from the original geometry, not the reprojected one, so it reports the source
        /// coordinate system, or null when there is no geometry.
        /// </summary>
        public override ISpatRef SpatialReference => OrigGeometry?.SpatRef;

        /// <summary>
        /// Stays null until GetPropBag is first called, which is why OnGeometryChanged and
        /// UpdatePropertyVisibility check it before use.
        /// </summary>
        protected PropBag propBag { get; private set; }
        /// <summary>
        /// Controls whether ReferenceScale is browsable in the property grid; see
        /// UpdatePropertyVisibilityInternal.
        /// </summary>
        protected bool referenceScaleRendering = false;
        [PropGrid, Category("Symbology")]
        public bool ReferenceScaleRendering
        {
            get { return referenceScaleRendering; }
            set { referenceScaleRendering = value; }
        }
        /// <summary>
        /// Default reference scale of 1:50000; it is only shown for editing while
        /// referenceScaleRendering is true.
        /// </summary>
        protected double referenceScale = 50000;
        [PropGrid, Category("Symbology")]
        public double ReferenceScale
        {
            get { return referenceScale; }
            set { referenceScale = value; }
        }
        /// <summary>
        /// Upper bound used by IsInScaleRange, and only when UseScaleRange is set; the 1e9 default
        /// leaves practically no upper limit.
        /// </summary>
        [PropGrid, Category("ScaleRange")]
        public double MaxScale { get; set; } = 1e9;
        /// <summary>
        /// When false, AddOverlayIcon marks the layer icon with a not-selectable overlay.
        /// </summary>
        [PropGrid, Category("General")]
        public bool Selectable { get; set; } = true;

        /// <summary>
        /// Line breaks in the name become spaces so the layer name stays on one line; display and
        /// original geometry start as the same instance, and no reprojection happens until
        /// OnSpatRefChanged runs.
        /// </summary>
        protected GraphicsElementLayer(MapViewerManager main, string name, DGeometry geometry, bool isGroupLayer = false)
            : base(main, name.Replace("\r\n", " "), isGroupLayer)
        {
            this.geometry = OrigGeometry = geometry;
            text = LayerNameLabelPlaceHolder;
        }


        [PropGrid, Category("OnScreenInfo")]
        public string OnScreenInfo { get; set; }

        /// <summary>
        /// Default implementation returns the stored text unchanged; overrides may build it from
        /// the map state.
        /// </summary>
        public virtual string GetOnScreenInfo(DrawMapInfo mapInfo)
        {
            return this.OnScreenInfo;
        }

        /// <summary>
        /// Snap labels combine this layer's Name with the snapped item through the shared simple
        /// formatter.
        /// </summary>
        public string GetSnapLabelText(Snapped snapped)
        {
            return SimpleSnapInfo.GetSimpleSnapLabelText(Name, snapped);
        }

        [PropGrid, Category("OnScreenInfo"), DefaultValue(null), Editor(typeof(ImageResourceSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ImageResource OnScreenLogo
        {
            get { return onScreenLogo; }
            set
            {
                // The field is written only when the value differs; no notification is raised
                // either way.
                if (onScreenLogo != value)
                {
                    onScreenLogo = value;
                }
            }
        }

        public virtual ImageResource GetOnScreenLogo()
        {
            return OnScreenLogo;
        }

        [PropGrid, Category("ScaleRange")]
        public bool UseScaleRange { get; set; }

        [PropGrid, Category("ScaleRange")]
        public double MinScale { get; set; }

        /// <summary>
        /// Both bounds are inclusive and the scale is rounded first. Example: scale 24999.6 rounds
        /// to 25000, so with MinScale 25000 the layer is in range. When UseScaleRange is false,
        /// every scale counts as in range.
        /// </summary>
        public bool IsInScaleRange(double scale)
        {
            // Round to full int due to display scaling issues
            if (UseScaleRange == false || 
                (Math.Round(scale, 0) >= MinScale && Math.Round(scale, 0) <= MaxScale))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renaming, dragging and removing the tree node are all allowed only when the layer is
        /// adjustable.
        /// </summary>
        public override bool IsNodeLabelEditAllowed
        {
            get { return IsLayerAdjustable; }
        }

        public override bool IsNodeDragDropAllowed
        {
            get { return IsLayerAdjustable; }
        }

        public override bool IsNodeRemoveAllowed
        {
            get { return IsLayerAdjustable; }
        }

        private ImageResource onScreenLogo = null;
        /// <summary>
        /// Geometry in the map's current spatial reference, derived from OrigGeometry; it becomes
        /// null if reprojection fails.
        /// </summary>
        private DGeometry geometry;
        public DGeometry OrigGeometry { get; private set; }
        /// <summary>
        /// The setter makes display and original geometry the same instance and then raises change
        /// notifications, so any later reprojection must come from OnSpatRefChanged.
        /// </summary>
        public DGeometry Geometry
        {
            get { return geometry; }
            set
            {
                var oldGeometry = geometry;
                geometry = OrigGeometry = value;
                OnGeometryChanged(oldGeometry);
            }
        }
        public override QUARONEX.LibGo.Vector.DGeometry GetInfoGeometry()
        {
            return geometry;
        }

        /// <summary>
        /// Raised at the end of OnGeometryChanged, after the property bag has been notified.
        /// </summary>
        public event Action<GraphicsElementLayer> GeometryChangedEvent;
        public virtual bool CanRotate
        {
            get { return false; }
        }

        /// <summary>
        /// Flags the 3D extent for re-check in PrepareRender, notifies an existing property bag,
        /// then fires GeometryChangedEvent. The old geometry is unused here but is passed on so
        /// overrides can compare against it.
        /// </summary>
        protected virtual void OnGeometryChanged(DGeometry oldGeometry)
        {
            checkView3DExtent = true;

            if (propBag != null)
            {
                propBag.OnPropBagChanged();
            }

            if (GeometryChangedEvent != null)
            {
                GeometryChangedEvent(this);
            }
        }

        /// <summary>
        /// Sends the edit through Main together with this layer's property bag, so the change lands
        /// on the undo stack instead of being set directly.
        /// </summary>
        public void ChangePropertyWithUndo(string propertyName, object newValue)
        {
            Main.ChangePropertyWithUndo(this, GetPropBag(), propertyName, newValue);
        }

        /// <summary>
        /// The base class gets the first chance. Only when it declines and the operation is a
        /// GeometryChangeOperation does this layer apply it, pushing an inverse operation with the
        /// current Geometry and OrigGeometry so undo restores both.
        /// </summary>
        public override bool PerformChange(QUARONEX.LibGo.UndoRedo.IUndoRedoOperation operation)
        {
            bool result = base.PerformChange(operation);

            if (result == false)
            {
                var geometryOp = operation as QUARONEX.LibGo.UndoRedo.GeometryChangeOperation;
                if (geometryOp != null)
                {
                    Main.UndoRedoManager.AddUndo(new QUARONEX.LibGo.UndoRedo.GeometryChangeOperation(this, Geometry, OrigGeometry));
                    // Order matters here: the Geometry setter also overwrites OrigGeometry, so the
                    // operation's original geometry has to be assigned afterwards.
                    Geometry = geometryOp.Geometry;
                    OrigGeometry = geometryOp.OrigGeometry;


                    // Graphics and delayed drawing are redrawn together with this layer's extended
                    // draw phases, so the new shape appears in every affected pass.
                    Main.RefreshMaps(QUARONEX.LibViewer.MapRefresh.Graphics | QUARONEX.LibViewer.MapRefresh.DelayedDrawing | UsedDrawPhasesEx);

                    return true;
                }
            }
            return result;
        }

        /// <summary>
        /// Contributes the extent and the center of the hit-test geometry as line snap targets.
        /// Selected layers are skipped unless includeSelectedLayers is set. A null nodeStates
        /// disables both the check-state filter and the test against the visible map extent.
        /// </summary>
        public override void AddLineSnaps(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, bool includeSelectedLayers, SnapPositions2D snapPositions)
        {
            if (includeSelectedLayers || IsSelected == false)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var hitTestGeometry = GetHitTestGeometry(mapInfo);
                    if (hitTestGeometry != null)
                    {
                        var extent = hitTestGeometry.Extent;
                        if (extent.isEmpty == false)
                        {
                            if (nodeStates == null || Extent.Intersects(in extent, in mapInfo.Extent))
                            {
                                snapPositions.AddSnap(hitTestGeometry.Extent);
                                snapPositions.AddSnap(extent.Center);
                            }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Runs only while snapping is enabled for graphics; line snapping also requires both
        /// checkLines and the group's SnapLines switch, and tracing is passed through to the
        /// geometry.
        /// </summary>
        public override void AddSnapPositions(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions)
        {
            if (Main.GraphicsGroup.Snapping && Geometry != null)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var hitTestGeometry = GetHitTestGeometry(mapInfo);
                    hitTestGeometry?.AddSnapPositions(pos, maxSnapDist, checkLines && Main.GraphicsGroup.SnapLines, Main.GraphicsGroup.Tracing, this, snapPositions);
                }
            }
        }

        /// <summary>
        /// The hit-test geometry is converted to a polyline, and it is only offered for tracing
        /// when it intersects the current view extent.
        /// </summary>
        public override void AddTraceLines(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
        {
            if (Main.GraphicsGroup.Tracing && Geometry != null)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var hitTestGeometry = GetHitTestGeometry(mapInfo);
                    var line = hitTestGeometry?.ToPolyline(false, false);
                    if (line != null && line.HitTest(mapInfo.Extent))
                    {
                        lines.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Without a hit-test geometry the layer can never be hit; otherwise the point test is left
        /// to the geometry with the given tolerance.
        /// </summary>
        public virtual bool HitTest(DrawMapInfo mapInfo, DVector2 point, double tolerance)
        {
            var hitTestGeometry = GetHitTestGeometry(mapInfo);
            if (hitTestGeometry == null)
            {
                return false;
            }
            return hitTestGeometry.HitTest(point, tolerance);
        }

        /// <summary>
        /// Same rule as the point overload: without a hit-test geometry there is no hit, otherwise
        /// the geometry tests against the extent.
        /// </summary>
        public virtual bool HitTest(DrawMapInfo mapInfo, QUARONEX.LibGo.Vector.Extent hitExtent)
        {
            var hitTestGeometry = GetHitTestGeometry(mapInfo);
            if (hitTestGeometry == null)
            {
                return false;
            }
            return hitTestGeometry.HitTest(hitExtent);
        }

        /// <summary>
        /// Default uses the display geometry. Snapping, tracing and picking all call this, so an
        /// override that returns a map-dependent shape changes all of them consistently.
        /// </summary>
        public virtual QUARONEX.LibGo.Vector.DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            return Geometry;
        }


        public override void GetLayers(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                // Pixel tolerance converted to map units, for example SnapDistPixel 5 at
                // MinCellSize 0.5 gives 2.5 map units.
                double tol = Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
                if (HitTest(mapInfo, pos, tol))
                {
                    layers.Add(this);
                }
            }
        }
        

        /// <summary>
        /// Rectangle picking uses no tolerance; the extent is passed straight to the extent hit
        /// test, and includeBgLayers is not consulted here.
        /// </summary>
        public override void GetLayers(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                if (HitTest(mapInfo, extent))
                {
                    layers.Add(this);
                }
            }
        }

        /// <summary>
        /// A layer of this kind carries no per-feature info, so featureInfo is always null and the
        /// result is either this layer or null.
        /// </summary>
        public override BaseLayer GetTopMostLayer(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            featureInfo = null;
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                double tol = Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
                if (HitTest(mapInfo, pos, tol))
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Read by the context menu to offer KML export, and by ExportGraphicsToKml, which returns
        /// null when it is false.
        /// </summary>
        public virtual bool AllowKmlExport
        {
            get { return true; }
        }

        public virtual bool AllowGpkgShapeExport
        {
            get { return true; }
        }

        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            return createBaseContextMenu(mapControl);
        }

        /// <summary>
        /// Menu order: default items, an export submenu if allowed, subclass items, an optional
        /// send item, and finally a separator with Properties.
        /// </summary>
        protected LargeIconContextMenuStrip createBaseContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip menu = createDefaultContextMenu(mapControl);
            if (Main.AllowGraphicsExport && Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                menu.Items.Add(new ToolStripSeparator());
                var exportToolStripMenuItem = new ToolStripMenuItem(ResLibViewerStrings.Export, ResLibViewerImages.layer_export);
                menu.Items.Add(exportToolStripMenuItem);

                // XGL export is offered whenever export is allowed at all; KML, Shape and
                // GeoPackage need the KMLImportExport extension plus the layer's own flags, and
                // geometry strings also need a geometry.
                exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.to_XGL, null, OnExportGraphicsToXml);
                if (Main.AllowGraphicsKmlExport && Main.AppConfig.IsExtensionEnabled("KMLImportExport"))
                {
                    if (AllowKmlExport)
                    {
                        exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.to_KML, null, (s, e) => OnExportToKml(mapControl));
                    }
                    if (AllowGpkgShapeExport)
                    {
                        exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.to_Shape, null, OnExportToShape);
                        exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.to_GPKG, null, OnExportToGpkg);
                    }
                }
                if (Geometry != null && Main.AppConfig.IsExtensionEnabled("GraphicsFromGeometryString"))
                {
                    exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.ToWKTGeometryString, null, OnExportToWktString);
                    exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.ToJSONGeometryString, null, OnExportToJsonString);
                    exportToolStripMenuItem.DropDownItems.Add(ResLibViewerStrings.ToGMLGeometryString, null, OnExportToGmlString);
                }
            }

            CreateAdditionalContextMenuItems(menu, mapControl);

            // Sending is offered only when the layer is sendable and a 3D viewer session has a
            // connected client.
            if (IsSendable && Main.Is3dViewerOpen && Main.View3dExtension.Session.Client != null)
            {
                menu.Items.Add(new ToolStripSeparator());

                menu.Items.Add(ResView3DStrings.Send_to_other_users, ResLibViewerImages.send, OnSendToOthers);
            }

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnShowProperties);
            return menu;
        }

        protected virtual void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
        {
        }

        /// <summary>
        /// The conditions are checked again at click time because the menu may have been built
        /// earlier; the message always reports one layer sent.
        /// </summary>
        void OnSendToOthers(object sender, EventArgs e)
        {
            if (IsSendable && Main.Is3dViewerOpen)
            {
                var client = Main.View3dExtension.Session.Client;

                if (client != null)
                {
                    Main.View3dExtension.Session.View3DForm.ShowMessage(string.Format(QUARONEX.LibViewer.View3D.ResView3DStrings.Sent_the__0__selected_layer_s__to_the_other_users_, 1), true, 3000);
                    client.SendLayers(new[] { this });
                }
            }
        }

        void OnExportToShape(object sender, EventArgs e)
        {
            // The last argument selects Shape output (false) or GeoPackage output (true); the
            // suggested file name is the cleaned layer name.
            new ExportGraphicsToShapeForm(Main, new[] { this }, null, QUARONEX.LibGo.Helpers.FileHelpers.CleanFileName(Name, false), false).ShowDialogEx();
        }

        void OnExportToGpkg(object sender, EventArgs e)
        {
            new ExportGraphicsToShapeForm(Main, new[] { this }, null, QUARONEX.LibGo.Helpers.FileHelpers.CleanFileName(Name, false), true).ShowDialogEx();
        }

        void OnExportToWktString(object sender, EventArgs e)
        {
            OnExportToGeometryString(GeometryConverter.WktConverter, "WKT");
        }
        
        void OnExportToJsonString(object sender, EventArgs e)
        {
            OnExportToGeometryString(GeometryConverter.JsonStringConverter, "JSON");
        }

        void OnExportToGmlString(object sender, EventArgs e)
        {
            OnExportToGeometryString(GeometryConverter.GmlConverter, "GML");
        }
        
        /// <summary>
        /// Shows the converted geometry text in an information box titled with the layer name and
        /// the format name; the converter receives null as its second argument.
        /// </summary>
        void OnExportToGeometryString(IGeometryConverter<string> converter, string name)
        {
            MessageBoxEx.Show(converter.ToSource(Geometry, null), Name + ": " + name, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
        }

        

        /// <summary>
        /// The user picks a target file, and a cancelled dialog exports nothing. The output is
        /// written in WGS84 with application info, and any exception is only logged, not shown.
        /// </summary>
        public void OnExportToKml(IMapControl mapControl)
        {
            try
            {
                var fileName = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.KML_file + "|*.kml", "kml", Main.OtherSettings.DefaultDataDirectory,
                    GuiHelpers.DataFilesRestoreKey, Name);

                if (string.IsNullOrEmpty(fileName) == false)
                {
                    var kmlExport = new KmlExport(Name, fileName, Main, QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84, exportApplicationAndVersion: true);
                    var node = ExportGraphicsToKml(kmlExport);

                    kmlExport.docNode.AppendChild(node);
                    kmlExport.Save();
                }
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e);
            }
        }

        /// <summary>
        /// Opens the same properties view used when a non-adjustable layer's node icon is
        /// double-clicked.
        /// </summary>
        public void OnShowProperties(object sender, EventArgs args)
        {
            Main.ShowLayerProperties(this);
        }

        [PropGrid, Category("Text"), Editor(typeof(TextOrHtmlTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Example: text "[LayerName] - A" on a layer named "Roads" gives "Roads - A".
        /// </summary>
        public virtual string GetReplacedText()
        {
            return text.Replace(LayerNameLabelPlaceHolder, Name);
        }

        [PropGrid, Category("General"), NotImportable, NotExportable, Editor(typeof(TextOrHtmlTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Description { get; set; }
        /// <summary>
        /// Draws onto the given bitmap only for adjustable layers: an asterisk at the bottom right
        /// when the map has a proper scale and AddData is disabled, and a not-selectable marker at
        /// the top left.
        /// </summary>
        public void AddOverlayIcon(Bitmap icon)
        {
            if (IsLayerAdjustable)
            {
                if (Main.HasProperMapScale && Main.AppConfig.IsExtensionEnabled("AddData") == false)
                {
                    BitmapHelpers.DrawOverlayIcon(icon, ResLibViewerImages.asterisk, OverlayIconPosition.BottomRight, GuiHelpers.DpiScaling);
                }
                if (this is GraphicsElementLayer layer && layer.Selectable == false)
                {
                    BitmapHelpers.DrawOverlayIcon(icon, ResLibViewerImages.NotSelectable , OverlayIconPosition.TopLeft, GuiHelpers.DpiScaling);
                }
            }
        }

        /// <summary>
        /// A selection change only needs the selection phase redrawn, not the graphics themselves.
        /// </summary>
        protected override QUARONEX.LibViewer.MapRefresh OnLayerSelectionChanged()
        {
            return MapRefresh.Selection;
        }

        public override bool SupportsPropBag
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sealed so subclasses customize the bag through createPropBag instead. Visibility is
        /// applied right after creation because UpdatePropertyVisibility does nothing while propBag
        /// is null.
        /// </summary>
        public sealed override PropBag GetPropBag()
        {
            if (propBag == null)
            {
                propBag = createPropBag();
                // otherwise Browsable is false, because UpdatePropertyVisibility is called before!!!
                UpdatePropertyVisibility();
            }
            return propBag;
        }

        /// <summary>
        /// Builds the symbology properties for this layer's property type, adds this object's
        /// PropGrid-marked properties, and localizes the labels.
        /// </summary>
        protected virtual PropBag createPropBag()
        {
            var pb = SymbologyPropertyBagHelpers.CreateSymbologyPropertyBag(this, symbology, SymbPropType, Main.SymbolLists);
            pb.addProperties(this, "Symbology", new Attribute[] { new PropGridAttribute() });
            pb.Localize(LocalizedLayerProperties);
            return pb;
        }

        /// <summary>
        /// Non-adjustable layers open the property dialog instead of a symbol editor. Otherwise the
        /// editor opens on the primary symbology part, or on the outline when Alt is held for the
        /// fill/transparency/outline property type, choosing 3D parts when the map is a
        /// ViewerControl, the layer is in the 3D extent, it uses 3D symbology and its texture state
        /// is unchecked.
        /// </summary>
        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            if (IsLayerAdjustable == false)
            {
                if (SupportsPropBag)
                {
                    Main.ShowLayerProperties(this);
                }
                return;
            }

            SymbologyPart forcePart;

            bool use3D = mapControl is ViewerControl && IsIn3DExtent && UseSymbology3D && Main.View3dExtension.LayerTextureStates.IsChecked(this) == false;

            if (SymbPropType == SymbologyPropertyType.FillTransparencyOutlineOutlineWidth && 
                CurrentKeyState.IsAltPressed())
            {
                forcePart = use3D ? SymbologyPart._3dOutline : SymbologyPart.OutlineColorProperty;
            }
            else
            {
                forcePart = Symbology.GetPrimarySymbologyPart(SymbPropType,  use3D);
            }

            using (var changeSymbolForm = EditSymbologyHelper.CreateChangeSymbolForm(forcePart, Symbology, Main.SymbolLists))
            {
                if (changeSymbolForm != null)
                {
                    var editSymbologyHelper = new LayerEditSymbologyHelper(this, Symbology, GetPropBag());
                    // Changes made while the dialog is open go to the helper through this handler;
                    // on OK the final part and symbol are applied once more.
                    changeSymbolForm.RegisterHandler(editSymbologyHelper.SymbolChanged);

                    if (changeSymbolForm.ShowDialogEx() == DialogResult.OK)
                    {
                        editSymbologyHelper.SymbolChanged(changeSymbolForm.Part, changeSymbolForm.CurrentBaseSymbol);
                    }
                }
                else
                {
                    // With no editor available for the chosen part, the base class handles the
                    // double-click.
                    base.OnNodeIconDoubleClick(mapControl);
                }
            }
        }

        public event Action<BaseLayer, PropBag.APropSpec> PropValueEditedEvent;
        /// <summary>
        /// After any property edit: base handling, subscribers, property visibility, icon, then a
        /// delayed redraw of this layer's phases, plus the selection phase when the layer is
        /// selected.
        /// </summary>
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            base.PropValueEdited(spec);

            if (PropValueEditedEvent != null)
            {
                PropValueEditedEvent(this, spec);
            }

            UpdatePropertyVisibility();
            UpdateLayerIcon();

            QUARONEX.LibViewer.MapRefresh whatRefresh =
                QUARONEX.LibViewer.MapRefresh.DelayedDrawing | UsedDrawPhases;

            if (IsSelected)
            {
                whatRefresh |= QUARONEX.LibViewer.MapRefresh.Selection;
            }
            Main.RefreshMaps(whatRefresh);

            
        }


        // called, if extensions are activated or deactivated
        public override void ExtensionStatesChanged()
        {
            // Several visibility rules depend on enabled extensions, so they are recomputed after
            // the base has handled the change.
            base.ExtensionStatesChanged();
            UpdatePropertyVisibility();
        }

        /// <summary>
        /// Visibility changes are made between suspend and resume of bag notifications, and finally
        /// makes sure resume runs even if an update throws.
        /// </summary>
        public void UpdatePropertyVisibility()
        {
            if (propBag != null)
            {
                propBag.SuspendPropBagChanges();
                try
                {
                    UpdatePropertyVisibilityInternal();
                }
                finally
                {
                    propBag.ResumePropBagChanges();
                }
            }
        }
       
        /// <summary>
        /// Set by OnGeometryChanged and cleared by View3DStarted, so PrepareRender only re-tests
        /// the 3D extent after the geometry changed.
        /// </summary>
        protected bool checkView3DExtent;
        /// <summary>
        /// Dependent fields are hidden until their switch is on: ReferenceScale needs
        /// referenceScaleRendering, Min/MaxScale need UseScaleRange. Label text is shown when 2D
        /// labels are on, or when 3D labels are on and the layer uses 3D symbology.
        /// </summary>
        protected virtual void UpdatePropertyVisibilityInternal()
        {
            propBag["ReferenceScaleRendering"].Browsable = Main.HasProperMapScale;
            propBag["ReferenceScale"].Browsable = referenceScaleRendering;
            propBag["UseScaleRange"].Browsable = Main.HasProperMapScale;
            propBag["MinScale"].Browsable = UseScaleRange;
            propBag["MaxScale"].Browsable = UseScaleRange;
            propBag["OnScreenInfo"].Browsable = propBag["OnScreenLogo"].Browsable = Main.AppConfig.IsExtensionEnabled("OnScreenInfo") && Main.HasProperMapScale;
            if (symbology != null)
            {
                propBag["Text"].Browsable = symbology.ShowLabel || (symbology.ShowLabel3D && UseSymbology3D);
                SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propBag, symbology, SymbPropType, UseSymbology3D);
            }
        }

        public virtual bool UseSymbology3D
        {
            get { return false; }
        }
        
        /// <summary>
        /// When the spatial references differ and a transform exists, the display geometry becomes
        /// a transformed copy of OrigGeometry; on failure a message is shown and the display
        /// geometry becomes null. Otherwise the geometry is adjusted to the map reference, and a
        /// geometry without a reference permanently takes on the map's reference by replacing
        /// OrigGeometry. Notifications are raised whenever OrigGeometry exists.
        /// </summary>
        public override void OnSpatRefChanged()
        {
            var oldGeometry = geometry;

            if (OrigGeometry != null)
            {
                if (SpatRefHelpers.IsEqualOrCannotTransform(Main.SpatialReference, OrigGeometry.SpatRef) == false)
                {
                    var ct = SpatRefHelpers.GetReprojectionTransform(OrigGeometry.SpatRef, Main.SpatialReference);
                    try
                    {
                        geometry = OrigGeometry.CreateTransformed(ct);

                    }
                    catch
                    {
                        Main.ShowMessage(string.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, Name), 5000);
                        geometry = null;
                    }
                    // The transform is disposed after both success and failure, because the catch
                    // above handles every exception.
                    ct.Dispose();
                }
                else
                {
                    try
                    {
                        if (OrigGeometry.SpatRef != null)
                        {
                            geometry = OrigGeometry.CreateAdjusted(Main.SpatialReference, OrigGeometry.IsZAware);
                        }
                        else
                        {
                            // use original values
                            OrigGeometry = OrigGeometry.CreateAdjusted(Main.SpatialReference, OrigGeometry.IsZAware);
                            geometry = OrigGeometry;
                        }
                    }
                    catch (Exception e)
                    {
                        // Adjustment errors are only logged; the display geometry keeps its
                        // previous value.
                        GlobalLog.LogError(e);
                    }
                }
                OnGeometryChanged(oldGeometry);
            }
        }

        /// <summary>
        /// Import order: base settings, bag properties, legacy Settings3D node, then a visibility
        /// and icon refresh so the grid matches the imported values; description is set only if
        /// present, and newline markers in the label become CRLF.
        /// </summary>
        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            if (SupportsPropBag)
            {
                GetPropBag().ImportPropertiesFromXml(importSettings, xmlNode, errorLogger, true, null);
                var settings3dNode = xmlNode.SelectSingleNode("Settings3D");
                if (settings3dNode != null)
                {
                    ImportOld3DViewerProperties(importSettings, settings3dNode, errorLogger);
                }
                UpdatePropertyVisibility();
                UpdateLayerIcon();
            }
            string description = null;
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "description", ref description, errorLogger))
            {
                Description = description;
            }

            text = text?.Replace("<newLine>", "\r\n");
        }

        /// <summary>
        /// Legacy 3D settings are read through the same property bag as the main node; overrides
        /// can map older names differently.
        /// </summary>
        protected virtual void ImportOld3DViewerProperties(ExportImportSettings importSettings, XmlNode settings3dNode, ImportErrorLogger errorLogger)
        {
            GetPropBag().ImportPropertiesFromXml(importSettings, settings3dNode, errorLogger, true, null);
        }


        /// <summary>
        /// Exports the original source geometry, not the reprojected display copy, followed by bag
        /// properties and an optional description.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            var node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            KmlExport.ExportGeometry(exportSettings, XmlDoc, node, OrigGeometry, null);
            GetPropBag().ExportPropertiesToXml(exportSettings, XmlDoc, node);
            XmlHelper.exportOptionalValue(exportSettings, XmlDoc, node, "description", Description);
            return node;
        }

        /// <summary>
        /// Adds the pack size of resources referenced from the property bag to the base layer's
        /// size.
        /// </summary>
        public override long GetPackSize(Helpers.PackAndGoLayerSettings packAndGoLayerSettings, QUARONEX.LibGo.Collections.UniqueList<string> packedFiles)
        {
            var baseValue = base.GetPackSize(packAndGoLayerSettings, packedFiles);

            return (baseValue + GetPropBag()?.GetPackSize(packedFiles)).GetValueOrDefault();
        }

        /// <summary>
        /// Geometry written to KML; defaults to the source geometry, and subclasses may substitute
        /// another one.
        /// </summary>
        protected virtual DGeometry KmlExportGeometry => OrigGeometry;

        /// <summary>
        /// Builds a KML Placemark with name, optional description, a styleUrl when the subclass
        /// returns a style ID, the geometry, a Type element holding the runtime type, and the bag
        /// properties. Returns null when KML export is not allowed.
        /// </summary>
        public override XmlNode ExportGraphicsToKml(QUARONEX.LibViewer.Helpers.KmlExport kmlExport)
        {
            if (AllowKmlExport == false)
            {
                return null;
            }

            var styleID = ExportKmlStyle(kmlExport);

            var node = kmlExport.xmlDoc.CreateElement("Placemark", kmlExport.KmlNs);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, node, "name", kmlExport.KmlNs, Name);
            XmlHelper.exportOptionalValue(kmlExport.ExportSettings, kmlExport.xmlDoc, node, "description", kmlExport.KmlNs, Description);
            if (string.IsNullOrEmpty(styleID) == false)
            {
                XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, node, "styleUrl", kmlExport.KmlNs, "#" + styleID);
            }

            KmlExport.ExportGeometry(kmlExport.ExportSettings, kmlExport.xmlDoc, node, KmlExportGeometry, kmlExport.KmlNs, true);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, node, "Type", XmlHelper.GetTypeString(GetType()));
            GetPropBag().ExportPropertiesToXml(kmlExport.ExportSettings, kmlExport.xmlDoc, node);
            return node;
        }

        /// <summary>
        /// Subclasses write their KML style and return its ID; an empty or null ID means no
        /// styleUrl element is written.
        /// </summary>
        protected abstract string ExportKmlStyle(KmlExport kmlExport);

        /// <summary>
        /// Re-tests only after a geometry change and while clipping to the loaded world extent; the
        /// 3D tree is invalidated only when the in-extent state actually flips.
        /// </summary>
        public override void PrepareRender(QUARONEX.LibViewer.View3D.View3DSession session)
        {
            if (checkView3DExtent && session.Transform.ClipWithLoadedWorldExtent)
            {
                bool oldValue = isIn3DExtent;
                View3DStarted(session);
                if (oldValue != isIn3DExtent)
                {
                    session.Tree.Invalidate();
                }
            }
        }

        /// <summary>
        /// Cached result of the last View3DStarted test; stays false until a 3D session has
        /// evaluated this layer.
        /// </summary>
        protected bool isIn3DExtent = false;
        public override bool IsIn3DExtent
        {
            get
            {
                return isIn3DExtent;
            }
        }

        /// <summary>
        /// The layer is in the 3D extent when it has a geometry and either clipping is off or the
        /// geometry hits the loaded world extent; the pending re-check flag is cleared afterwards.
        /// </summary>
        public override void View3DStarted(QUARONEX.LibViewer.View3D.View3DSession session)
        {
            isIn3DExtent = Geometry != null && (!session.Transform.ClipWithLoadedWorldExtent || Geometry.HitTest(session.Transform.LoadedWorldExtent));
            checkView3DExtent = false;
        }

    }    
}
