/*
 * Represents a single map point as a layer that is drawn in the 2D map and, when height-aware, in
 * the 3D view. Its geometry is either a point or a polyline: the first vertex is the anchor used
 * for position, extent and height, and the last vertex is where the symbol and label are drawn,
 * joined by a leader line when the point is disentangled. The absolute height comes from Height,
 * plus a terrain height cached from Main and refreshed through DEM-change events while relative
 * heights are in use. The same position feeds 2D drawing, 3D rendering, ray picking, shadow bounds
 * and the viewshed and fly-to features. Import code maps XML, KML and an older 3D property set
 * onto the current symbology.
 */
namespace QUARONEX.LibViewer.Layer
{
    using QUARONEX.LibGo.Data.GDI;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Numerics;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.PropertyBag.Helpers;
    using QUARONEX.LibGo.UndoRedo;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
    using QUARONEX.LibGo.WinForms.UITypeEditors;
    using QUARONEX.LibGo.Xml;
    using QUARONEX.LibViewer.Helpers;
    using QUARONEX.LibViewer.Rendering;
    using QUARONEX.LibViewer.View3D;
    using QUARONEX.LibViewer.View3D.Animation;
    using QUARONEX.LibViewer.View3D.Controls;
    using QUARONEX.LibViewer.View3D.Effects;
    using QUARONEX.LibViewer.View3D.Enums;
    using QUARONEX.LibViewer.View3D.Helpers;
    using QUARONEX.LibViewer.View3D.Helpers.Rendering;
    using QUARONEX.LibViewer.View3D.Mathematics;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.IO;
    using System.Linq;
    using System.Numerics;
    using System.Windows.Forms;
    using System.Xml;
    using Vortice.Direct3D11;
    using Vortice.Mathematics;
    using Color = System.Drawing.Color;
    using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
    using GLibGeometryHelpers = QUARONEX.LibGo.Vector.Helpers.GeometryHelpers;

    public class PointLayer : GraphicsElementLayer, QUARONEX.LibViewer.View3D.Helpers.IMovable
    {
        /// <summary>
        /// Marker for "no terrain height known". Point3D never adds it to Height, and GetDemHeight
        /// returns it when no lookup has succeeded yet.
        /// </summary>
        public const double NoDataHeight = -32768;

        #region internal variables

        /// <summary>
        /// Last terrain height found under Point. It is kept after a failed lookup so it can stand
        /// in, and it is written to and read from layer XML.
        /// </summary>
        private QUARONEX.LibGo.Helpers.Cached<double> cachedDemHeight;

        #endregion internal
        /// <summary>
        /// Set by geometry changes, DEM changes and turning relative heights on, so the next
        /// GetDemHeight asks Main again instead of using the cached value.
        /// </summary>
        private bool cachedDemHeightNeedsUpdate = true;

        private bool intermediateDisentanglePoint = true;

        public enum DisentangleType
        {
            Top,
            Bottom,
            Left,
            Right,
            Circle
        }

        #region internal variables

        /// <summary>
        /// Leader-line polyline kept from disentangling; this file never reads it.
        /// </summary>
        private QUARONEX.LibGo.Vector.DPolyline lastDisentangleLine;

        /// <summary>
        /// Tracks whether OnDemsChanged is currently subscribed to Main.DemsChangedEvent, so
        /// subscribing and unsubscribing happen once per change of state.
        /// </summary>
        private bool usesRelativeHeight;

        /// <summary>
        /// Built on first 3D render or label pick. It is disposed on property edits so the label
        /// picks up new text and symbology.
        /// </summary>
        private SingleLabelCache labelCache;

        /// <summary>
        /// Lazily acquired 3D symbol for Symbology.PointSymbol3D. It is shared by render, picking
        /// and shadow-bound code and replaced through SetSymbologyResource.
        /// </summary>
        protected QUARONEX.LibGo.Helpers.SharedUsage<QUARONEX.LibViewer.View3D.Helpers.Symbols.MultiPointSymbol3DResource> pointSymbolResource;

        #endregion internal variables

        public override decimal SortIndex => 6;

        /// <summary>
        /// the point of a layer (either directly or from a geometry (line or polygon))
        /// </summary>
        public DPoint Point
        {
            get
            {
                // A disentangled point is a polyline from anchor to symbol position, so the anchor
                // is its first vertex. Only the first part of the polyline is read.
                var line = this.Geometry as DPolyline;
                if (line != null)
                {
                    return new DPoint(line.Lines[0].Points[0], this.Geometry.SpatRef);
                }
                // Any geometry that is neither a polyline nor a point gives null, which the
                // callers below check before use.
                return this.Geometry as DPoint;
            }
        }

        public override QUARONEX.LibGo.Vector.DGeometry GetInfoGeometry()
        {
            return new DPoint(Point3D, Main.SpatialReference, IsZAware);
        }

        protected double GetDemHeight()
        {
            // A cached value is reused until a geometry change, DEM change or relative-height
            // switch sets the update flag.
            if (cachedDemHeight != null && !cachedDemHeightNeedsUpdate)
            {
                return cachedDemHeight.Value;
            }
            // A failed lookup keeps the previous cached height if there is one, otherwise
            // NoDataHeight. The flag is still cleared, so no new query happens until something
            // marks the cache dirty again.
            if (!Main.TryGetPointHeight(this.Point.Vec2, out double height))
            {
                height = cachedDemHeight?.Value ?? NoDataHeight;
            }
            cachedDemHeight = height;
            cachedDemHeightNeedsUpdate = false;
            return height;
        }
        public DVector3 Point3D
        {
            get
            {
                // Non-Z-aware layers lie at Z = 0. Z-aware layers use Height, which is absolute
                // unless RelativeHeights adds the terrain height, e.g. Height 2 over terrain 450
                // gives Z 452.
                DVector2 p = this.Point.Vec2;
                if (IsZAware)
                {
                    var h = Height;
                    if (RelativeHeights)
                    {
                        double demHeight = GetDemHeight();
                        // With no known terrain height, Height is used alone as the absolute Z
                        // instead of being offset by -32768.
                        if (demHeight != NoDataHeight)
                        {
                            h += demHeight;
                        }
                    }
                    return new DVector3(p.X, p.Y, h);
                }
                return new DVector3(p.X, p.Y, 0);
            }
        }

