/*
 * A map layer that stores a polyline together with one flight point per vertex, and turns them
 * into a camera path for 3D fly-throughs. Both constructors and the LinearInterpolation setter end
 * in OnFlightPointsChanged. It builds SupportPath from the vertices and flight-point heights, can
 * redistribute times, and creates the Interpolation and the sampled InterpolatedPath. 2D drawing,
 * hit testing, bounding boxes, 3D rendering and picking then read InterpolatedPath. SetViewToPoint
 * and GetAnimator evaluate Interpolation to move the camera. XML and KML export write the flight
 * points and the look-at point, and the static importers rebuild the layer through the second
 * constructor.
 */
using System.Collections.Concurrent;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using LiteNetLib.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Color = System.Drawing.Color;
using Interpolation = QUARONEX.LibViewer.Helpers.FlightLineInterpolation;

namespace QUARONEX.LibViewer.Layer {
    /// <summary>
    /// The layer implements IFlightAnimationSettings itself, so it passes itself as the settings
    /// argument to SetViewToPoint and to FlightAnimator.
    /// </summary>
    public class FlightLineLayer : GraphicsElementLayer, IFlightAnimationSettings {
        /// <summary>
        /// Starting sample count per segment for the smoothed path. OnFlightPointsChanged halves it
        /// while it is above 4 and the total exceeds 500. For 10 flight points, 50*10=500 keeps 50.
        /// For 11 points, 550 drops it to 25. For 200 points it goes 50→25→12→6→3 and stops at 3.
        /// </summary>
        private const int DefaultPointsPerSeg = 50;
        /// <summary>
        /// Optional point carrying its own spatial reference. OnSpatRefChanged reprojects it into
        /// the map reference, and the explicit interface property returns a zero vector when it is
        /// null.
        /// </summary>
        public DPoint LookAtLocation;
        /// <summary>
        /// Flight point i belongs to vertex i of Path. Lookups by position compare X and Y for
        /// exact equality, with no tolerance.
        /// </summary>
        public FlightPoint[] FlightPoints;
        /// <summary>
        /// The path that is drawn, hit-tested and used for bounding boxes. It is the same object as
        /// SupportPath with linear interpolation, otherwise a densely sampled curve.
        /// </summary>
        public DLine InterpolatedPath;
        /// <summary>
        /// Path vertices paired with the Z of the flight point at the same index. Snapping, tracing
        /// and the optional support-line drawing use it.
        /// </summary>
        public DLine SupportPath;
        /// <summary>
        /// Per-axis distance scale handed to FlightPoint.ComputeTimes. It is (1,1,1) for projected
        /// references and latitude-dependent for geographic ones.
        /// </summary>
        public DVector3 DistScale;
        public Interpolation Interpolation;
        private bool linearInterpolation;
        private float labelPriority3D;
        private bool drawSupportLine;

        [PropGrid]
        [Category("FlightLine")]
        public float TimeScale { get; set; } = 1f;

        public override decimal SortIndex => 6.91m;
        /// <summary>
        /// The interface needs a non-null vector, so a missing look-at location becomes the default
        /// (zero) vector.
        /// </summary>
        DVector3 IFlightAnimationSettings.LookAtLocation => LookAtLocation?.Vec3 ?? default;

        /// <summary>
        /// Evaluates the interpolation at the given time and writes origin, look, right, up and
        /// field of view into view slot 3. It then rebuilds that view's matrix, saves it as the
        /// current view and asks for a render. The callers use time 0 for the start point and
        /// TotalFlightTime for the end point.
        /// </summary>
        public static void SetViewToPoint(View3DSession session, IFlightAnimationSettings animationSettings, Interpolation interpolation, bool absoluteYaw, bool absolutePitch, double time) {
            LibViewer.View3D.Controls.ViewerControl viewer = session.Viewer;
            // Passed by ref into GetDataForTime, so the interpolation may replace this starting up
            // vector.
            Vector3 worldUp = new Vector3(0f, -1f, 0f);
            ViewSettings view = session.Views[3];
            interpolation.GetDataForTime(time, absoluteYaw, absolutePitch, session.Transform, view.TargetHeight, ref worldUp,
                out DVector3 vOrigin, out Vector3 vLook, out Vector3 vRight, out double fieldOfView);
            // The up vector is recomputed from look × right, so the three camera axes stay
            // mutually perpendicular whatever worldUp ended as.
            Vector3 vUp = Vector3.Cross(vLook, vRight).NormalizedSafe();
            view.vLook = vLook;
            view.vRight = vRight;
            view.vUp = vUp;
            view.vOrigin = vOrigin;
            view.FieldOfView = (float)fieldOfView;
            // The matrix has to be rebuilt after all vectors and the field of view are assigned;
            // otherwise the saved view would hold the old camera.
            view.updateViewmatrix(0f, 0f, 0f, 0f);
            session.Views.saveCurrentView();
            viewer.RequestRender();
        }

