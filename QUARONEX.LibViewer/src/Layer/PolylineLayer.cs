/*
 * Shows a line geometry as a map layer, drawn with its symbology and optionally replaced on screen
 * by a smoothed copy. DrawnPolyline picks the raw or the smoothed line and caches the smoothed one
 * in drawnPolyline; OnGeometryChanged clears that cache. Drawing, selection outlines, hit tests
 * and the Length property use the drawn line, while snapping, extent, profiles, flipping and
 * flight-line conversion use the raw Polyline. The context menu starts coordinate editing,
 * direction flipping, elevation profiles and flight-line conversion, each gated by adjustability
 * and enabled extensions. The two static importers build layers from layer XML or KML nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class PolylineLayer : GraphicsElementLayer
    {
        // The tolerance for smoothing
        protected const double smoothingTolerance = 2;

        /// <summary>
        /// The polyline drawn in the current map and also to select themapablen.
        /// If no smoothing is enabled it is the polyline. Otherwiese this polyline
        /// is a smoothed version of the polyline
        /// </summary>
        protected DPolyline drawnPolyline;

        /// <summary>
        /// Profile window opened by OnCreateProfile; it is refreshed on geometry changes and closed
        /// when the layer is removed or a new profile is requested.
        /// </summary>
        protected ProfileForm form_Profile;

        public override decimal SortIndex
        {
            get { return 7; }
        }

        protected DPolyline Polyline
        {
            // Null whenever Geometry is unset or is not a DPolyline, which is why callers check it
            // before use.
            get { return Geometry as DPolyline; }
        }

        protected virtual DPolyline DrawnPolyline
        {
            get
            {
                // Returns null when there is no line, the raw line when Smoothing is off, and
                // otherwise a smoothed copy built once with smoothingTolerance and reused until
                // OnGeometryChanged clears it. Turning Smoothing off and on again reuses the
                // cached copy, which still matches the unchanged geometry.
                if (Polyline == null)
                    return null;
                if (!Smoothing)
                    return Polyline;
                if (drawnPolyline == null)
                    drawnPolyline = Polyline.CreateSmoothedVersion(PolylineLayer.smoothingTolerance);
                return drawnPolyline;
            }
        }

        // Use this constructor to finish creation of a derived layer
        public PolylineLayer(MapViewerManager main, string name, DPolyline polyline, Symbology symbology)
            : base(main, name, polyline)
        {
            // A null symbology is replaced by the default blue line symbology, so symbology is
            // never null once this constructor finishes and UpdateLayerIcon can use it.
            if (symbology == null)
                symbology = Symbology.GetDefaultLineSymbology("Blue", Color.Blue);

            this.symbology = symbology;
            UpdateLayerIcon();
        }

        // Use this constructor to only initialize
        protected PolylineLayer(MapViewerManager main, string name, DPolyline polyline)
            : base(main, name, polyline)
        { }

        public override void RemoveLayerInternal()
        {
            base.RemoveLayerInternal();
            // The profile form belongs to this layer, so it is closed with it; the IsDisposed
            // check skips a window the user has already closed.
            if (form_Profile != null && !form_Profile.IsDisposed)
            {
                form_Profile.Close();
                form_Profile = null;
            }
        }

        public override void UpdateLayerIcon()
        {
            // The same bitmap is used both as the overlay icon and as the tree-node icon.
            Bitmap b = symbology.GetPolylineIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            AddOverlayIcon(b);
            NodeIcon = new ImageIconDrawer(b);
        }

        public override bool CanRotate
        {
            get { return true; }
        }

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);
            // The profile window shows only the first part of the raw line, matching what
            // OnCreateProfile passed it.
            if (Polyline != null && form_Profile != null && !form_Profile.IsDisposed)
                form_Profile.RefreshForm(Polyline.Lines[0].Points);

            // Clears the smoothing cache so the next DrawnPolyline read smooths the new geometry,
            // not the old one.
            drawnPolyline = null;
        }

        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            // Hit tests use the line as drawn, so a smoothed line is selected where it appears on
            // screen.
            return DrawnPolyline;
        }

        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos,
            double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions)
        {
            if ((Main.GraphicsGroup.Snapping) && (Geometry != null))
            {
                // Only active and checked layers can be snapped
                if ((nodeStates == null) || (nodeStates.IsFullyChecked(this)))
                {
                    // Snapping works on the raw vertices; with Smoothing on both flags are false,
                    // so line snapping and vertex tracing are left out because the visible line no
                    // longer runs through those points.
                    DPolyline p = Polyline;
                    if (p != null)
                        // The tracing lines and snapping are not from the smoothed polyline
                        p.AddSnapPositions(pos, maxSnapDist,
                            (checkLines && !Smoothing && Main.GraphicsGroup.SnapLines), // Snaps to the lines
                            (!Smoothing && Main.GraphicsGroup.Tracing), // Snaps to the vertexes as tracing lines
                            this, snapPositions);
                }
            }
        }

        /// <summary>
        /// Trace lines from the base class come from the raw geometry, which does not match the
        /// screen while smoothing is on.
        /// </summary>
        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            List<DPolyline> lines)
        {
            // Only add the trace lines if we draw origin geometry
            if (!Smoothing)
                base.AddTraceLines(nodeStates, mapInfo, lines);
        }

        /// <summary>
        /// Called by a paint handler.
        /// </summary>
        /// <param name="nodeStates">The check states of the layers</param>
        /// <param name="mapInfo">The properties of map currently shown</param>
        /// <param name="renderer">The renderer to draw with</param>
        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // nodeStates is used here without a null check, unlike in GetMapExtent, so the
                // paint caller must pass a provider.
                if ((DrawnPolyline != null) && (nodeStates.IsChecked(this)) && IsInScaleRange(mapInfo.MapScale))
                {
                    float scaleMult = 1;
                    // With reference-scale rendering the multiplier is the reference scale over
                    // the current scale, e.g. 10000 / 20000 gives 0.5 at half the reference zoom;
                    // otherwise it stays 1.
                    if (referenceScaleRendering)
                        scaleMult = (float)(referenceScale / mapInfo.MapScale);

                    renderer.DrawGeometry(DrawnPolyline, mapInfo, symbology, scaleMult);

                    // Draw the label
                    if (symbology.ShowLabel)
                    {
                        // One label is drawn at each label point of the drawn line, converted from
                        // map to pixel coordinates and using the same multiplier as the line.
                        foreach (DVector2 mapLabelPt in DrawnPolyline.LabelPoints)
                            renderer.DrawLabel(GetReplacedText(), mapInfo.MapToPixelX(mapLabelPt.X), mapInfo.MapToPixelY(mapLabelPt.Y), 
                                mapInfo, symbology, scaleMult);
                    }
                }
            }
            catch (Exception e)
            {
                // A drawing error is handed to OnDrawException instead of leaving the paint
                // handler.
                OnDrawException(e);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (DrawnPolyline != null && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    // The selection outline uses the shared selection symbology from the viewing
                    // settings and no reference-scale multiplier.
                    renderer.DrawGeometry(DrawnPolyline, mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception e)
            {
                OnDrawException(e);
            }
        }

        /// <summary>
        /// Calculates the map extent of the layer and saves it internally. It is not
        /// done in the property as we don't want to get errors when the geometry is not already set.
        /// </summary>
        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // A null nodeStates counts as every layer being checked. The extent comes from the raw
            // line, so smoothing does not change it.
            if ((nodeStates == null) || (nodeStates.IsChecked(this)))
            {
                if (Polyline != null)
                    return Polyline.Extent;
            }
            // Return empty extent if geometry is empty
            return Extent.Empty;
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            // Without geometry no extra items are added.
            if (Geometry != null)
            {
                // Seperate make layer editable icons from coordinates specific icons
                contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                contextmenustrip.Items.Add(ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY,
                    OnShowCoordinates);

                if (IsLayerAdjustable)
                {
                    // Seperate make layer editable icons from flip directions line icons 
                    contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                    contextmenustrip.Items.Add(ResLibViewerStrings.Flip_Direction,
                        ResLibViewerImages.FlipLineDirection, OnFlipLineDirection);
                }

                if (Main.HasProperMapScale)
                {
                    // One shared separator precedes the profile items, added only if at least one
                    // of the two profile extensions is enabled.
                    if (Main.AppConfig.IsExtensionEnabled("DEMProfile") || Main.AppConfig.IsExtensionEnabled("MultiProfile"))
                        contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                    
                    if (Main.AppConfig.IsExtensionEnabled("DEMProfile"))
                        contextmenustrip.Items.Add(ResLibViewerStrings.Create_Height_Profile,
                            ResLibViewerImages.ElevationProfile, OnCreateProfile);

                    if (Main.AppConfig.IsExtensionEnabled("MultiProfile"))
                        contextmenustrip.Items.Add(ResLibViewerStrings.CreateMultiProfile,
                            ResLibViewerImages.MultiProfile, OnCreateMultiProfile);

                    // Add the direction lines to flight lines
                    if (Main.View3dExtensionEnabled)
                    {
                        // Flight-line conversion is offered only for a single-part line and only
                        // when both the 3D view and the AddData extension are enabled.
                        DPolyline p = Geometry as DPolyline;
                        if ((p != null) && (p.Lines.Length == 1) && (Main.AppConfig.IsExtensionEnabled("AddData")))
                        {
                            contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                            // This is supported only when only one line is in the 
                            contextmenustrip.Items.Add(ResLibViewerStrings.Convert_to_FlightLine,
                                ResLibViewerImages.FlightIcon, OnConvertToFlightLine);
                        }
                    }
                }

            }
        }

        private void OnConvertToFlightLine(object sender, EventArgs args)
        {
            try
            {
                string name = ResLibViewerStrings.FlightLine;
                // By default create the validation name with extracting everyting in round brackets
                name = Main.SuggestLayerName(name, true);
                if (!string.IsNullOrEmpty(name))
                {
                    Symbology sym = this.symbology.CreateCopy();
                    double? length, flightTimeMs;
                    // The flight time from GetMetricMeasures is converted to a whole number of
                    // thousands: if flightTimeMs divided by FlightPoint.DefaultFlightTime is
                    // 12345, dividing by 1000 gives 12.345, the ceiling is 13 and the result is
                    // 13000.
                    SpatRefHelpers.GetMetricMeasures(Geometry, out length, out flightTimeMs, false);
                    int ms = (int)(Math.Ceiling(flightTimeMs.Value / FlightPoint.DefaultFlightTime / 1000d)) * 1000;
                    // The new flight-line layer gets the same DPolyline object and a copy of this
                    // layer's symbology; this layer is left in place.
                    FlightLineLayer fl = new FlightLineLayer(Main, name, this.Geometry as DPolyline,
                        ms, false, sym);
                    Main.AddGraphicsLayers(new BaseGraphicsLayer[] { fl });
                }
            }
            catch (Exception ex)
            {
                // Any error during conversion is logged and no layer is added.
                GlobalLog.LogError(ex);
            }
        }

        // The event handling if a multi profile shall be created
        protected virtual void OnCreateMultiProfile(object sender, EventArgs args)
        {
            // A line of zero total length is ignored, and only its first part is passed to the
            // multi-profile tool after the DEM layer setting is confirmed.
            if ((Polyline != null) && (Polyline.TotalLength > 0))
            {
                Main.ConfirmDemLayerSet();

                MultiProfileTool.CreateMultiProfile(Main, Polyline.Lines[0]);
            }
        }

        private void OnShowCoordinates(object sender, EventArgs args)
        {
            using (CoordinatesForm f = new CoordinatesForm(Main, Geometry, this.IsLayerAdjustable, null))
            {
                // Geometry is replaced only when the dialog ends with OK; an undo entry holding
                // the current geometry is recorded first, so undo can restore it.
                if (GuiHelpers.ShowDialogEx(f) == System.Windows.Forms.DialogResult.OK)
                {
                    Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this, Geometry, OrigGeometry));
                    Geometry = f.ResultGeometry;
                    Main.RefreshMaps(UsedDrawPhasesEx);
                }
            }
        }

        private void OnFlipLineDirection(object sender, EventArgs args)
        {
            // The undo entry must be created before Geometry is reassigned, because it captures
            // the current Geometry as the state to return to.
            DPolyline p = Polyline.CreateReversedPolyline();
            Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this, Geometry, OrigGeometry));
            Geometry = p;
            Main.RefreshMaps(UsedDrawPhasesEx);
        }

        protected virtual void OnCreateProfile(object sender, EventArgs args)
        {
            try
            {
                // These notices only inform: the profile is still built from the first part of the
                // raw line, whatever the number of parts or the smoothing state.
                if (Polyline.Lines.Length > 1)
                    MessageBoxEx.Show(ResLibViewerStrings.Only_first_part_is_used_for_Profile, 
                        ResLibViewerStrings.Create_Height_Profile, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

                if (Smoothing)
                    MessageBoxEx.Show(ResLibViewerStrings.Smoothing_is_not_considered_for_create_the_profile_line,
                        ResLibViewerStrings.Create_Height_Profile, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

                // At most one profile window is kept per layer; an open one is closed before the
                // new one replaces it.
                if (form_Profile != null && !form_Profile.IsDisposed)
                    form_Profile.Close();
                form_Profile = new ProfileForm(null, Main);
                Main.ConfirmDemLayerSet();
                form_Profile.ShowOnTopOf(Main.Form);
                // The form is shown before it is filled with the points of the first line part.
                form_Profile.RefreshForm(Polyline.Lines[0].Points);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        public override SymbologyPropertyType SymbPropType
        {
            get { return SymbologyPropertyType.Polyline; }
        }

        [PropGrid]
        [Category("Geometry")]
        public string Length
        {
            get
            {
                // Reports the drawn line, so with Smoothing on it is the smoothed length. When no
                // metric string can be built, the raw TotalLength in map units is shown instead.
                if (DrawnPolyline == null)
                    return "0";
                string s = SpatRefHelpers.GetMetricLengthString(DrawnPolyline, Main.FeatureEditingSettings.LengthUnit);
                if (string.IsNullOrEmpty(s))
                    s = DrawnPolyline.TotalLength.ToString();
                return s;
            }
        }

        [PropGrid]
        [Category("Symbology")]
        public bool Smoothing { get; set; }

        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            // KML export writes this layer's symbology as a polyline style.
            return kmlExport.ExportPolylineStyle(symbology);
        }

        /// <summary>
        /// Creates a new polyline layer from xml node
        /// </summary>
        /// <param name="importSettings"></param>
        /// <param name="xmlNode"></param>
        /// <param name="errorLogger"></param>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // The name starts as the unnamed text and is replaced only if the Name attribute is
            // imported.
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref name, errorLogger);
            // Geometry that is not a DPolyline becomes null here, and the layer is then created
            // without a line.
            DPolyline polyline = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPolyline;

            // Create the new layer
            PolylineLayer layer = new PolylineLayer(importSettings.Main, name, polyline, null);

            // Import and apply the layer properties and symbology
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DPolyline polyline = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPolyline;
            Symbology symb;
            // Without a KML style a plain new Symbology is used; being non-null, it does not get
            // the blue default from the constructor.
            if (!kmlImport.TryGetSymbology(node, out symb, errorLogger))
                symb = new Symbology();

            PolylineLayer layer = new PolylineLayer(kmlImport.MapViewerManager, name, polyline, symb);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            // Import the description
            string description = null;
            // The description is set only when the optional description value is present in the
            // node.
            if (XmlHelper.importOptionalValue<string>(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
                layer.Description = description;

            return layer;
        }
    }
}