        /// <summary>
        /// the point of a layer (either directly or from a geometry (line or polygon))
        /// </summary>
        public DPoint OrigPoint
        {
            get
            {
                // Same anchor rule as Point, applied to OrigGeometry; this is what KML export
                // writes.
                DPolyline line = this.OrigGeometry as DPolyline;
                if (line != null)
                {
                    return new DPoint(line.Lines[0].Points[0], this.OrigGeometry.SpatRef);
                }
                return this.OrigGeometry as DPoint;
            }
        }

        protected override DGeometry KmlExportGeometry => this.OrigPoint;

        protected DPoint DrawPoint
        {
            get
            {
                // Opposite end from Point: the last vertex of the first line is where the symbol
                // sits after disentangling, so drawing and selection use this position.
                DPolyline line = this.Geometry as DPolyline;
                if (line != null)
                {
                    return new DPoint(line.Lines[0].Points[line.Lines[0].Points.Length - 1], this.Geometry.SpatRef);
                }
                return this.Geometry as DPoint;
            }
        }

        #region public ui properties

        [PropGrid, Category("Geometry"), NotImportable, NotExportable]
        public double XCoordinate
        {
            get
            {
                if (this.Point == null)
                {
                    return 0;
                }
                return this.Point.X;
            }
            set
            {
                // Changing a coordinate rebuilds a plain point from the anchor, which drops any
                // leader line. That is why disentangling is switched off here, and why nothing
                // happens when the value is unchanged or there is no point.
                if (this.Point != null && this.Point.X != value)
                {
                    DPointBuilder pb = this.Point.CreatePointBuilder();
                    pb.X = value;
                    Geometry = pb.BuildPoint();
                    disentangle = false;
                }
            }
        }

        [PropGrid, Category("Geometry"), NotImportable, NotExportable]
        public double YCoordinate
        {
            get
            {
                if (this.Point == null)
                {
                    return 0;
                }
                return this.Point.Y;
            }
            set
            {
                // Same as XCoordinate: a new plain point replaces any polyline and disentangling
                // ends.
                if (this.Point != null && this.Point.Y != value)
                {
                    DPointBuilder pb = this.Point.CreatePointBuilder();
                    pb.Y = value;
                    Geometry = pb.BuildPoint();
                    disentangle = false;
                }
            }
        }

        [PropGrid]
        public bool Disentangle { get => disentangle; set => disentangle = value; }