        /// <summary>
        /// Keeps LookAtLocation in the map's current spatial reference before the base class reacts
        /// to the change.
        /// </summary>
        public override void OnSpatRefChanged() {
            if (LookAtLocation != null) {
                try {
                    ISpatRef spatRef = Main.SpatialReference;
                    // No reprojection is attempted when the references are equal or no transform
                    // between them exists; the point is then kept as is.
                    if (!spatRef.IsEqualOrCannotTransform(LookAtLocation.SpatRef)) {
                        using var coordTrans = LookAtLocation.SpatRef.GetReprojectionTransform(spatRef);
                        LookAtLocation = LookAtLocation.CreateTransformedPoint(coordTrans);
                    }
                } catch {
                    // A point that cannot be reprojected is dropped, rather than kept in a
                    // reference that no longer matches the map.
                    LookAtLocation = null;
                }
            }

            base.OnSpatRefChanged();
        }

        protected DLine Path {
            get {
                // Only the first line of a polyline geometry is treated as the flight path; any
                // other geometry type yields null. OnFlightPointsChanged then clears all derived
                // paths.
                if (Geometry is not DPolyline polyline) return null;
                return polyline.Lines[0];
            }
        }

        public Color MainColor => symbology.LinePen.GetMainColor();

        /// <summary>
        /// The last line handed to drawLine for the flight path. drawLine compares references, so a
        /// new DLine object forces its mesh to be rebuilt.
        /// </summary>
        private DLine flightLine;
        private DLine supportLine;
        /// <summary>
        /// GPU meshes built from flightLine and supportLine. Changing the size unit or the local
        /// scaling disposes them, and drawLine recreates them on the next render.
        /// </summary>
        private IDrawableMesh flightLineVb;
        private IDrawableMesh supportLineVb;
        /// <summary>
        /// Created lazily in render, and disposed whenever a property is edited so the label text
        /// and symbology are read again.
        /// </summary>
        private SingleLabelCache labelCache;
        /// <summary>
        /// A single material instance is reused for every drawLine call; its AlbedoFactor is
        /// overwritten before each upload.
        /// </summary>
        private MaterialShaderData material = new(Color3Ex.White3);

        /// <summary>
        /// Pixel draws unlit screen-space lines. Meter and Scene draw tubes whose diameter comes
        /// from sizeMeter or from sizeScene times the loaded extent factor.
        /// </summary>
        public SizeUnit sizeUnit = SizeUnit.Pixel;
        protected float sizeMeter = 10f;
        protected float sizeScene = 2f;

        protected bool shading = true;

        /// <summary>
        /// Creates one flight point per polyline vertex, all at the same height with pitch -15 and
        /// a 45° field of view. It resolves ground heights, then computes times from scratch.
        /// </summary>
        public FlightLineLayer(MapViewerManager main, string name, DPolyline path, double height, bool aboveGround, Symbology symbology) : base(main, name, path, false) {
            // A null symbology falls back to a default blue line symbology.
            if (symbology == null) symbology = Symbology.GetDefaultLineSymbology("Blue", Color.Blue);
            this.symbology = symbology;
            UpdateLayerIcon();
            DPath path1 = Path;
            if (path1 == null)
                FlightPoints = Array.Empty<FlightPoint>();
            else {
                FlightPoints = new FlightPoint[path1.Points.Length];
                for (int i = 0; i < FlightPoints.Length; i++) {
                    var point = path1.Points[i];
                    FlightPoints[i] = new FlightPoint {
                        PositionX = point.X,
                        PositionY = point.Y,
                        Height = height,
                        AboveGround = aboveGround,
                        Pitch = -15,
                        UsePixelFieldOfView = false,
                        FieldOfView = 45,
                        PixelFieldOfView = ViewSettings.DefaultPixelFieldOfView,
                    };
                }
            }
            // The backing field is written directly; going through the property would trigger
            // OnFlightPointsChanged before the heights are resolved.
            linearInterpolation = false;
            AbsoluteYaw = false;
            AbsolutePitch = true;
            // Heights must be resolved before OnFlightPointsChanged, because SupportPath and the
            // time computation read each flight point's Position.Z.
            FlightPoint.SetHeightsAboveGround(Main, FlightPoints);
            OnFlightPointsChanged(true);
        }

        /// <summary>
        /// Used by the importers. The flight points are taken as given, and recomputeTimes decides
        /// whether their stored times are kept or redistributed.
        /// </summary>
        public FlightLineLayer(MapViewerManager main, string name, DPolyline path, FlightPoint[] flightPoints, bool linearInterpolation, bool absoluteYaw, bool absolutePitch, bool recomputeTimes, Symbology symbology, DPoint lookAtLocation) : base(main, name, path, false) {
            if (symbology == null) symbology = Symbology.GetDefaultLineSymbology("Blue", Color.Blue);
            this.symbology = symbology;
            UpdateLayerIcon();
            this.linearInterpolation = linearInterpolation;
            AbsoluteYaw = absoluteYaw;
            AbsolutePitch = absolutePitch;
            FlightPoints = flightPoints;
            LookAtLocation = lookAtLocation;
            OnFlightPointsChanged(recomputeTimes);
        }

        /// <summary>
        /// After the base property bag is built, a MapViewerManagerAttribute is added to the
        /// LookAtCoordinate entry.
        /// </summary>
        protected override PropBag createPropBag() {
            PropBag result = base.createPropBag();
            if (result != null)
                result[nameof(LookAtCoordinate)].setAttribute(new MapViewerManagerAttribute(Main));
            return result;
        }

        /// <summary>
        /// Info, hit-test geometry and bounding boxes use the interpolated curve rather than the
        /// raw vertex polyline.
        /// </summary>
        public override DGeometry GetInfoGeometry() => InterpolatedPath;

        /// <summary>
        /// Builds the node icon from the line symbology, with the flight overlay drawn bottom-left
        /// at the current DPI scaling.
        /// </summary>
        public override void UpdateLayerIcon() {
            System.Drawing.Bitmap icon = symbology.GetPolylineIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            BitmapHelpers.DrawOverlayIcon(icon, ResLibViewerImages.FlightLineIcon, OverlayIconPosition.BottomLeft, GuiHelpers.DpiScaling);
            AddOverlayIcon(icon);
            NodeIcon = new LibGo.WinForms.TreeViewAdv.IconDrawing.ImageIconDrawer(icon);
        }

        /// <summary>
        /// Alt-click acts as a toggle in the 3D viewer. If the running animator belongs to this
        /// layer it is stopped; otherwise a new animation is started. Other map controls get the
        /// base behaviour.
        /// </summary>
        public override void OnNodeLabelAltClick(IMapControl mapControl) {
            if (mapControl is ViewerControl) {
                View3DSession session = Main.View3dExtension.Session;
                if (session.Viewer.ActiveAnimator?.RelatedLayer == this) {
                    session.Viewer.ActiveAnimator.StopAnimation();
                    session.Viewer.RequestRender();
                } else {
                    // GetAnimator returns null when there is no Interpolation, for example when
                    // the geometry is not a polyline. Then nothing is started.
                    IAnimator animator = GetAnimator(false);
                    if (animator != null) {
                        session.DockableView3DForm.ActivateEx();
                        animator.StartAnimation();
                        session.Viewer.Focus();
                        session.Viewer.RequestRender();
                    }
                }
            } else {
                base.OnNodeLabelAltClick(mapControl);
            }
        }

        /// <summary>
        /// Linear scan from startIndex with exact X/Y equality, returning -1 when nothing matches.
        /// Passing a previous result + 1 finds the next flight point at the same position.
        /// </summary>
        private int getFlightPointIndex(DVector2 pos, int startIndex) {
            for (int i = startIndex; i < FlightPoints.Length; i++)
                if (FlightPoints[i].PositionX == pos.X && FlightPoints[i].PositionY == pos.Y)
                    return i;
            return -1;
        }

        /// <summary>
        /// Returns the first flight point whose X/Y equal pos exactly, or null.
        /// </summary>
        public FlightPoint GetFlightPointAt(DVector2 pos) {
            foreach (FlightPoint flightPoint in FlightPoints) {
                if (flightPoint.PositionX == pos.X && flightPoint.PositionY == pos.Y) return flightPoint;
            }
            return null;
        }

        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo) => InterpolatedPath;