        [PropGrid]
        public bool IntermediateDisentanglePoint
        {
            get
            {
                // True only while the flag is set and the leader line has a bend, i.e. more than
                // anchor and symbol vertices; for example anchor, bend and symbol make three
                // points. The property has no setter here.
                if (intermediateDisentanglePoint && this.Geometry is DPolyline line)
                {
                    return line.PointCount > 2;
                }
                return false;
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public MultiPen DisentangleLine
        {
            get
            {
                // The leader-line pen is stored in the symbology's LinePen, so it is drawn with
                // the rest of the symbology when disentangled.
                return this.symbology.LinePen;
            }
            set
            {
                this.symbology.LinePen = value;
            }
        }

        /// <summary>
        /// Shared with DisentangleLayers and drawing: when set, the full polyline is drawn as a
        /// leader line before the symbol.
        /// </summary>
        protected bool disentangle;
    
        private double height;

        [PropGrid, Category("Geometry")]
        public double Height
        {
            get => height;
            set
            {
                // Raising a geometry change marks the terrain cache dirty and refreshes shadows,
                // because Point3D depends on Height.
                if (height != value)
                {
                    height = value;
                    OnGeometryChanged(Geometry);
                }
            }
        }

        private bool relativeHeights;

        [PropGrid, Category("Geometry")]
        public bool RelativeHeights
        {
            get => relativeHeights;
            set
            {
                if (relativeHeights != value)
                {
                    // The subscription to DEM changes follows the combined state, so it is updated
                    // before the geometry change is raised.
                    relativeHeights = value;
                    checkRelativeHeightUsage();
                    OnGeometryChanged(Geometry);
                }
            }
        }

        private bool isZAware;

        /// <summary>
        /// Are geometry height usable in Map or only for 3D ?
        /// </summary>
        [PropGrid, Browsable(false), Category("Geometry")]
        public bool IsZAware
        {
            get => isZAware;
            set
            {
                if (isZAware != value)
                {
                    // Turning Z awareness on or off also starts or stops terrain tracking, since
                    // relative heights only apply to Z-aware layers. The icon gains or loses its Z
                    // overlay.
                    isZAware = value;
                    checkRelativeHeightUsage();
                    OnGeometryChanged(Geometry);
                    UpdateLayerIcon();
                }
            }
        }

        private bool useForViewShed;

        [PropGrid, Browsable(false), Category("Viewshed")]
        public bool UseForViewShed
        {
            get => useForViewShed;
            set
            {
                // Enabling the viewshed forces Z awareness, because a viewshed needs a 3D
                // position; disabling it leaves IsZAware as it is.
                useForViewShed = value;
                if (useForViewShed)
                {
                    this.IsZAware = true;
                }
                // Asks the base layer to recheck whether this point lies in the 3D extent, since
                // viewshed layers are treated as always inside once 3D starts.
                checkView3DExtent = true;
                UpdateLayerIcon();
            }
        }

        [Obsolete("Fallback for 1.6.6-rc1")]
        [PropGrid, Browsable(false), NotExportable]
        public double StartHeight
        {
            // Legacy alias of Height kept for importing older projects.
            get
            {
                return this.Height;
            }
            set
            {
                // The legacy value is ignored for model and viewpoint layers, which keep their own
                // Height.
                if (this is ModelLayer || this is ViewPointLayer)
                {
                    return;
                }
                this.Height = value;
            }
        }

        #region ViewShed Properties

        private double minViewShedAngle = 0.0;

        private double maxViewShedAngle = 0.0;

        [PropGrid, Category("Viewshed")]
        public double MinViewShedAngle
        {
            get
            {
                return minViewShedAngle;
            }
            set
            {
                // Both angles go through NormalizeAngle on every set, so stored values are already
                // normalized when read.
                minViewShedAngle = GLibGeometryHelpers.NormalizeAngle(value);
            }
        }

        [PropGrid, Category("Viewshed")]
        public double MaxViewShedAngle
        {
            get
            {
                return maxViewShedAngle;
            }
            set
            {
                maxViewShedAngle = GLibGeometryHelpers.NormalizeAngle(value);
            }
        }

        private double? maxViewDistance;

        [PropGrid, Category("Viewshed")]
        public double? MaxViewDistance
        {
            get { return maxViewDistance; }
            set
            {
                // Null is a valid value and is stored as given.
                maxViewDistance = value;

            }
        }

        private double viewshedVerticalFov = 90;

        [PropGrid, Category("Viewshed"), NumberEditorInfo(1, 120)]
        public double ViewshedVerticalFov
        {
            get { return viewshedVerticalFov; }
            set
            {
                // Clamped to the same 1..120 range the editor declares; for example 150 is stored
                // as 120 and 0 as 1.
                if (value < 1)
                {
                    value = 1;
                }
                if (value > 120)
                {
                    value = 120;
                }
                viewshedVerticalFov = value;
            }
        }
        #endregion

        #region 3D

        private float labelPriority3D = 0;

        [PropGrid, Category("Symbology3D"), Browsable(false)]
        public float LabelPriority3D
        {
            get
            {
                return this.labelPriority3D;
            }
            set
            {
                this.labelPriority3D = value;
            }
        }

        private bool hideLabelWithSymbol;

        [PropGrid, Category("Symbology3D"), Browsable(false)]
        public bool HideLabelWithSymbol
        {
            get
            {
                return hideLabelWithSymbol;
            }
            set
            {
                hideLabelWithSymbol = value;
            }
        }

        #endregion

        #endregion public ui properties

        public PointLayer(MapViewerManager main, string name, DGeometry geometry, Symbology symbology)
            : base(main, name, geometry, false)
        {
            // A null symbology becomes a default one; ImportLayerFromXml relies on this by passing
            // null.
            if (symbology == null)
            {
                symbology = new Symbology();
            }
            this.symbology = symbology;

            // A polyline geometry means the layer arrives already disentangled, so its leader line
            // is drawn.
            if (this.Geometry is QUARONEX.LibGo.Vector.DPolyline)
            {
                this.disentangle = true;
            }
            // Height starts at the viewer eye height. If that differs from the field's default 0,
            // the setter raises a geometry change during construction.
            this.Height = main.ViewingSettings.EyeHeight;
            this.UpdateLayerIcon();
        }



        public override bool UseSymbology3D
        {
            get
            {
                // 3D symbology is offered only for Z-aware layers while the 3D viewer is open.
                return isZAware && Main.Is3dViewerOpen;
            }
        }

        public override void View3DStarted(View3DSession session)
        {
            base.View3DStarted(session);
            // Viewshed layers always count as inside the 3D extent, so the "view from point" menu
            // entry can appear for them.
            if (useForViewShed)
            {
                isIn3DExtent = true;
            }
        }

        protected override void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip,
            IMapControl mapControl)
        {
            base.createZoomToContextMenuItems(contextMenuStrip, mapControl);

            // The "view from point" entry needs a ViewerControl, an enabled viewshed and a point
            // inside the 3D extent. It flies there first and then gives focus back to the control.
            if (mapControl is ViewerControl && UseForViewShed && isIn3DExtent)
            {
                contextMenuStrip.Items.Add(ResLibViewerStrings.View_from_Point, ResLibViewerImages.ViewPoint,
                    (s, e) =>
                    {
                        FlyToPoint();
                        mapControl.Focus();
                    });
            }
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            // Shows just one entry, whose text and handler depend on the current disentangle
            // state, so the menu always offers the opposite of that state.
            if (AllowDisentangle)
            {
                contextmenustrip.Items.Add(new ToolStripSeparator());
                if (this.disentangle)
                {
                    contextmenustrip.Items.Add(ResLibViewerStrings.Disentangle + " " + ResLibViewerStrings.Off,
                    null, OnDisentangleOff);
                }
                else
                {
                    contextmenustrip.Items.Add(ResLibViewerStrings.Disentangle + " " + ResLibViewerStrings.On,
                    null, OnDisentangleOn);
                }
            }
        }

        /// <summary>
        /// Moves the symbols of the points apart: each point gets a leader line from its anchor to
        /// a new symbol position in a row above or below, a column left or right of the group, or
        /// on a circle around it. All changes form one undo operation.
        /// </summary>
        public static void DisentangleLayers(IEnumerable<PointLayer> layers, DisentangleType type, IMapControl mapControl)
        {
            // Layers that are not adjustable or have no point are skipped. The remaining points
            // are sorted in place, so input order does not matter.
            var points = layers.Where(l => l.AllowDisentangle && l.Point != null).ToList();
            if (points.Count == 0)
                return;
            var main = mapControl.Main;
            // The bounding extent of all anchors gives the group center and the edges that the
            // rows and columns are placed beyond.
            Extent extent = Extent.Empty;
            foreach (var p in points)
                extent.Include(p.Point.Vec2);
            // Symbols are set 40 pixels apart, or spread over the group's own size without a map.
            double step = mapControl is MapControl mc ? 40 * mc.MapInfo.CellSize.X : Math.Max(Math.Max(extent.Width, extent.Height) / points.Count, 1);
            DVector2 center = extent.Center;
            switch (type)
            {
                case DisentangleType.Top:
                case DisentangleType.Bottom:
                    // Sorting rows by X keeps the left-to-right order of the anchors in the row of
                    // symbols, so leader lines do not cross each other.
                    points.Sort((a, b) => a.Point.X.CompareTo(b.Point.X));
                    break;
                case DisentangleType.Left:
                case DisentangleType.Right:
                    // Sorting by Y descending lists points from top to bottom. Column targets use
                    // center.Y - offset, so a higher index goes further down and the order is
                    // kept.
                    points.Sort((a, b) => b.Point.Y.CompareTo(a.Point.Y));
                    break;
                default:
                    // Circle placement sorts by the angle of each anchor around the extent center.
                    points.Sort((a, b) => Math.Atan2(a.Point.Y - center.Y, a.Point.X - center.X).CompareTo(Math.Atan2(b.Point.Y - center.Y, b.Point.X - center.X)));
                    break;
            }
            // The circle radius is at least half the larger extent side and at least large enough
            // for n symbols to be one step apart, plus two steps of clearance; for example 4
            // points, step 25, extent 100 give max(50, 15.9) + 50 = 100.
            double radius = Math.Max(Math.Max(extent.Width, extent.Height) / 2, step * points.Count / (2 * Math.PI)) + 2 * step;
            // All geometry changes go into one undo operation. StopOperation is in finally so the
            // operation is closed even if a layer throws.
            main.UndoRedoManager.StartOperation();
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    var layer = points[i];
                    // For a layer that is already disentangled, Point is the first vertex of its
                    // polyline, so repeating the command keeps the original anchor.
                    DVector2 anchor = layer.Point.Vec2;
                    // Offsets are centered on the group; with 4 points they are -1.5, -0.5, 0.5
                    // and 1.5 steps.
                    double offset = (i - (points.Count - 1) / 2.0) * step;
                    DVector2 target = type switch
                    {
                        DisentangleType.Top => new DVector2(center.X + offset, extent.Max.Y + 2 * step),
                        DisentangleType.Bottom => new DVector2(center.X + offset, extent.Min.Y - 2 * step),
                        DisentangleType.Left => new DVector2(extent.Min.X - 2 * step, center.Y - offset),
                        DisentangleType.Right => new DVector2(extent.Max.X + 2 * step, center.Y - offset),
                        _ => new DVector2(center.X + radius * Math.Cos(2 * Math.PI * i / points.Count), center.Y + radius * Math.Sin(2 * Math.PI * i / points.Count)),
                    };
                    // The old geometry is captured before replacement so the undo entry can
                    // restore it.
                    DGeometry oldGeometry = layer.Geometry;
                    layer.Geometry = new DPolyline(System.Collections.Immutable.ImmutableArray.Create(anchor, target), layer.Geometry.SpatRef);
                    layer.disentangle = true;
                    // Recorded with the new and old geometry after the change has been applied to
                    // the layer.
                    main.UndoRedoManager.AddUndo(new QUARONEX.LibGo.UndoRedo.GeometryChangeOperation(layer, layer.Geometry, oldGeometry));
                    // Disentangle-dependent properties such as DisentangleLine become browsable
                    // now that disentangle is set.
                    layer.UpdatePropertyVisibility();
                }
            }
            finally
            {
                main.UndoRedoManager.StopOperation();
            }
            // One refresh after all layers are changed instead of one per layer.
            main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground);
        }

        private void OnDisentangleOff(object sender, EventArgs e)
        {
            // Goes through the property's undo path by name. Visibility is refreshed after it
            // because the leader-line properties depend on the flag.
            this.ChangePropertyWithUndo(@"Disentangle", false);
            this.UpdatePropertyVisibility();
            Main.RefreshMaps(this.UsedDrawPhases);
        }

        private void OnDisentangleOn(object sender, EventArgs e)
        {
            this.ChangePropertyWithUndo(@"Disentangle", true);
            this.UpdatePropertyVisibility();
            Main.RefreshMaps(this.UsedDrawPhases);
        }

        public override void UpdateLayerIcon()
        {
            Bitmap icon;
            // An empty 2D symbol shows a text icon when any label is on; otherwise, like a
            // non-empty symbol, it uses the point icon.
            if (this.symbology.PointSymbol.IsEmpty)
            {
                if (this.symbology.ShowLabel || symbology.ShowLabel3D)
                {
                    icon = this.symbology.GetTextLabelIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
                }
                else
                {
                    icon = this.symbology.GetPointIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
                }
            }
            else
            {
                icon = this.symbology.GetPointIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            }
            // The viewshed overlay takes precedence over the Z-aware overlay, and viewpoint layers
            // never get the Z-aware overlay.
            if (useForViewShed)
            {
                icon.DrawOverlayIcon(ResLibViewerImages.ViewShedLayerIcon, OverlayIconPosition.BottomRight, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);
            }
            else if (isZAware && !(this is ViewPointLayer))
            {
                icon.DrawOverlayIcon(ResLibViewerImages.overlayZAware, OverlayIconPosition.TopLeft, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);
            }
            this.AddOverlayIcon(icon);
            // The same bitmap, with overlays drawn on it, becomes the tree node icon.
            this.NodeIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.ImageIconDrawer(icon);
        }

        public override bool CanRotate => true;

        /// <summary>
        /// 3D drawing is only offered for Z-aware layers, matching WorldBBox, which is empty
        /// otherwise.
        /// </summary>
        public override bool CanDraw3D => isZAware;

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (this.DrawPoint != null)
                {
                    // Only an explicitly checked state counts, and the layer must be within its
                    // scale range.
                    if (nodeStates.IsChecked(this) == true && IsInScaleRange(mapInfo.MapScale))
                    {
                        float refSizeFactor = 1;
                        if (referenceScaleRendering)
                        {
                            // Symbols scale with the map relative to the reference scale; for
                            // example reference 1:5000 shown at 1:10000 gives a factor of 0.5.
                            refSizeFactor = (float)(referenceScale / mapInfo.MapScale);
                        }
                        if (this.disentangle)
                        {
                            // The leader line is drawn before the symbol so the symbol stays on
                            // top of it.
                            renderer.DrawGeometry(this.Geometry, mapInfo, this.symbology, refSizeFactor);
                        }
                        renderer.DrawGeometry(this.DrawPoint, mapInfo, this.symbology, refSizeFactor);

                        if (this.symbology.ShowLabel)
                        {
                            int x, y;
                            // The label is placed at the pixel of the displaced symbol position,
                            // not at the anchor.
                            mapInfo.MapToPixel(this.DrawPoint.X, this.DrawPoint.Y, out x, out y);
                            renderer.DrawLabel(GetReplacedText(), x, y, mapInfo, this.symbology, refSizeFactor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Drawing errors are handed to OnDrawException instead of escaping the draw call.
                this.OnDrawException(ex);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (this.DrawPoint != null && this.IsSelected && nodeStates.IsChecked(this) == true && IsInScaleRange(mapInfo.MapScale))
                {
                    // Only the symbol position is highlighted, not the leader line, using the
                    // shared selection symbology.
                    renderer.DrawGeometry(this.DrawPoint, mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception ex)
            {
                this.OnDrawException(ex);
            }
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // A null state provider means the check state is ignored and the extent is always
            // reported.
            if (nodeStates == null || nodeStates.IsChecked(this) == true)
            {
                if (this.Point != null)
                {
                    // The extent covers only the anchor, not the displaced symbol or its leader
                    // line.
                    return this.Point.Extent;
                }
            }
            return Extent.Empty;
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Point;

        protected override PropBag createPropBag()
        {
            PropBag result = base.createPropBag();
            if (result != null)
            {
                // Gives the DisentangleLine editor access to the application's symbol lists;
                // skipped when the base returns no property bag.
                result["DisentangleLine"].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
            }
            return result;
        }

        public virtual bool AllowDisentangle => IsLayerAdjustable;

        #region private/protected methods

        private void checkRelativeHeightUsage()
        {
            // Relative heights only take effect when both flags are set.
            bool usesRelative = relativeHeights && isZAware;
            // Acting only on transitions keeps exactly one subscription while relative heights are
            // used, and none otherwise.
            if (usesRelative != usesRelativeHeight)
            {
                usesRelativeHeight = usesRelative;
                if (usesRelative)
                {
                    // Turning relative heights on forces a fresh terrain lookup instead of reusing
                    // a possibly outdated value.
                    cachedDemHeightNeedsUpdate = true;
                    Main.DemsChangedEvent += OnDemsChanged;
                }
                else
                {
                    Main.DemsChangedEvent -= OnDemsChanged;
                }
            }
        }

        public override void RemoveLayerInternal()
        {
            base.RemoveLayerInternal();
            // A removed layer stops listening to DEM changes. OnAddingToTree subscribes it again
            // if it is added back.
            if (usesRelativeHeight)
            {
                usesRelativeHeight = false;
                Main.DemsChangedEvent -= OnDemsChanged;
            }
        }

        protected override void OnAddingToTree()
        {
            base.OnAddingToTree();
            // Restores the DEM subscription for a layer added to the tree with relative heights
            // already on.
            checkRelativeHeightUsage();
        }
        protected virtual void OnDemsChanged(MapViewerManager manager)
        {
            // Any DEM change invalidates the cached terrain height. A geometry change is raised
            // only if Point3D actually depends on it.
            cachedDemHeightNeedsUpdate = true;
            if (RelativeHeights)
            {
                OnGeometryChanged(Geometry);
            }
        }
           

        protected override IUndoRedoOperation CreatePropertyChangeUndo(PropBag.APropSpec propSpec)
        {
            // The coordinate setters replace the whole geometry, so their undo is a geometry
            // change built from Geometry and OrigGeometry instead of the base per-property undo.
            if (propSpec.Name == "XCoordinate" || propSpec.Name == "YCoordinate")
            {
                return new GeometryChangeOperation(this, this.Geometry, this.OrigGeometry);
            }
            return base.CreatePropertyChangeUndo(propSpec);
        }

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);
            // Every move needs a new terrain lookup, since the cached height belongs to the old
            // position.
            cachedDemHeightNeedsUpdate = true;
            // Shadow maps and viewsheds are rebuilt only when this layer casts shadows and the 3D
            // viewer is open.
            if (IsCastAndReceiveShadowsActive() && Main.Is3dViewerOpen)
            {
                Main.View3dExtension.Session.InvalidateShadowMapsAndViewsheds();
            }
            if (Geometry is DPolyline line && line.PointCount > 2)
            {
                // A leader line with a bend turns the intermediate-point flag back on and notifies
                // the property grid.
                this.intermediateDisentanglePoint = true;
                this.propBag?.OnPropBagChanged();
            }
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // Height and RelativeHeights are only meaningful for Z-aware layers.
            propBag["Height"].Browsable = propBag["RelativeHeights"].Browsable = IsZAware;
            propBag["MinViewShedAngle"].Browsable = propBag["MaxViewShedAngle"].Browsable = propBag["MaxViewDistance"].Browsable = propBag["ViewshedVerticalFov"].Browsable =
                UseForViewShed;
            // The later assignment overrides the vertical FOV visibility just set above, adding
            // the Z-aware, open 3D viewer and non-zero angle conditions.
            propBag["ViewshedVerticalFov"].Browsable = UseForViewShed && isZAware && Main.Is3dViewerOpen && (MinViewShedAngle != 0 || MaxViewShedAngle != 0);
            // The viewshed switch also needs a Z-aware layer, a proper map scale and the viewshed
            // extension being enabled.
            propBag["UseForViewShed"].Browsable = IsZAware && Main.HasProperMapScale && Main.AppConfig.IsExtensionEnabled("ViewshedVisualization");
            propBag["Disentangle"].Browsable = AllowDisentangle;
            // Leader-line settings are visible only while disentangled.
            propBag["IntermediateDisentanglePoint"].Browsable = disentangle;
            propBag["DisentangleLine"].Browsable = disentangle;
            // Shadows are offered only for Z-aware, non-viewshed layers with a 3D symbol in an
            // open 3D viewer.
            propBag["CastAndReceiveShadows"].Browsable = Main.Is3dViewerOpen && !UseForViewShed && this.IsZAware && !symbology.PointSymbol3D.IsEmpty;
            propBag["LabelPriority3D"].Browsable = Main.Is3dViewerOpen && symbology.ShowLabel3D;
            propBag["HideLabelWithSymbol"].Browsable = Main.Is3dViewerOpen && symbology.ShowLabel3D && SymbPropType == SymbologyPropertyType.Point;
        }

        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            return kmlExport.ExportIcon(this.symbology);
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            var node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            // The last known terrain height is saved with relative-height layers so it can stand
            // in after import.
            if (IsZAware && RelativeHeights && cachedDemHeight != null)
            {
                XmlHelper.exportValue(exportSettings, XmlDoc, node, "DEMHeight", cachedDemHeight.Value);
            }
            return node;
        }

        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            // The imported value fills the cache but the update flag stays set, so GetDemHeight
            // still queries the terrain. The imported value is only used if that lookup fails.
            if (IsZAware && RelativeHeights)
            {
                double height = 0;
                if (XmlHelper.importOptionalValue(importSettings, xmlNode, @"DEMHeight", ref height, errorLogger))
                {
                    cachedDemHeight = height;
                }
            }
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // A missing Name attribute leaves the default unnamed text.
            string name = QUARONEX.LibGo.ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var geom = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);
            // Null symbology makes the constructor create a default one; saved properties are
            // applied afterwards.
            PointLayer layer = new PointLayer(importSettings.Main, name, geom, null);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }

        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node ,errorLogger);
            var geom = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger);
            // A node without readable symbology gets a default one.
            if (!kmlImport.TryGetSymbology(node, out var symb, errorLogger))
            {
                symb = new Symbology();
            }
            // Only point geometries are kept; any other KML geometry type becomes null here.
            PointLayer layer = new PointLayer(kmlImport.MapViewerManager, name, geom as DPoint, symb);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string desc = null;
            // The KML description is optional and only overwrites Description when present.
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, @"description", ref desc, errorLogger))
            {
                layer.Description = desc;
            }
            return layer;
        }

        #endregion private

        /// <summary>
        /// Move/Drive to location (and add height)
        /// </summary>
        /// <param name="newPos"></param>
        public void MoveTo(DVector3 newPos)
        {
            // A viewshed observer stands at eye height above the given position; for example
            // ground Z 300 with eye height 1.7 gives 301.7.
            if (UseForViewShed)
            {
                newPos.Z += Main.ViewingSettings.EyeHeight;
            }
            // Relative heights are turned off before Height is set, so the new Z is used as an
            // absolute height and no terrain height is added.
            RelativeHeights = false;
            Geometry = new DPoint(newPos, Main.SpatialReference);
            Height = newPos.Z;
            Main.RefreshMapsIfNeeded(this, UsedDrawPhases);
        }

        public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution,
            ref bool viewDependent)
        {
            // Only Z-aware layers that cast shadows contribute. The symbol resource is acquired on
            // demand because this can run before the first render.
            if (isZAware && IsCastAndReceiveShadowsActive())
            {
                var session = Main.View3dExtension.Session;
                if (pointSymbolResource == null)
                    SetSymbologyResource(session);
                QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolSize pointSize = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolSize();
                pointSymbolResource.Resource.GetSymbolSize(ref pointSize);
                float maxSize = pointSize.SizeMeter;
                // Only meter-sized symbols enlarge the box. Vertical exaggeration above 1 scales
                // that size before it is converted to world units.
                if (pointSize.SizeMeter > 0)
                {
                    if (session.Transform.Exaggeration > 1)
                    {
                        maxSize *= session.Transform.Exaggeration;
                    }
                    var size = session.Transform.getWorldFromLocalVector(new Vector3(maxSize));

                    // The degenerate box at Point3D is expanded by the symbol size and merged into
                    // the shared shadow-map box.
                    var sizeBox = WorldBBox;
                    sizeBox.Expand(size);
                    bbox.Include(ref sizeBox);
                }
            }
        }

        #region 3D
        protected override void disposeResources()
        {
            // Releases both the label cache and the shared symbol resource; both are created again
            // lazily when needed.
            MiscHelpers.Dispose(ref labelCache);
            MiscHelpers.Dispose(ref pointSymbolResource);
        }

        protected bool castAndReceiveShadows = true;

        [PropGrid, Category("Symbology3D")]
        public bool CastAndReceiveShadows
        {
            get { return this.castAndReceiveShadows; }
            set { this.castAndReceiveShadows = value; }
        }

        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            // Any edited property may change how the point looks, so shadows and viewsheds are
            // invalidated and the label cache is dropped.
            Main.View3dExtension?.Session?.InvalidateShadowMapsAndViewsheds();
            MiscHelpers.Dispose(ref labelCache);
            base.PropValueEdited(spec);
            // A loaded symbol resource is replaced to follow a possibly changed 3D symbol. If none
            // is loaded, the next render acquires it.
            if (pointSymbolResource != null)
                SetSymbologyResource(Main.View3dExtension?.Session);
        }

        public override DBoundingBox WorldBBox
        {
            get
            {
                if (isZAware)
                {
                    // A point has a zero-size box at its 3D position; non-Z-aware layers report an
                    // empty box.
                    var p = Point3D;
                    return new DBoundingBox(ref p, ref p);
                }
                return DBoundingBox.Empty;
            }
        }

        public override bool IsSendable => true;

        protected void SetSymbologyResource(View3DSession session)
        {
            // The new resource is acquired before the old one is disposed and replaced.
            var pointSymb = session.Content.GetSymbolResource(Symbology.PointSymbol3D);
            MiscHelpers.Dispose(ref pointSymbolResource);
            pointSymbolResource = pointSymb;
        }

        protected bool IsCastAndReceiveShadowsActive()
        {
            // Viewshed observers never cast or receive shadows, whatever the flag says.
            return castAndReceiveShadows && !this.UseForViewShed;
        }

        protected override void render(ViewSettings view, ID3D11DeviceContext context)
        {
            // The shadow pass is skipped for layers that do not cast shadows.
            if (view.vpType == VPType.vpShadowMap && !IsCastAndReceiveShadowsActive())
            {
                return;
            }
            var transform = view.Transform;
            var cam = view.vOrigin;
            // The point is converted into camera-local coordinates, which the symbol renderer and
            // selection box use.
            var localPos = transform.getLocalFromWorld(cam, Point3D);

            var renderSettings = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptions
            {
                DistanceCheck = true,
                LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands
            };
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetScale(ref renderSettings, Vector3.One);
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetRotation(ref renderSettings);
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderData renderData = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderData();
            var instanceRenderer = view.RenderOptions.SelectionBoxInstanceRenderer;
            bool highlight = false;
            Label3D label = null;
            // Selection highlight and labels apply only to visible passes, not to the shadow-map
            // pass.
            if (view.vpType != VPType.vpShadowMap)
            {
                highlight = this.isSelected;
                if (Symbology.ShowLabel3D)
                {
                    if (labelCache == null)
                    {
                        labelCache = new SingleLabelCache(view.Content,
                            (_) => GetReplacedText(),
                            (_) => LabelPriority3D,
                            (_) => Symbology);
                    }
                    label = labelCache.GetLabel();
                }
            }
            // The rendered symbol's bounding box is requested so that labels and the selection box
            // can be fitted to it.
            renderSettings.DetermineBBox = true;
            renderSettings.DoNotRenderIfHeadInside = true;
            if (pointSymbolResource == null)
                SetSymbologyResource(Main.View3dExtension.Session);

            var pointSymb = pointSymbolResource.Resource;
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetPosition(ref renderSettings, localPos);
            // The return value says whether the symbol was drawn; the highlight below reuses it.
            bool needsRendering = pointSymb.Render(view, context, QUARONEX.LibViewer.View3D.Helpers.EffectModeHelpers.WithShadowOrViewshed(view.EffectMode, IsCastAndReceiveShadowsActive()), in renderSettings, ref renderData, out var bbox);

            if (label != null)
            {
                // A label is hidden with an out-of-range symbol only when HideLabelWithSymbol is
                // set.
                if (renderData.IsInDistanceRange || !hideLabelWithSymbol)
                {
                    if (view.ProcessAllLabels || label.GetState(SingleLabelCache.Label3DState.WillBeRendered))
                    {
                        label.Add(SymbolCacheInstance.DefaultSymbolCacheInstance, view, context, renderSettings.Position, bbox, SingleLabelCache.Label3DState.WillBeRendered);
                    }
                }
            }

            if (highlight)
            {
                // A symbol without a box, for example an empty 3D symbol, gets a box 5 pixels each
                // side of the point. It is highlighted only if that box is inside the view
                // frustum.
                if (bbox.IsEmpty())
                {
                    var pixelLen = 5 * view.GetToPixelFactor(renderSettings.Position);
                    bbox = new BoundingBox(renderSettings.Position.Subtracted(pixelLen),
                        renderSettings.Position.Added(pixelLen));
                    needsRendering = QUARONEX.LibViewer.View3D.Mathematics.Collision.FrustumIntersectsBox(view.Frustum, bbox);
                }
                if (needsRendering)
                {
                    QUARONEX.LibViewer.View3D.Effects.InstanceMatrix tmp = new QUARONEX.LibViewer.View3D.Effects.InstanceMatrix();
                    Vector3 size = bbox.Max - bbox.Min;
                    // A unit box is scaled to the symbol box size and moved to its minimum corner
                    // to draw the selection outline.
                    InstanceMatrix.ScalingTranslation(size, bbox.Min, out tmp);
                    instanceRenderer.DrawInstanceBuffered(view, context, QUARONEX.LibViewer.View3D.Helpers.EffectModeHelpers.NoShadowOrViewshed(view.EffectMode), in tmp);
                }
            }
        }

        public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
        {
            // The viewshed tool ignores viewshed layers, so it can pick what lies behind an
            // observer.
            if (useForViewShed && (isecMode & IntersectMode.ViewShedTool) != IntersectMode.Normal)
            {
                return NoIntersection(out closestii);
            }
            var cam = view.vOrigin;
            var transform = view.Transform;
            var p = Point3D;
            var vp = transform.getLocalFromWorld(cam, p);
            var localRay = transform.getLocalFromWorld(view.vOrigin, ray);
            BaseLayer intersectedLayer = null;
            closestii = IntersectInformation.NoIntersection;

            float dist;
            Label3D label = null;
            // Labels are tested only when the mode asks for labels and 3D labels are shown; the
            // cache is created on demand as in render.
            if (Symbology.ShowLabel3D && (isecMode & IntersectMode.Labels) != IntersectMode.Normal)
            {
                if (labelCache == null)
                {
                    labelCache = new SingleLabelCache(view.Content,
                        (_) => GetReplacedText(),
                        (_) => LabelPriority3D,
                        (_) => Symbology);
                }
                label = labelCache.GetLabel();
            }

            bool approximative = (isecMode & IntersectMode.Approx) != IntersectMode.Normal;

            var renderSettings = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptions
            {
                DistanceCheck = true,
                LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands,
                DetermineBBox = true,
                DoNotRenderIfHeadInside = true,
            };
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetScale(ref renderSettings, Vector3.One);
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetRotation(ref renderSettings);
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderData renderData = new QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderData();
            
            if (pointSymbolResource == null)
                SetSymbologyResource(Main.View3dExtension.Session);

            var pointSymb = pointSymbolResource.Resource;
            QUARONEX.LibViewer.View3D.Helpers.Symbols.SymbolRenderOptionsExtensions.SetPosition(ref renderSettings, vp);
            // The symbol hit comes first. The label is tested only when the symbol is missed, and
            // both must be no farther than the current closest hit.
            var intersected = pointSymb.Intersects(view, renderSettings, ref renderData, out var bbox, in localRay, out dist);
            intersected = intersected && dist <= closestii.Dist;
            if (!intersected && label != null)
            {
                if (label.Intersects(SymbolCacheInstance.DefaultSymbolCacheInstance, view, in localRay, in vp, in bbox, out dist))
                {
                    intersected = dist <= closestii.Dist;
                }
            }
            // Approximate picking falls back to a 5-pixel box around the point, but only when the
            // symbol produced no box of its own.
            if (!intersected && approximative)
            {
                if (bbox.IsEmpty())
                {
                    var pixelLen = 5 * view.GetToPixelFactor(renderSettings.Position);
                    bbox = new BoundingBox(renderSettings.Position.Subtracted(pixelLen),
                        renderSettings.Position.Added(pixelLen));
                    intersected = QUARONEX.LibViewer.View3D.Mathematics.Collision.RayIntersectsBox(in localRay, in bbox, out dist);
                    intersected = intersected && dist <= closestii.Dist;
                }
            }

            if (intersected)
            {
                intersectedLayer = this;
                // A hit reports this layer with its distance along the ray; otherwise null and no
                // intersection are returned.
                closestii = new IntersectInformation(in ray, dist);
            }
            return intersectedLayer;
        }

        public void FlyToPoint()
        {
            var session = Main.View3dExtension.Session;
            var view = session.Views[3];
            var fp = Point3D;
            bool isVR = session.Prop.StereoTechnique.IsVR();
            float time = Main.OtherSettings.ZoomToFlightTime;
            // In VR, or when the configured flight time is not positive, the flight uses a time of
            // 1 and jumps to its end at once instead of animating.
            bool render = isVR || time <= 0;
            if (render)
            {
                time = 1f;
            }
            var points = new FlightPoint[2];
            // The flight starts from the current camera and keeps its pitch and yaw, so only the
            // position changes to the point.
            points[0] = session.Viewer.GetCurrentCockpit(0);
            points[1] = new FlightPoint
            {
                PositionX = fp.X,
                PositionY = fp.Y,
                Height = fp.Z,
                AboveGround = false,
                Pitch = points[0].Pitch,
                Yaw = points[0].Yaw,
                Time = time,
                UsePixelFieldOfView = false,
                FieldOfView = view.FieldOfView,
                PixelFieldOfView = ViewSettings.DefaultPixelFieldOfView
            };
            var line = new FlightLineInterpolation(points, true);
            FlightAnimator anim = new FlightAnimator(session, new FlightAnimationSettings(), null, line);
            anim.StartAnimation();
            if (render)
            {
                // Advances the animation straight to its end for the immediate jump.
                anim.UpdateWorld(time);
            }
            // A render is requested in both cases so the new camera position is shown.
            session.Viewer.RequestRender();
        }

        protected override void ImportOld3DViewerProperties(ExportImportSettings importSettings, XmlNode settings3dNode,
            ImportErrorLogger errorLogger)
        {
            base.ImportOld3DViewerProperties(importSettings, settings3dNode, errorLogger);
            // Converts only settings saved with a PointType entry. The legacy values are read
            // through a temporary property bag into FallbackProperties3D, whose defaults fill any
            // gaps.
            if (settings3dNode?.SelectSingleNode(@"Properties/PointType") != null)
            {
                var props = new FallbackProperties3D();
                PropBag propsTmp = new PropBag();
                propsTmp.addProperties(props, null, null, new Attribute[] {new PropGridAttribute()} , false, false);
                propsTmp.ImportPropertiesFromXml(importSettings, settings3dNode, errorLogger);
                // A legacy type of None clears the 3D symbol; any other type becomes a single
                // simple symbol with the legacy size, color and material values.
                if (props.PointType == PointType.None)
                {
                    Symbology.PointSymbol3D = MultiPointSymbol3D.Empty;
                }
                else
                {
                    var symb = SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, props.SizeUnit, props.SizeMeter,
                        props.SizeScene, props.SizePixel, 0, 0, props.Shading, true, props.PointType, props.SymbolColor,
                        props.Roughness, props.Metallic);
                    Symbology.PointSymbol3D = MultiPointSymbol3D.Create("OldProject", null, 30, 30, symb);
                }
                // A legacy label type of None hides 3D labels and is replaced by Icon, so the
                // placement built below still has a concrete label type.
                if (props.LabelType == LabelType.None)
                {
                    Symbology.ShowLabel3D = false;
                    props.LabelType = LabelType.Icon;
                }
                else
                {
                    Symbology.ShowLabel3D = true;
                }
                // The label border is only enabled when the legacy border color is not fully
                // transparent.
                Symbology.LabelPlacement3D = LabelPlacement3D.Create("OldProject", null, props.LabelType, props.SizeUnit,
                    props.LabelOffsetMeter, props.LabelOffsetPixel, props.LabelOffsetScene, props.LabelAlignment,
                    props.LabelMonitorAligned, props.LabelSizeUnit, props.LabelSizeMeterFactor, props.LabelSizePixelFactor,
                    props.LabelSizeSceneFactor, RestrictLabelSizeFlags.None, 0.1f, 2, 0, 0, props.LabelBoard,
                    props.LabelBorderColor, props.LabelBgColor, props.LabelBorderColor.A > 0, true);
            }
        }

        /// <summary>
        /// Holds the legacy 3D point and label settings with their defaults, read from XML by
        /// property name and only used during that conversion.
        /// </summary>
        private class FallbackProperties3D
        {
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public Color Color
            {
                // Color is a legacy alias of SymbolColor, so either saved name fills the same
                // value.
                get { return SymbolColor; }
                set { SymbolColor = value; }
            }

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public bool Shading
            {
                get { return shading; }
                set { shading = value; }
            }
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public PointType PointType { get; set; } = PointType.Sphere;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public Color SymbolColor { get; set; } = Color.Red;

            [Obsolete("Old Property")]
            protected bool shading = true;

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float Roughness { get; set; } = 0.35f;

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float Metallic { get; set; } = 0f;

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public SizeUnit SizeUnit { get; set; }

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float SizeMeter { get; set; } = 20;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float SizePixel { get; set; } = 10;
            [Obsolete("Old Property")]
            protected float sizeScene = 5;

            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float SizeScene
            {
                get
                { return sizeScene; }
                set
                { sizeScene = value; }
            }
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelOffsetMeter { get; set; } = 40;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelOffsetPixel { get; set; } = 20;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelOffsetScene { get; set; } = 10;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public HorizontalAlignment LabelAlignment { get; set; } = HorizontalAlignment.Right;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public SizeUnit LabelSizeUnit { get; set; } = SizeUnit.Meter;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelSizeMeterFactor { get; set; } = 2;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelSizePixelFactor { get; set; } = 1;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public float LabelSizeSceneFactor { get; set; } = 0.5f;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public bool LabelBoard { get; set; } = true;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")] 
            public LabelMonitorAlignment LabelMonitorAligned { get; set; } = LabelMonitorAlignment.Automatic;
            [Obsolete("Old Property")]
            private Color labelBorderColor = Color.Black;
            
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public Color LabelBorderColor
            {
                get { return labelBorderColor; }
                set { labelBorderColor = value; }
            }
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public Color LabelBgColor { get; set; } = Color.White;
            [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
            public LabelType LabelType { get; set; }

        }

        #endregion
    }
}