        /// <summary>
        /// Snaps against SupportPath. With linear interpolation the drawn path is those straight
        /// segments, so line snapping is allowed. With a smoothed curve only the vertices are
        /// offered, as a multipoint.
        /// </summary>
        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions) {
            if (Main.GraphicsGroup.Snapping && Geometry != null) {
                if (nodeStates == null || nodeStates.IsFullyChecked(this)) {
                    DLine path = SupportPath;
                    if (path != null) {
                        if (LinearInterpolation)
                            path.AddSnapPositions(pos, maxSnapDist, checkLines && Main.GraphicsGroup.SnapLines, Main.GraphicsGroup.Tracing, this, snapPositions);
                        else
                            new DMultiPoint(path).AddSnapPositions(pos, maxSnapDist, allowLineSnaps: false, false, this, snapPositions);
                    }
                }
            }
        }

        /// <summary>
        /// Only linear paths are offered for tracing, since a smoothed curve does not follow
        /// SupportPath's segments. The path must also touch the current map extent.
        /// </summary>
        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines) {
            if (Main.GraphicsGroup.Tracing && Geometry != null) {
                if (nodeStates == null || nodeStates.IsFullyChecked(this)) {
                    DLine path = SupportPath;
                    if (LinearInterpolation && path != null && path.HitTest(mapInfo.Extent))
                        lines.Add(new DPolyline(path));
                }
            }
        }

        public override bool CanDraw3D => true;

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer) {
            try {
                // Draws only when the interpolated path exists, the node is checked and the map
                // scale is in range.
                if (InterpolatedPath != null && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale)) {
                    float size = 1.0f;
                    // With reference-scale rendering the symbol size follows the scale ratio. For
                    // a reference scale of 10000 viewed at 20000 the size is 0.5.
                    if (referenceScaleRendering) size = (float)(referenceScale / mapInfo.MapScale);
                    renderer.DrawGeometry(InterpolatedPath, mapInfo, symbology, size);

                    if (symbology.ShowLabel) {
                        // The label is placed at the centre of the raw vertex path's extent, not
                        // on the curve itself.
                        mapInfo.MapToPixel(Path.Extent.Center.X, Path.Extent.Center.Y, out int x, out int y);
                        renderer.DrawLabel(GetReplacedText(), x, y, mapInfo, symbology, size);
                    }
                }
            } catch (Exception ex) {
                // Drawing errors go to OnDrawException instead of propagating out of the draw
                // call.
                OnDrawException(ex);
            }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer) {
            try {
                if (InterpolatedPath != null && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale)) {
                    // Selection highlight always uses size 1, with no reference-scale factor.
                    renderer.DrawGeometry(InterpolatedPath, mapInfo, Main.ViewingSettings.SelectedSymbology, 1);
                }
            } catch (Exception ex) {
                OnDrawException(ex);
            }
        }

        /// <summary>
        /// Returns the extent of the vertex path. It is Extent.Empty when the node is unchecked or
        /// the geometry is not a polyline.
        /// </summary>
        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates) {
            if (nodeStates == null || nodeStates.IsChecked(this)) {
                if (Path != null)
                    return Path.Extent;
            }
            return Extent.Empty;
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl) {
            // The flight-point list entry needs both a geometry and the "AddData" extension to be
            // enabled.
            if (Geometry != null && Main.AppConfig.IsExtensionEnabled("AddData")) {
                contextmenustrip.Items.Add(new ToolStripSeparator());
                contextmenustrip.Items.Add(ResLibViewerStrings.List_FlightPoints, ResLibViewerImages.XY, OnShowFlightPoints);
            }
        }

        protected override void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip, IMapControl mapControl) {
            base.createZoomToContextMenuItems(contextMenuStrip, mapControl);
            // The 3D-only entries are added only while the 3D viewer is open.
            if (Main.Is3dViewerOpen) {
                contextMenuStrip.Items.Add(ResLibViewerStrings.Start_Flight_in_3D_Viewer, ResLibViewerImages.FlightIcon, OnStart3DViewerAnimation);
                contextMenuStrip.Items.Add(ResView3DStrings.Set_View_to_Start_Point, ResLibViewerImages.ViewPoint, OnViewToStartPoint);
            }
        }

        public void OnStart3DViewerAnimation(object sender, EventArgs args) {
            if (Main.Is3dViewerOpen) {
                Main.View3dExtension.StartAnimation(this);
                Main.View3dExtension?.Session?.Viewer?.Focus();
            }
        }

        public void OnViewToStartPoint(object sender, EventArgs args) {
            if (Main.Is3dViewerOpen) {
                SetViewToPoint(Main.View3dExtension.Session, this, Interpolation, AbsoluteYaw, AbsolutePitch, 0);
            }
        }

        public void OnViewToEndPoint(object sender, EventArgs args) {
            if (Main.Is3dViewerOpen) {
                // Places the camera at the last moment of the flight, using the interpolation's
                // TotalFlightTime.
                SetViewToPoint(Main.View3dExtension.Session, this, Interpolation, AbsoluteYaw, AbsolutePitch, Interpolation.TotalFlightTime);
            }
        }

        public void OnShowFlightPoints(object sender, EventArgs args) {
            // The dialog is modal and disposed when it closes.
            using var form = new FlightPointsForm(Main, this);
            form.ShowDialogEx();
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.LinePointLabel;

        /// <summary>
        /// Changing the mode rebuilds the interpolation and paths but keeps the existing
        /// flight-point times (recomputeTimes false). Setting the same value does nothing.
        /// </summary>
        public bool LinearInterpolation {
            get => linearInterpolation;
            set {
                if (linearInterpolation != value) {
                    linearInterpolation = value;
                    OnFlightPointsChanged(false);
                }
            }
        }

        /// <summary>
        /// Read when the camera is placed or an animator is created; changing them does not rebuild
        /// any path.
        /// </summary>
        public bool AbsoluteYaw { get; set; }
        public bool AbsolutePitch { get; set; }

        [PropGrid]
        [Category("Geometry")]
        public string Length {
            // Gives "0" without a polyline. Otherwise it uses the metric length in the configured
            // unit, falling back to the raw path length when that string is empty.
            get {
                if (Path == null) return "0";
                string result = Geometry.GetMetricLengthString(Main.FeatureEditingSettings.LengthUnit, false);
                if (string.IsNullOrEmpty(result)) result = Path.Length.ToString();
                return result;
            }
        }

        protected override string ExportKmlStyle(KmlExport kmlExport) {
            return kmlExport.ExportPolylineStyle(symbology);
        }

        /// <summary>
        /// Base layer XML first, then flight points with the interpolation and yaw/pitch flags,
        /// then an optional LookAtLocation element. ImportLayerFromXml reads these in the same
        /// order.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID) {
            XmlNode rootNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            FlightPoint.ExportFlightPoints(exportSettings, XmlDoc, rootNode, FlightPoints, LinearInterpolation, AbsoluteYaw, AbsolutePitch);
            XmlNode lookAtNode = ExportLookAtToXml(LookAtLocation, exportSettings, XmlDoc, false);
            if (lookAtNode != null) rootNode.AppendChild(lookAtNode);
            return rootNode;
        }

        /// <summary>
        /// The name defaults to the localized "unnamed". A geometry that is not a polyline becomes
        /// null, and the layer then has no derived paths. Null symbology lets the constructor apply
        /// its default before the shared layer properties are read.
        /// </summary>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger) {
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            DPolyline polyline = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPolyline;
            FlightPoint[] points = FlightPoint.ImportFlightPoints(importSettings, xmlNode, errorLogger, out bool linearInterp, out bool absoluteYaw, out bool absolutePitch, out bool recomputeTimes);
            DPoint lookAtPoint = ImportLookAtFromXml(importSettings, xmlNode, errorLogger);
            var result = new FlightLineLayer(importSettings.Main, name, polyline, points, linearInterp, absoluteYaw, absolutePitch, recomputeTimes, null, lookAtPoint);
            result.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return result;
        }

        /// <summary>
        /// Returns null when there is no look-at point or the export geometry is not a point. The
        /// WKT element is written only when a spatial reference came back with the geometry.
        /// </summary>
        private static XmlNode ExportLookAtToXml(DPoint lookAtLocation, LayerExportImportSettings exportSettings, XmlDocument XmlDoc, bool transformToDefaultSpatRef) {
            if (lookAtLocation == null) return null;
            XmlNode result = null;
            DGeometry cameradGeometry = KmlExport.GetExportGeometry(exportSettings, lookAtLocation, transformToDefaultSpatRef, out ISpatRef spatRef);
            if (cameradGeometry is DPoint cameraPoint) {
                result = XmlDoc.CreateElement("LookAtLocation");
                if (spatRef != null) XmlHelper.exportValue(exportSettings, XmlDoc, result, "SpatialReference", spatRef.GetSpatRefWkt());
                XmlHelper.exportDVec3(exportSettings, XmlDoc, result, "Location", cameraPoint.Vec3);
            }
            return result;
        }

        /// <summary>
        /// Without a LookAtLocation child there is no look-at point. Without a SpatialReference
        /// child the import's DefaultSpatRef is assumed.
        /// </summary>
        private static DPoint ImportLookAtFromXml(LayerExportImportSettings importSettings, XmlNode parentNode, ImportErrorLogger errorLogger) {
            XmlNode locationNode = parentNode.SelectSingleNode("LookAtLocation");
            if (locationNode == null) return null;
            var spatRef = importSettings.DefaultSpatRef;
            string spatRefWkt = null;
            if (XmlHelper.importOptionalValue(importSettings, locationNode, "SpatialReference", ref spatRefWkt, errorLogger))
                spatRef = SpatRefHelpers.CreateFromWkt(spatRefWkt, true);
            return new DPoint(XmlHelper.importDVec3(importSettings, locationNode, "Location", errorLogger), spatRef);
        }

        public override XmlNode ExportGraphicsToKml(KmlExport kmlExport) {
            XmlNode rootNode = base.ExportGraphicsToKml(kmlExport);
            // Appends the same flight-point data as the XML export to the placemark node built by
            // the base class.
            FlightPoint.ExportFlightPoints(kmlExport.ExportSettings, kmlExport.xmlDoc, rootNode, FlightPoints, LinearInterpolation, AbsoluteYaw, AbsolutePitch);
            return rootNode;
        }

        /// <summary>
        /// Uses the KML style's symbology when one is found, else a new Symbology. It then reads
        /// flight points, look-at point, layer properties and an optional description.
        /// </summary>
        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger) {
            string name = kmlImport.GetNodeName(node, errorLogger);
            if (!kmlImport.TryGetSymbology(node, out Symbology symb, errorLogger))
                symb = new Symbology();
            DPolyline polyline = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPolyline;
            FlightPoint[] points = FlightPoint.ImportFlightPoints(kmlImport.ImportSettings, node, errorLogger, out bool linearInterp, out bool absoluteYaw, out bool absolutePitch, out bool recomputeTimes);
            DPoint lookAtPoint = ImportLookAtFromXml(kmlImport.ImportSettings, node, errorLogger);
            var layer = new FlightLineLayer(kmlImport.MapViewerManager, name, polyline, points, linearInterp, absoluteYaw, absolutePitch, recomputeTimes, symb, lookAtPoint);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string desc = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref desc, errorLogger))
                layer.Description = desc;
            return layer;
        }

        /// <summary>
        /// Rebuilds every derived structure from Path and FlightPoints. It runs from both
        /// constructors and whenever the interpolation mode changes, and always ends by refreshing
        /// the property bag and marking the project changed.
        /// </summary>
        public void OnFlightPointsChanged(bool recomputeTimes) {
            if (Path == null) {
                SupportPath = null;
                Interpolation = null;
                InterpolatedPath = null;
            } else {
                // Flight point i supplies the height of vertex i.
                var builder = new ImmutableArrayFixedSizeBuilder<double>(FlightPoints.Length);
                for (int i = 0; i < builder.Length; i++) builder[i] = FlightPoints[i].Position.Z;
                SupportPath = new DLine(Path.Points, builder.MoveToImmutable(), Main.SpatialReference);
                DistScale = new DVector3(1, 1, 1);
                // For geographic references, distances in degrees are scaled using the path
                // extent's centre latitude, with the Z factor left at 1.
                if (Main.SpatialReference != null && Main.SpatialReference.IsGeographic()) {
                    DistScale = new DVector3(Path.Extent.Center.Y.GetMeterDegreeScale(), 1);
                }
                if (recomputeTimes) {
                    // The last flight point's time is kept as the total. A last time of 0 or less
                    // uses FlightPoint.DefaultFlightTime instead, and ComputeTimes redistributes
                    // the times over that total.
                    double totalTime = 0;
                    if (FlightPoints.Length > 0)
                        totalTime = FlightPoints[^1].Time;
                    if (totalTime <= 0) totalTime = FlightPoint.DefaultFlightTime;
                    FlightPoint.ComputeTimes(FlightPoints, DistScale, totalTime);
                }
                // A new Interpolation is built on every call, so earlier Interpolation objects do
                // not see later edits.
                Interpolation = new Interpolation(FlightPoints, linearInterpolation);
                if (linearInterpolation)
                    InterpolatedPath = SupportPath;
                else {
                    int pointsPerSegment = DefaultPointsPerSeg;
                    while (pointsPerSegment > 4 && pointsPerSegment * Interpolation.NumberOfPoints > 500) {
                        pointsPerSegment /= 2;
                    }
                    // With N flight points the sample count is (N-1)*pointsPerSegment+1, so every
                    // segment gets the same number of samples plus a shared end point.
                    var builderPositions = new ImmutableArrayFixedSizeBuilder<DVector2>((Interpolation.NumberOfPoints - 1) * pointsPerSegment + 1);
                    var builderHeights = new ImmutableArrayFixedSizeBuilder<double>(builderPositions.Length);
                    // Maps sample index to a global amount running 0..N-1. For N=4 and 50 samples
                    // per segment there are 151 samples, the step is 3/150=0.02, and sample 150
                    // lands at 3.0, the last flight point.
                    double semiTimeScale = (Interpolation.NumberOfPoints - 1.0) / (builderPositions.Length - 1.0);
                    for (int i = 0; i < builderPositions.Length; i++) {
                        var pos = Interpolation.GetVector3ForGlobalAmount(i * semiTimeScale);
                        builderPositions[i] = new DVector2(pos.X, pos.Y);
                        builderHeights[i] = pos.Z;
                    }
                    InterpolatedPath = new DLine(builderPositions.MoveToImmutable(), builderHeights.MoveToImmutable(), Main.SpatialReference);
                }
            }
            propBag?.OnPropBagChanged();
            Main.ProjectWasChanged();
        }

        public override bool IsSendable => true;

        [PropGrid]
        [Category("FlightLine")]
        public string ScaledTotalTime => ((Interpolation?.TotalFlightTime ?? 0) / TimeScale).ToString("0.00");

        [PropGrid]
        [Category("Symbology3D")]
        public SizeUnit SizeUnit {
            get { return sizeUnit; }
            set {
                if (sizeUnit != value) {
                    sizeUnit = value;
                    disposeLineBuffers();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0, 1000, decimals: 2)]
        [Category("Symbology3D")]
        public float SizeMeter {
            get { return sizeMeter; }
            set { sizeMeter = value; }
        }

        [PropGrid]
        [Category("Symbology3D")]
        public bool Shading {
            get { return shading; }
            set { shading = value; }
        }

        [PropGrid]
        [NumberEditorInfo(0, 100, decimals: 2)]
        [Category("Symbology3D")]
        public float SizeScene {
            get { return sizeScene; }
            set { sizeScene = value; }
        }

        [PropGrid]
        [Category("Symbology3D")]
        public bool DrawWireframe { get; set; }

        /// <summary>
        /// Converts the interpolated path's world box into view-local space, then grows it by a
        /// vector of half the line width (5 for a 10 m width). Pixel lines add nothing.
        /// </summary>
        public BoundingBox GetLocalBBox(ViewSettings view) {
            if (InterpolatedPath != null) {
                var result = view.Transform.getLocalFromWorld(in view.vOrigin, WorldBBox);
                float size = 0;
                if (sizeUnit == SizeUnit.Meter)
                    size = sizeMeter;
                else if (sizeUnit == SizeUnit.Scene)
                    size = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;
                var vsize = new Vector3(0.5f * size);
                return result.Expanded(in vsize);
            }
            return BoundingBoxEx.Empty;
        }

        /// <summary>
        /// World box of the interpolated curve; DBoundingBox.Empty until a path exists.
        /// </summary>
        public override DBoundingBox WorldBBox {
            get {
                if (InterpolatedPath != null) {
                    return InterpolatedPath.GetBoundingBox();
                }
                return DBoundingBox.Empty;
            }
        }

        public override bool UseSymbology3D => Main.Is3dViewerOpen;

        /// <summary>
        /// Shading and wireframe only matter for tube lines, because pixel lines are always drawn
        /// unlit without wireframe. The look-at options are hidden when heading is ignored.
        /// </summary>
        protected override void UpdatePropertyVisibilityInternal() {
            base.UpdatePropertyVisibilityInternal();
            bool symb3d = UseSymbology3D;
            propBag["LineSymbol3D"].Browsable = false;
            propBag["Shading"].Browsable = symb3d && !(SizeUnit == SizeUnit.Pixel);
            propBag["DrawWireframe"].Browsable = symb3d && !(SizeUnit == SizeUnit.Pixel);
            propBag["SizeUnit"].Browsable = symb3d;
            propBag["SizeMeter"].Browsable = symb3d && SizeUnit == SizeUnit.Meter;
            propBag["SizeScene"].Browsable = symb3d && SizeUnit == SizeUnit.Scene;
            propBag["LabelPriority3D"].Browsable = Main.Is3dViewerOpen && symbology.ShowLabel3D;
            propBag["UseLookAtLocation"].Browsable = !IgnoreHeading;
            propBag["LookAtCoordinate"].Browsable = !IgnoreHeading && UseLookAtLocation;
        }

        public override void PropValueEdited(PropBag.APropSpec spec) {
            // Any property edit drops the label cache, so the next render recreates it with
            // current text, priority and symbology.
            MiscHelpers.Dispose(ref labelCache);
            base.PropValueEdited(spec);
        }

        protected override void disposeResources() {
            disposeLineBuffers();
            MiscHelpers.Dispose(ref labelCache);
        }

        private void disposeLineBuffers() {
            MiscHelpers.Dispose(ref flightLineVb);
            MiscHelpers.Dispose(ref supportLineVb);
        }

        /// <summary>
        /// Meshes are built from view.Transform, so a change of local scaling makes them stale.
        /// </summary>
        public override void LocalScalingChanged() {
            base.LocalScalingChanged();
            disposeLineBuffers();
        }

        [PropGrid]
        [Category("FlightLine")]
        public bool IgnoreHeading { get; set; }

        [PropGrid]
        [Category("FlightLine")]
        public bool UseLookAtLocation { get; set; }

        [PropGrid]
        [Category("FlightLine")]
        [NotImportable]
        [NotExportable]
        [Editor(typeof(ClickPositionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(PointStringConverter))]
        public DPoint LookAtCoordinate { get => LookAtLocation; set => LookAtLocation = value; }

        [PropGrid]
        [Category("FlightLine")]
        public AnimationMode AnimationMode { get; set; }

        [PropGrid]
        [Category("Symbology3D")]
        [Browsable(false)]
        public float LabelPriority3D {
            get => labelPriority3D;
            set => labelPriority3D = value;
        }

        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        public bool UseSimpleLines {
            // Always reads false. Writing it selects Pixel for true and Scene for false.
            get => false;
            set => SizeUnit = value ? SizeUnit.Pixel : SizeUnit.Scene;
        }

        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        public float LineWidth {
            // Alias of the scene-unit width; writes go through SizeScene.
            get => sizeScene;
            set => SizeScene = value;
        }

        public override void View3DStarted(View3DSession session) {
            isIn3DExtent = true;
        }

        protected override void render(ViewSettings view, ID3D11DeviceContext context) {
            // The path casts no shadow, so the shadow-map pass is skipped. Paths whose expanded
            // box is outside the view frustum are skipped too.
            if (view.vpType == VPType.vpShadowMap) return;
            if (InterpolatedPath != null) {
                var bbox = GetLocalBBox(view);
                if (!View3D.Mathematics.Collision.FrustumIntersectsBox(in view.Frustum, in bbox)) return;
                // The selection colour from the render options overrides the symbology colour
                // while the layer is selected.
                Color3 mainColor = isSelected ? view.RenderOptions.SelectedColor : MainColor.ToColor3();
                if (drawSupportLine) {
                    Color3 supPathColor = mainColor.Negated();
                    drawLine(view, context, SupportPath, supPathColor, ref supportLine, ref supportLineVb, out _);
                }
                // symbolSize comes back as the tube radius, or 0 for pixel lines, and is used
                // below to lift labels clear of the tube.
                drawLine(view, context, InterpolatedPath, mainColor, ref flightLine, ref flightLineVb, out float symbolSize);
                if (view.vpType != VPType.vpShadowMap && Symbology.ShowLabel3D) {
                    labelCache ??= new SingleLabelCache(
                        view.Content,
                        _ => GetReplacedText(),
                        _ => LabelPriority3D,
                        _ => Symbology
                    );
                    var label3D = labelCache.GetLabel();
                    if (label3D != null) {
                        var symbCacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
                        int i = 0;
                        // i counts every label point, drawn or not, so label3D.GetState(i) and
                        // Add(..., i) stay aligned with the same point.
                        foreach ((var pos, _, _) in InterpolatedPath.EnumerateLabelPoints(true, 0)) {
                            if (view.ProcessAllLabels || label3D.GetState(i)) {
                                var offsetSign = label3D.Placement.GetOffsetSign();
                                // Label heights are taken from the nearest segment of the curve at
                                // the label's 2D position.
                                var posH = InterpolatedPath.getNearestSegment(pos, double.MaxValue, out _, out _, out double posT);
                                if (posH != null) {
                                    var height = InterpolatedPath.GetHeight(posH.Value, posT);
                                    var session = Main.View3dExtension.Session;
                                    var sitePosWorld = new DVector3(pos, height);
                                    var posLocal = session.Transform.getLocalFromWorld(in view.vOrigin, in sitePosWorld);
                                    // Labels are pushed above the tube for a non-negative
                                    // placement sign and below it otherwise, by the tube radius.
                                    if (symbolSize > 0) {
                                        if (offsetSign >= 0)
                                            posLocal = posLocal.AddedZ(symbolSize);
                                        else
                                            posLocal = posLocal.SubtractedZ(symbolSize);
                                    }
                                    // The vertical range of the whole path's world box is placed
                                    // at the label's position, giving a box from the lowest to the
                                    // highest path Z.
                                    var localBBox = WorldBBox;
                                    var heightBBox = new BoundingBox(
                                        posLocal.ReplacedZ(session.Transform.getLocalFromWorldZ(view.vOrigin.Z, localBBox.Min.Z)),
                                        posLocal.ReplacedZ(session.Transform.getLocalFromWorldZ(view.vOrigin.Z, localBBox.Max.Z))
                                    );
                                    label3D.Add(symbCacheInstance, view, context, in posLocal, in heightBBox, i);
                                }
                            }
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Caches one mesh per line reference. A different DLine object disposes the old mesh and
        /// may invalidate the transform's world box. The mesh is placed with a world matrix
        /// anchored at the line's start point, which is also the origin it was built around.
        /// </summary>
        private void drawLine(ViewSettings view, ID3D11DeviceContext context, DLine line, Color3 mainColor, ref DLine cachedLine, ref IDrawableMesh cachedVb, out float symbolSize) {
            symbolSize = 0;
            if (line != cachedLine) {
                MiscHelpers.Dispose(ref cachedVb);
                cachedLine = line;
                if (line != null) view.Transform.InvalidateWorldBBoxIfNeeded(line.GetBoundingBox());
            }
            if (line != null) {
                var startPoint = line.StartPoint3D;
                var flightMatrix = view.Transform.getLocalFromWorld(in view.vOrigin, in startPoint);
                var sharedData = view.Content.SharedShaderParameters;
                sharedData.SetWorldMatrix(context, in flightMatrix);
                material.AlbedoFactor = mainColor;
                sharedData.Material.SetValue(context, in material);
                if (cachedVb == null)
                    cachedVb = view.Content.CreateLineDrawableMesh(view.Transform, startPoint, line, sizeUnit == SizeUnit.Pixel, out _);

                // Pixel lines are drawn unlit without shadow or viewshed; tube lines upload their
                // radius and use the wireframe and shading settings.
                if (sizeUnit == SizeUnit.Pixel) {
                    cachedVb.SetShaders(
                        context,
                         view.EffectMode.NoLight().NoShadowOrViewshed()
                        );
                } else {
                    float size = 0;
                    if (sizeUnit == SizeUnit.Meter)
                        size = sizeMeter;
                    else if (sizeUnit == SizeUnit.Scene)
                        size = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;

                    // Width is a diameter, so the radius is half of it: a 10 m width gives a 5 m
                    // radius.
                    symbolSize = 0.5f * size;
                    var pointNLineEffect = view.Content.EffectPointNLines;
                    var pointsNLinesShaderData = new PointNLinesShaderData { Radius = symbolSize };
                    pointNLineEffect.Data.SetValue(context, in pointsNLinesShaderData);
                    cachedVb.SetShaders(context,
                        view.EffectMode.AsWireframe(DrawWireframe).WithLight(shading).NoShadowOrViewshed().AsDoubleSidedInconsistent()
                        );
                }
                cachedVb.Draw(context);
            }
        }

        /// <summary>
        /// First tests the ray against the expanded local box, treating a hit distance above 1 as
        /// no hit. It then tests the curve as a tube. The support line is tested only when drawn
        /// and only while the first test reported a closer hit.
        /// </summary>
        public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii) {
            if (InterpolatedPath != null) {
                var bbox = GetLocalBBox(view);
                var localRay = view.Transform.getLocalFromWorld(in view.vOrigin, in ray);
                if (!View3D.Mathematics.Collision.RayIntersectsBox(in localRay, in bbox, out float dist) || dist > 1) {
                    return NoIntersection(out closestii);
                }
                closestii = IntersectInformation.NoIntersection;
                float size;
                if (sizeUnit == SizeUnit.Meter)
                    size = sizeMeter;
                else if (sizeUnit == SizeUnit.Scene)
                    size = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;
                else
                    size = 2f * view.GetToPixelFactor(in bbox);
                bool success = IntersectionHelpers.IntersectPathTube(view, view.Transform, InterpolatedPath, in localRay, size * 0.5f, sizeUnit == SizeUnit.Pixel, false, 0.0, ref closestii, null, out bool isCloser);
                if (drawSupportLine && isCloser) success |= IntersectionHelpers.IntersectPathTube(view, view.Transform, SupportPath, in localRay, size * 0.5f, sizeUnit == SizeUnit.Pixel, false, 0.0, ref closestii, null, out isCloser);
                if (success) return this;
            }
            return NoIntersection(out closestii);
        }

        /// <summary>
        /// An animator exists only while OnFlightPointsChanged has produced an Interpolation.
        /// </summary>
        public override bool HasAnimator => Interpolation != null;

        /// <summary>
        /// The layer is unchecked while animating, except when tube lines are drawn as wireframe.
        /// </summary>
        public bool UncheckWhileAnimating => !DrawWireframe || sizeUnit == SizeUnit.Pixel;

        public override IAnimator GetAnimator(bool forVideoCreation) {
            if (Interpolation == null) return null;
            // The animator gets a new Interpolation built from the current one, plus this layer as
            // both related layer and settings, and its own yaw/pitch flags.
            return new FlightAnimator(Main.View3dExtension.Session, this, this, new Interpolation(Interpolation), AbsoluteYaw, AbsolutePitch, forVideoCreation, forVideoCreation, !forVideoCreation);
        }
    }
}
