/*
 * Shows a 3D model as a point layer on a map, anchored at one location, with stored height
 * conversion, model spatial reference, heading, tilt, roll and per-axis scaling. Every setter that
 * changes this placement calls OnGeoReferenceChanged, which invalidates the model instance's
 * reference; the instance then pulls a fresh ModelReference through the
 * GetUpdatedModelGeoReference delegate wired in the ModelInstance setter. In 2D the layer draws
 * the model envelope or a wireframe plus the base point symbol. In 3D it renders, hit-tests and
 * sizes shadow maps through the instance, and wires tiled models to the viewer session. The rest
 * handles XML project import and export, pack-and-go sizing and packing, and KML placemark import
 * and export.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Implements IDXResourceContainer so the 3D streaming code can ask the layer for tile
    /// priorities and the layer can release streamed tile resources.
    /// </summary>
    public sealed class ModelLayer : PointLayer, IDXResourceContainer
    {
        #region private members
        /// <summary>
        /// The layer owns this instance: the ModelInstance setter disposes any instance it
        /// replaces, and removing the layer disposes it by assigning null.
        /// </summary>
        private BaseModelInstance modelInstance;
        private string modelFile;
        private HeightConversion heightConversion;
        private ISpatRef? modelSpatRef;
        /// <summary>
        /// Angles are edited in the ranges given by the NumberEditorInfo attributes below. The
        /// scale factors are stored per axis and passed together as a DVector3 into every
        /// ModelReference.
        /// </summary>
        private double heading, tilt, roll, scaleX, scaleY, scaleZ;
        private bool shading = true;
        private TiledModelQuality tiledModelQuality = TiledModelQuality.High;
        #endregion

        public override decimal SortIndex => 5;

        public override bool IsSendable => false;

        public BaseModelInstance ModelInstance
        {
            get => modelInstance;
            // Assigning the instance that is already set does nothing, so the same object is never
            // disposed twice. Assigning null disposes the current instance and leaves the layer
            // without a model.
            set
            {
                if (modelInstance != value)
                {
                    if (modelInstance != null)
                    {
                        // The callback is cleared before Dispose so the disposed instance keeps no
                        // link back into this layer.
                        modelInstance.GetUpdatedModelReferenceFunc = null;
                        modelInstance.Dispose();
                    }

                    modelInstance = value;

                    if (modelInstance != null)
                    {
                        // The callback must be in place before OnGeoReferenceChanged invalidates
                        // the reference, because the instance rebuilds its reference through this
                        // delegate. CheckModelUpAxis then brings the stored angles in line with
                        // the new model's up axis.
                        modelInstance.GetUpdatedModelReferenceFunc = GetUpdatedModelGeoReference;
                        OnGeoReferenceChanged();
                        CheckModelUpAxis();
                    }
                }
            }
        }

        /// <summary>
        /// Makes the stored ModelUpAxis match the instance's up axis. When the layer is marked
        /// OldProject, the heading, tilt, roll and scaling are first converted for the instance's
        /// axis. After one pass the two axes are equal, so later calls change nothing. With no
        /// instance the call does nothing, which is why both the ModelInstance setter and property
        /// import call it.
        /// </summary>
        public void CheckModelUpAxis()
        {
            if (modelInstance != null)
            {
                if (ModelUpAxis != modelInstance.ModelUpAxis)
                {
                    if (ModelUpAxis == ModelUpAxis.OldProject)
                    {
                        var heading = ModelHeading;
                        var tilt = ModelTilt;
                        var roll = ModelRoll;
                        // Properties cannot be passed by ref, so the values are copied to locals,
                        // adjusted in place and written back.
                        DVector3 scaling = new(ScaleX, scaleY, scaleZ);

                        ModelReference.AdjustModelAnglesAndScalingForOldProjects(
                            modelInstance.ModelUpAxis,
                            ref scaling,
                            ref heading, ref tilt, ref roll);

                        // Writing back through the property setters raises a geo-reference change
                        // for each value that differs.
                        ModelHeading = heading;
                        ModelTilt = tilt;
                        ModelRoll = roll;
                        ScaleX = scaling.X;
                        scaleY = scaling.Y;
                        ScaleZ = scaling.Z;
                    }

                    ModelUpAxis = modelInstance.ModelUpAxis;
                }
            }
        }

        /// <summary>
        /// Supplies the instance with its current placement. It returns null while the layer has no
        /// point. The location is expressed in the map's spatial reference.
        /// </summary>
        private ModelReference? GetUpdatedModelGeoReference()
        {
            if (Point != null)
            {
                double demHeight = 0;
                // Only relative-height models need the terrain height under the anchor. A DEM
                // result of NoDataHeight becomes 0, so a model over an area with no DEM data is
                // placed as if the ground were at height 0.
                if (RelativeHeights)
                {
                    demHeight = GetDemHeight();
                    if (demHeight == NoDataHeight)
                        demHeight = 0;
                }

                return new(new DPoint(XCoordinate, YCoordinate, Height, Main.SpatialReference), heightConversion, RelativeHeights, demHeight,
                           new DVector3(scaleX, scaleY, scaleZ), ModelHeading, ModelTilt, ModelRoll, modelSpatRef);
            }

            return null;
        }

        public override string GetOnScreenInfo(DrawMapInfo mapInfo)
        {
            string result = base.GetOnScreenInfo(mapInfo);

            if (string.IsNullOrEmpty(result))
                return result;

            if (OnScreenInfoContainsCopyrightPlaceholder())
                result = result.Replace(CopyrightPlaceholder, modelInstance?.GetCopyright());

            return result;
        }

        private bool OnScreenInfoContainsCopyrightPlaceholder()
        {
            var onScreenInfo = OnScreenInfo;
            return onScreenInfo != null && onScreenInfo.Contains(CopyrightPlaceholder);
        }

        public const string CopyrightPlaceholder = "[Copyright]";

        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            if (SupportsPropBag)
                Main.ShowLayerProperties(this);
        }

        /// <summary>
        /// The background phase is requested only when a wireframe is wanted, because
        /// DrawBgGraphics draws the wireframe there. Selection and foreground are always used.
        /// </summary>
        public override MapRefresh UsedDrawPhases
        {
            get
            {
                var res = MapRefresh.Selection | MapRefresh.Foreground;

                if (DrawWireFrame)
                    res |= MapRefresh.Background;

                return res;
            }
        }

        public override bool UseSymbology3D => false;

        public override bool AllowDisentangle => false;

        public override bool CanRotate => false;

        /// <summary>
        /// Read-only in the grid; the constructor and XML import set the field directly.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        public string ModelFile => modelFile;

        /// <summary>
        /// Alias of Height that is hidden in the grid and never exported, so only imported property
        /// bags that still use this name reach it.
        /// </summary>
        [Obsolete("Fallback for 1.6.6-rc1")]
        [PropGrid]
        [NotExportable]
        [Browsable(false)]
        public double ZCoordinate
        {
            get => Height;
            set => Height = value;
        }

        [Obsolete("Fallback for 1.6.6-rc1")]
        [PropGrid]
        [NotExportable]
        [Browsable(false)]
        public bool RelativeToGround { set => RelativeHeights = value; }

        /// <summary>
        /// Maps true to ToEllipsoidal and false to None. It goes through the HeightConversion
        /// setter so a real change still invalidates the placement.
        /// </summary>
        [Obsolete("Fallback for versions earlier than 3.2.0-alpha7")]
        [PropGrid]
        [Category("Model")]
        [NotExportable]
        [Browsable(false)]
        public bool ConvertHeightToEllipsoid
        {
            get => heightConversion == HeightConversion.ToEllipsoidal;
            set => HeightConversion = value ? HeightConversion.ToEllipsoidal : HeightConversion.None;
        }

        /// <summary>
        /// This property is hidden while RelativeHeights is on (see
        /// UpdatePropertyVisibilityInternal).
        /// </summary>
        [PropGrid]
        [Category("Model")]
        public HeightConversion HeightConversion
        {
            get => heightConversion;
            set
            {
                if (heightConversion != value)
                {
                    heightConversion = value;
                    OnGeoReferenceChanged();
                }
            }
        }

        /// <summary>
        /// Exposes the model spatial reference as WKT. A null or empty string clears it.
        /// SpatRefHelpers.IsEqual compares the old and new reference, so when it treats them as
        /// equal no refresh happens.
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Model")]
        [Editor(typeof(UITypeEditors.SpatialReferenceSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string? ModelSpatRefString
        {
            get => modelSpatRef?.GetSpatRefWkt();
            set
            {
                ISpatRef? newModelSpatRef = null;
                if (!String.IsNullOrEmpty(value))
                    newModelSpatRef = SpatRefHelpers.CreateFromWkt(value, true);

                if (!SpatRefHelpers.IsEqual(newModelSpatRef, modelSpatRef))
                {
                    modelSpatRef = newModelSpatRef;
                    OnGeoReferenceChanged();
                }
            }
        }

        /// <summary>
        /// True maps to the shared GcsWgs84 instance and false clears the reference. The getter
        /// compares references, so an equal reference parsed from WKT reads as false. The setter
        /// always notifies, even when nothing changed.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [NotExportable]
        [Browsable(false)]
        [Obsolete("Old Property")]
        public bool ModelNorthIsGeographicNorth
        {
            get => modelSpatRef == SpatRefHelpers.GcsWgs84;
            set
            {
                modelSpatRef = value ? SpatRefHelpers.GcsWgs84 : null;
                OnGeoReferenceChanged();
            }
        }

        /// <summary>
        /// After CheckModelUpAxis this mirrors the instance's up axis. OldProject is the marker
        /// that makes the next check convert the angles and scaling.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [Browsable(false)]
        public ModelUpAxis ModelUpAxis { get; set; }

        /// <summary>
        /// The incoming value is compared before NormalizeAngle runs, so the stored heading is the
        /// normalized form.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [NumberEditorInfo(0, 359, 0)]
        public double ModelHeading
        {
            get => heading;
            set
            {
                if (heading != value)
                {
                    heading = value.NormalizeAngle();
                    OnGeoReferenceChanged();
                }
            }
        }

        [PropGrid]
        [Category("Model")]
        [NumberEditorInfo(-180, 180, 0)]
        public double ModelTilt
        {
            get => tilt;
            set
            {
                // Values below -180 are shifted up by one turn, then reduced modulo 360. For
                // example, -190 becomes 170 and 400 becomes 40. C# % keeps the sign, so -100 stays
                // -100.
                if (tilt != value)
                {
                    if (value < -180)
                        value += 360;

                    tilt = value % 360;
                    OnGeoReferenceChanged();
                }
            }
        }

        [PropGrid]
        [Category("Model")]
        [NumberEditorInfo(-180, 180, 0)]
        public double ModelRoll
        {
            get => roll;
            set
            {
                // Same wrapping as ModelTilt: -270 becomes 90, and 370 becomes 10.
                if (roll != value)
                {
                    if (value < -180)
                        value += 360;

                    roll = value % 360;
                    OnGeoReferenceChanged();
                }
            }
        }

        /// <summary>
        /// Old heading convention: the value is the negated ModelHeading, so setting Heading to 45
        /// stores ModelHeading = -45 before normalization.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [NotExportable]
        [Browsable(false)]
        [Obsolete("Old Property")]
        public double Heading { get => -ModelHeading; set => ModelHeading = -value; }

        /// <summary>
        /// The old Tilt maps to the negated ModelRoll (not ModelTilt). Setting Tilt to 10 gives
        /// ModelRoll = -10.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [NotExportable]
        [Browsable(false)]
        [Obsolete("Old Property")]
        public double Tilt { get => -ModelRoll; set => ModelRoll = -value; }

        /// <summary>
        /// The old Roll maps to the negated ModelTilt. Setting Roll to 20 gives ModelTilt = -20.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        [NotExportable]
        [Browsable(false)]
        [Obsolete("Old Property")]
        public double Roll { get => -ModelTilt; set => ModelTilt = -value; }

        /// <summary>
        /// Each scale setter invalidates the placement only when the factor actually changes, so
        /// setting the same value triggers no re-render.
        /// </summary>
        [PropGrid]
        [Category("Model")]
        public double ScaleX
        {
            get => scaleX;
            set
            {
                if (scaleX != value)
                {
                    scaleX = value;
                    OnGeoReferenceChanged();
                }
            }
        }

        [PropGrid]
        [Category("Model")]
        public double ScaleY
        {
            get => scaleY;
            set
            {
                if (scaleY != value)
                {
                    scaleY = value;
                    OnGeoReferenceChanged();
                }
            }
        }

        [PropGrid]
        [Category("Model")]
        public double ScaleZ
        {
            get => scaleZ;
            set
            {
                if (scaleZ != value)
                {
                    scaleZ = value;
                    OnGeoReferenceChanged();
                }
            }
        }

        /// <summary>
        /// This is only a request. The wireframe is drawn only when the instance also supports 2D
        /// drawing (see isDrawingWireFrame).
        /// </summary>
        [PropGrid]
        [Category("Symbology")]
        public bool DrawWireFrame { get; set; }

        /// <summary>
        /// Reacts to grid edits that need more than the next frame. A quality change is pushed to a
        /// tiled model right away and streaming is asked to reload, but only while the 3D viewer is
        /// open. Otherwise render applies the quality on each frame.
        /// </summary>
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            base.PropValueEdited(spec); 

            if (spec != null && spec.Name == "TiledModelQuality" && Main.Is3dViewerOpen)
            {
                if (modelInstance is TiledModel tiledModel)
                {
                    tiledModel.SetQuality(TiledModelQuality);
                    Main.View3dExtension.Session.Streaming.RequestResources();
                }
            }
            
            // When the wireframe is switched off on a checked layer, the background is redrawn so
            // the wireframe drawn in the background phase disappears.
            if (spec != null && spec.Name == "DrawWireFrame" && !DrawWireFrame && Main.CombinedLayerCheckStates.IsChecked(this))
                Main.RefreshMaps(MapRefresh.Background | MapRefresh.DelayedDrawing); 
        }

        /// <summary>
        /// The point comes from the reference's location. The placement fields are copied straight
        /// into the backing fields, so no change notifications fire before an instance exists.
        /// ModelInstance is then assigned through its setter, which wires the callback and runs the
        /// up-axis check with these values.
        /// </summary>
        public ModelLayer(MapViewerManager main, string name, string modelFile, BaseModelInstance? modelInstance, ModelReference modelReference)
            : base(main, name, modelReference.Location.CreateAdjustedPoint(modelReference.Location.SpatRef, modelReference.Location.IsZAware), new Symbology())
        {
            IsZAware = true;

            this.modelFile = modelFile;
            RelativeHeights = modelReference.RelativeToGround;
            heightConversion = modelReference.HeightConversion;
            heading = modelReference.Heading;
            modelSpatRef = modelReference.ModelSpatRef;
            tilt = modelReference.Tilt;
            roll = modelReference.Roll;
            scaleX = modelReference.Scaling.X;
            scaleY = modelReference.Scaling.Y;
            scaleZ = modelReference.Scaling.Z;
            // Height comes from the location's Z, independent of the adjusted point passed to the
            // base constructor.
            Height = modelReference.Location.Z;

            // On the map the anchor is drawn with a model icon from the program's Icons folder,
            // and no fill is used.
            symbology.PointSymbol = MultiPointSymbol.CreateSimpleImageSymbol("ModelSymbol", "General",
                                                                             MiscHelpers.ProgramFolder + @"\Icons\model.png");
            symbology.FillBrush = null;

            // When the caller supplies no instance, the model is loaded from modelFile here.
            ModelInstance = modelInstance ?? DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);

            castAndReceiveShadows = true;

            // Tiled models default to one-sided culling; other models keep the default CullModeEx.
            if (ModelInstance != null)
                if (ModelInstance.IsTiled)
                    CullModeEx = CullModeEx.OneSided;

            // The wireframe starts on only for models that support 2D drawing and have fewer than
            // 50000 2D primitives. A model with 60000 primitives starts with the wireframe off.
            DrawWireFrame = this.modelInstance is { SupportsDrawing2D: true } && this.modelInstance.GetPrimitiveCount2D() < 50000;

            // A new model layer starts checked in the 3D layer tree when the 3D extension exists.
            if (Main.View3dExtension != null)
                Main.View3dExtension.Layer3DNodeStates.SetChecked(this, true);

            UpdateLayerIcon();
        }

        /// <summary>
        /// Used only by XML import. Placement fields stay at their defaults until
        /// ImportLayerPropertiesFromXml fills them, and no model is loaded here.
        /// </summary>
        private ModelLayer(MapViewerManager main, string name, DPoint point) : base(main, name, point, new Symbology())
        {
            IsZAware = true;

            castAndReceiveShadows = true;
        }

        /// <summary>
        /// Only relative-height models depend on the terrain, so only they refresh their placement
        /// when the DEMs change.
        /// </summary>
        protected override void OnDemsChanged(MapViewerManager manager)
        {
            base.OnDemsChanged(manager);

            if (RelativeHeights)
                OnGeoReferenceChanged();
        }

        private void OnGeoReferenceChanged()
        {
            // With no instance there is nothing to update.
            if (modelInstance != null)
            {
                // After this call, new ModelReference will be obtained via the GetUpdatedModelGeoReference delegate.
                modelInstance.InvalidateModelReference();

                // The model may have moved or changed size, so the cached world bounding box,
                // shadow maps and viewsheds are invalidated before a new frame is requested.
                if (Main.Is3dViewerOpen)
                {
                    View3DSession session = Main.View3dExtension.Session;
                    session.Transform.InvalidateWorldBBox();
                    session.InvalidateShadowMapsAndViewsheds();
                    session.Viewer.RequestRender();
                }
            }
        }

        /// <summary>
        /// Returns the model envelope's extent widened to include the anchor point, since the
        /// anchor can lie outside the model's footprint. With no instance it returns the point's
        /// extent. An unchecked layer or a missing point gives Extent.Empty, and null nodeStates
        /// counts as checked.
        /// </summary>
        public override Extent GetMapExtent(Helpers.ILayerCheckStateProvider nodeStates)
        {
            if (nodeStates == null || nodeStates.IsChecked(this))
            {
                if (Point != null)
                {
                    if (modelInstance != null)
                    {
                        var extent = modelInstance.Envelope.Extent;
	                    var modelLocation = Point.Vec2;
                        extent.Include(ref modelLocation);
                        return extent;
                    }

                    return Point.Extent;
                }
            }

            return Extent.Empty;
        }

        protected override void OnGeometryChanged(DGeometry oldGeometry)
        {
            base.OnGeometryChanged(oldGeometry);
            OnGeoReferenceChanged();
        }

        /// <summary>
        /// Streaming is paused during removal so the loader does not work on a tiled model that is
        /// being detached and disposed. The finally block resumes streaming even if removal throws.
        /// </summary>
        public override void RemoveLayerInternal()
        {
            var session = Main.View3dExtension?.Session;

            if (session != null)
                session.Streaming.TerminateLoading();

            try
            {
                base.RemoveLayerInternal();

                if (modelInstance is TiledModel tm)
                    tm.Session = null;
                
                ModelInstance = null;
            }
            finally
            {
                session?.Streaming.ResumeLoading();
            }
        }

        /// <summary>
        /// Uses the same pause-and-resume pattern around releasing streamed tile resources.
        /// </summary>
        protected override void disposeResources()
        {
            base.disposeResources();

            var session = Main.View3dExtension?.Session;

            if (session != null)
                session.Streaming.TerminateLoading();

            try
            {
                DisposeStreamedResources();
            }
            finally
            {
                session?.Streaming.ResumeLoading();
            }
        }

        protected override void OnAddingToTree()
        {
            // Reloads the model from modelFile when the layer has none, before the base class adds
            // the layer to the tree.
            if (modelInstance == null)
                ModelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);

            base.OnAddingToTree();
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();

            // The wireframe option is offered only when the model can draw in 2D. The point symbol
            // is hidden while the wireframe is actually in use.
            propBag["DrawWireFrame"].Browsable = modelInstance is { SupportsDrawing2D: true };

            propBag["LinePen"].Browsable = true;
            propBag["PointSymbol"].Browsable = !isDrawingWireFrame;

            propBag["ReferenceScaleRendering"].Browsable = false;
            propBag["UseForViewShed"].Browsable = false;

            // Height conversion is hidden for relative heights. Render info and tiled quality are
            // shown only for tiled models.
            propBag["HeightConversion"].Browsable = !RelativeHeights;

            propBag["ShowRenderInfo"].Browsable = modelInstance is { IsTiled: true };
            propBag["TiledModelQuality"].Browsable = modelInstance is { IsTiled: true };
        }

        /// <summary>
        /// True only when the wireframe is requested and the instance supports 2D drawing, with a
        /// null instance counting as unsupported.
        /// </summary>
        private bool isDrawingWireFrame => DrawWireFrame && modelInstance is { SupportsDrawing2D: true };

        /// <summary>
        /// Draws the wireframe in the background phase. UsedDrawPhases requests this phase only
        /// when DrawWireFrame is set.
        /// </summary>
        public override void DrawBgGraphics(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            if (nodeStates.IsChecked(this))
                if (Point != null)
                    if (isDrawingWireFrame)
                        modelInstance.Draw2D(mapInfo, renderer, symbology);
        }

        /// <summary>
        /// In wireframe mode, the base point symbol is drawn only when the anchor lies outside the
        /// envelope. When the anchor is inside, only the label is drawn at the anchor's pixel.
        /// Without the wireframe, the envelope outline and then the base symbol are drawn.
        /// </summary>
        public override void DrawFgGraphics(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (nodeStates.IsChecked(this) && Point != null && IsInScaleRange(mapInfo.MapScale))
                {
                    if (isDrawingWireFrame)
                    {
                        var extent = modelInstance.Envelope.Extent;
                        var location = Point.Vec2;

                        if (!extent.isPointInside(ref location))
                            base.DrawFgGraphics(nodeStates, mapInfo, renderer);
                        else
                        {
                            if (symbology.ShowLabel)
                            {
                                mapInfo.MapToPixel(Point.X, Point.Y, out int px, out int py);
                                renderer.DrawLabel(GetReplacedText(), px, py, mapInfo, symbology);
                            }
                        }
                    }
                    else
                    {
                        renderer.DrawGeometry(modelInstance.Envelope, mapInfo, symbology);
                        base.DrawFgGraphics(nodeStates, mapInfo, renderer);
                    }
                }
            }
            catch (Exception ex)
            {
                // Drawing errors go to OnDrawException instead of propagating to the map drawing
                // caller.
                OnDrawException(ex);
            }
        }

        /// <summary>
        /// A selected layer gets its envelope outlined with the selection symbology. The base point
        /// selection is added only when the anchor lies outside the envelope. In every other case
        /// the base selection drawing runs.
        /// </summary>
        public override void DrawSelections(Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (IsSelected && modelInstance != null && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    renderer.DrawGeometry(modelInstance.Envelope, mapInfo, Main.ViewingSettings.SelectedSymbology);

                    var extent = modelInstance.Envelope.Extent;
                    var location = Point.Vec2;

                    if (!extent.isPointInside(ref location))
                        base.DrawSelections(nodeStates, mapInfo, renderer);
                }
                else
                    base.DrawSelections(nodeStates, mapInfo, renderer);
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        /// <summary>
        /// Hit-tests against both the anchor point and the model envelope, so a click anywhere
        /// inside the footprint hits the layer.
        /// </summary>
        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            var res = new DGeometryCollectionBuilder(Geometry.SpatRef, Geometry.IsZAware);
            res.Geometries.Add(Geometry.CreateBuilder());
            if (modelInstance != null)
                res.Geometries.Add(modelInstance.Envelope.CreateBuilder());

            return res.BuildGeometry();
        }

        /// <summary>
        /// For pack-and-go with data, the model is loaded if needed and packed into the export
        /// folder, and the relative path of the packed copy is stored. Otherwise the stored path is
        /// relative to the current model file.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode mapNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

            string exportedModelFile;
            if (exportSettings is PackAndGoSettings packAndGoSettings && !packAndGoSettings.GetPackAndGoLayerSettings(this).ConnectionInfoOnly)
            {
                if (modelInstance == null)
                    ModelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);

                // Packing uses GZipOptimal by default. Only a tiled model whose pack settings have
                // Compress turned off is packed uncompressed.
                CompressionType comp = CompressionType.GZipOptimal;
                if (ModelInstance.IsTiled)
                {
                    var pngsl = packAndGoSettings.GetPackAndGoLayerSettings(this);
                    if (pngsl != null && !pngsl.Compress)
                        comp = CompressionType.None;
                }

                exportedModelFile = exportSettings.GetRelativePath(PathEx.Combine(exportSettings.Folder, packAndGoSettings.PackModel(modelFile, ModelInstance, comp)), true);
            }
            else
                exportedModelFile = exportSettings.GetRelativePath(modelFile, true);

            XmlHelper.exportValue(exportSettings, XmlDoc, mapNode, "ModelFile", exportedModelFile);

            return mapNode;
        }

        public override PackCapabilities PackCapabilities => PackCapabilities.GetDefaultPackCapabilities(this, true);

        /// <summary>
        /// Connection-only packing contributes 0 bytes. Otherwise a file's size is added only the
        /// first time its key appears in packedFiles. Two layers sharing one file therefore count
        /// it once, because the first call adds the key and the second skips it.
        /// </summary>
        public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
        {
            if (packAndGoLayerSettings.ConnectionInfoOnly)
                return 0;

            if (modelInstance == null)
                ModelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);

            long res = base.GetPackSize(packAndGoLayerSettings, packedFiles);

            foreach (var file in ModelInstance.GetPackSize())
            {
                if (!packedFiles.Contains(file.Key))
                {
                    packedFiles.Add(file.Key);
                    res += file.Value;
                }
            }

            return res;
        }

        /// <summary>
        /// Loads the model before creating the layer. The first attempt confirms the connection
        /// without forcing a prompt. If loading fails, the connection is confirmed again with the
        /// flag set. An empty answer skips the layer by returning null. An unchanged path rethrows
        /// the original exception. A different path is loaded once more, and any error from that
        /// load propagates.
        /// </summary>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string layerName = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref layerName, errorLogger);

            string modelFile = null;
            XmlHelper.importValue(importSettings, xmlNode, "ModelFile", ref modelFile, errorLogger);
            modelFile = importSettings.GetAbsolutePath(modelFile, true);

            BaseModelInstance modelInstance;
            try
            {
                importSettings.Main.ConfirmImportedLayerConnection(importSettings, layerName, ref modelFile, false);
                modelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);
            }
            catch
            {
                string prevModelFile = modelFile;
                importSettings.Main.ConfirmImportedLayerConnection(importSettings, layerName, ref modelFile, true);

                if (!string.IsNullOrEmpty(modelFile))
                { 
                    if (modelFile == prevModelFile)
                        throw;

                    modelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFile);
                }
                else
                    return null;
            }

            // A stored geometry that is not a point yields null here.
            var location = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPoint;

            var modelLayer = new ModelLayer(importSettings.Main, layerName, location);
            // Properties are imported before the instance is assigned. CheckModelUpAxis inside the
            // import does nothing without an instance, and the ModelInstance setter then converts
            // OldProject angles that have already been read.
            modelLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            modelLayer.ModelInstance = modelInstance;
            modelLayer.modelFile = modelFile;
            modelLayer.UpdatePropertyVisibility();

            return modelLayer;
        }

        /// <summary>
        /// Writes a standard KML model placemark, then adds the layer type and the full property
        /// bag so ImportGraphicsFromKml can restore the settings that KML cannot hold.
        /// </summary>
        public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
        {
            var res = CreateKmlPlacemarkNode(kmlExport, Name, Description, RelativeHeights, 
                                             KmlExportGeometry, Height, ModelHeading, ModelTilt, ModelRoll,
                                             ScaleX, ScaleY, ScaleZ, ModelFile);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, res, "Type", XmlHelper.GetTypeString(GetType()));
            GetPropBag().ExportPropertiesToXml(kmlExport.ExportSettings, kmlExport.xmlDoc, res);
            return res;
        }

        /// <summary>
        /// Builds a Placemark whose Model element holds altitudeMode, the lat/lon location with the
        /// given Z, Orientation, Scale and a Link. altitudeMode is "relativeToGround" or
        /// "absolute", and the href is written relative to the export settings.
        /// </summary>
        public static XmlNode CreateKmlPlacemarkNode(KmlExport kmlExport, string name, string description, bool relativeToGround, 
            DGeometry kmlExportGeometry, double zCoordinate, double heading, double tilt, double roll, double scaleX, double scaleY, double scaleZ, string modelFile)
        {
            var res = kmlExport.xmlDoc.CreateElement("Placemark", kmlExport.KmlNs);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, res, "name", kmlExport.KmlNs, name);
            XmlHelper.exportOptionalValue(kmlExport.ExportSettings, kmlExport.xmlDoc, res, "description", kmlExport.KmlNs, description);

            XmlNode modelNode = kmlExport.xmlDoc.CreateElement("Model", kmlExport.KmlNs);
            res.AppendChild(modelNode);

            string altitudeMode = "relativeToGround";
            if (relativeToGround == false)
                altitudeMode = "absolute";

            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, modelNode, "altitudeMode", kmlExport.KmlNs, altitudeMode);
            KmlExport.ExportLatLonLocation(kmlExport.ExportSettings, kmlExport.xmlDoc, modelNode, kmlExportGeometry, zCoordinate, kmlExport.KmlNs, true);

            var orientationNode = kmlExport.xmlDoc.CreateElement("Orientation", kmlExport.KmlNs);
            modelNode.AppendChild(orientationNode);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, orientationNode, "heading", kmlExport.KmlNs, heading);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, orientationNode, "tilt", kmlExport.KmlNs, tilt);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, orientationNode, "roll", kmlExport.KmlNs, roll);

            var scaleNode = kmlExport.xmlDoc.CreateElement("Scale", kmlExport.KmlNs);
            modelNode.AppendChild(scaleNode);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, scaleNode, "x", kmlExport.KmlNs, scaleX);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, scaleNode, "y", kmlExport.KmlNs, scaleY);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, scaleNode, "z", kmlExport.KmlNs, scaleZ);

            var linkNode = kmlExport.xmlDoc.CreateElement("Link", kmlExport.KmlNs);
            modelNode.AppendChild(linkNode);
            XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, linkNode, "href", kmlExport.KmlNs, kmlExport.ExportSettings.GetRelativePath(modelFile, false));

            return res;
        }

        /// <summary>
        /// Starting values are used where the KML leaves orientation or scale out: 0 for the
        /// angles, 1 for the scales, and relativeToGround for the altitude mode.
        /// </summary>
        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string layerName = kmlImport.GetNodeName(node, errorLogger);

            var modelNode = node.SelectSingleNode("Model");

            string altitudeMode = "relativeToGround";
            XmlHelper.importOptionalValue(kmlImport.ImportSettings, modelNode, "altitudeMode", ref altitudeMode, errorLogger);
            // Any altitudeMode other than "relativeToGround", including "absolute" and
            // "clampToGround", gives absolute heights.
            bool relativeToGround = altitudeMode == "relativeToGround";

            var location = KmlImport.ImportLatLonLocation(kmlImport.ImportSettings, modelNode, errorLogger);

            double heading = 0;
            double tilt = 0;
            double roll = 0;

            var orientationNode = modelNode.SelectSingleNode("Orientation");
            if (orientationNode != null)
            {
                XmlHelper.importOptionalValue(kmlImport.ImportSettings, orientationNode, "heading", ref heading, errorLogger);
                XmlHelper.importOptionalValue(kmlImport.ImportSettings, orientationNode, "tilt", ref tilt, errorLogger);
                XmlHelper.importOptionalValue(kmlImport.ImportSettings, orientationNode, "roll", ref roll, errorLogger);
            }

            double scaleX = 1;
            double scaleY = 1;
            double scaleZ = 1;

            var scaleNode = modelNode.SelectSingleNode("Scale");
            if (scaleNode != null)
            { 
                XmlHelper.importValue(kmlImport.ImportSettings, scaleNode, "x", ref scaleX, errorLogger);
                XmlHelper.importValue(kmlImport.ImportSettings, scaleNode, "y", ref scaleY, errorLogger);
                XmlHelper.importValue(kmlImport.ImportSettings, scaleNode, "z", ref scaleZ, errorLogger);
            }

            string linkFile = "models/model.dae";
            var linkNode = modelNode.SelectSingleNode("Link");
            XmlHelper.importValue(kmlImport.ImportSettings, linkNode, "href", ref linkFile, errorLogger);
            linkFile = kmlImport.ImportSettings.GetAbsolutePath(linkFile, true);

            // KML placements are built with ellipsoidal height conversion, a WGS84 geographic
            // model reference and a DEM height of 0. The heading, tilt and roll are taken as read.
            var modelReference = new ModelReference(location, HeightConversion.ToEllipsoidal, relativeToGround, 0, new DVector3(scaleX, scaleY, scaleZ), heading, tilt, roll, SpatRefHelpers.GcsWgs84);

            var modelLayer = new ModelLayer(kmlImport.MapViewerManager, layerName, linkFile, null, modelReference);

            // This case applies only to a file named model.glb with tilt -90 and roll 0 that has
            // an info.txt beside it. The heading is turned by 180 and tilt and roll are cleared,
            // so a heading of 30 becomes 210. Any exception, such as a path with no directory, is
            // swallowed and the KML orientation is kept.
            if (linkFile.EndsWith("model.glb", StringComparison.InvariantCultureIgnoreCase) && tilt == -90 && roll == 0)
            {
                try
                { 
                    // This is an optimized GLB from Drone2Map
                    if (File.Exists(Path.Combine(Path.GetDirectoryName(linkFile), "info.txt")))
                    { 
                        modelLayer.ModelHeading = heading + 180;
                        modelLayer.ModelTilt = 0;
                        modelLayer.ModelRoll = 0;
                    }
                }
                catch
                {}
            }

            // Restores the property bag written by ExportGraphicsToKml. The description is applied
            // only when the node has one.
            modelLayer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            
            string description = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
                modelLayer.Description = description;

            return modelLayer;
        }

        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // The marker is set before the base import so CheckModelUpAxis at the end can convert
            // angles and scaling for the loaded model.
            if (xmlNode.SelectSingleNode("Properties") != null)
                ModelUpAxis = ModelUpAxis.OldProject;

            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
  
            CheckModelUpAxis();
        }

        #region 3D properties
        /// <summary>
        /// Passed to WithLight in render, so turning it off draws the model unlit.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public bool Shading { get => shading; set => shading = value; }

        /// <summary>
        /// Applied to the draw mode on every render through CullModeExHelper.Apply.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public CullModeEx CullModeEx { get; set; }

        /// <summary>
        /// Hidden and never exported; both directions convert through CullModeExHelper.
        /// </summary>
        [PropGrid]
        [NotExportable]
        [Obsolete("Use CullModeEx instead.")]
        [Browsable(false)]
        public CullMode CullMode
        {
            get => CullModeExHelper.Convert(CullModeEx);
            set => CullModeEx = value.Convert(CullModeEx.DoubleSided);
        }

        /// <summary>
        /// render pushes this to tiled models each frame, and PropValueEdited also pushes it right
        /// away while the 3D viewer is open.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public TiledModelQuality TiledModelQuality { get => tiledModelQuality; set => tiledModelQuality = value; }

        /// <summary>
        /// render forwards it to tiled models together with the layer name.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public bool ShowRenderInfo { get; set; }

        #endregion

        #region 3D Rendering

        /// <summary>
        /// Reads the bounds straight from the instance.
        /// </summary>
        public override DBoundingBox WorldBBox => modelInstance.WorldBBox;

        /// <summary>
        /// Only shadow-casting layers widen the shadow-map box. The preferred resolution is lowered
        /// to the model's best resolution when that is smaller: with 0.5 requested and a best
        /// resolution of 0.2, it becomes 0.2.
        /// </summary>
        public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
        {
            if (CastAndReceiveShadows)
            {
                var worldBBox = WorldBBox;
                bbox.Include(ref worldBBox);

                if (modelInstance.BestResolution != null)
                    preferredResolution = Math.Min(preferredResolution, modelInstance.BestResolution.Value);
            }
        }

        protected override void render(ViewSettings view, ID3D11DeviceContext context)
        {
            // Non-shadow-casting layers skip the shadow-map pass entirely.
            if (view.vpType == VPType.vpShadowMap && !CastAndReceiveShadows)
                return;

            // The draw mode is built from the view's effect mode, with lighting set by Shading and
            // the shadow or viewshed flag set by CastAndReceiveShadows. Culling is then applied on
            // top.
            var drawMode = EffectModeHelpers.WithShadowOrViewshed(view.EffectMode.WithLight(shading), CastAndReceiveShadows);

            CullModeExHelper.Apply(CullModeEx, ref drawMode);

            if (modelInstance is TiledModel model)
            {
                model.ShowRenderInfo = ShowRenderInfo;
                model.ShowRenderInfoName = Name;
                model.SetQuality(TiledModelQuality);
                model.CollectCopyrights = OnScreenInfoContainsCopyrightPlaceholder() && Main.RootLayer is MapLayer ml ? ml.ShowOnScreenInfo : false;
            }

            modelInstance.Draw3D(view, context, drawMode, IsSelected);
        }

        /// <summary>
        /// On a hit, the distance along the ray becomes the intersection info and this layer is
        /// returned. A miss returns through NoIntersection.
        /// </summary>
        public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
        {
            if (modelInstance.Intersects3D(view, in ray, out float distance))
            {
                closestii = new IntersectInformation(in ray, distance); 
                return this;
            }

            return NoIntersection(out closestii);
        }

        /// <summary>
        /// Limits the culling choices in the grid to the six listed modes. It also gives the
        /// spatial reference editor access to the map viewer manager.
        /// </summary>
        protected override PropBag createPropBag()
        {
            var res = base.createPropBag();

            if (res != null)
            {
                var restrictedList = LocalizedEnums.Default.GetEnumLocalization<CullModeEx>().GetRestrictedList(
                     new[] { CullModeEx.None, CullModeEx.DoubleSided, CullModeEx.OneSided, CullModeEx.DoubleSidedInversed, CullModeEx.OneSidedInversed, CullModeEx.DoubleSidedInconsistent });

                res[nameof(CullModeEx)].setListConverter(restrictedList);
                res[nameof(ModelSpatRefString)].setAttribute(new UITypeEditors.MapViewerManagerAttribute(Main));
            }

            return res;
        }

        public override void View3DStarted(View3DSession session)
        {
            // The layer counts as inside the 3D extent when its geometry is a point and one of
            // three things holds: clipping is off, the anchor lies in the loaded world extent, or
            // a non-empty model envelope overlaps that extent.
            var loadedWorldExtent = session.Transform.LoadedWorldExtent;
            isIn3DExtent = Geometry is DPoint point && 
                           (!session.Transform.ClipWithLoadedWorldExtent || loadedWorldExtent.isPointInside(point.X, point.Y) ||
                            (ModelInstance?.Envelope is { Extent: var extent } && !extent.isEmpty && Extent.Intersects(ref extent, ref loadedWorldExtent)));

            // Tiled models need the session for streaming. View3DStopped and RemoveLayerInternal
            // clear it again.
            if (modelInstance is TiledModel tm)
                tm.Session = Main.View3dExtension.Session;
        }

        public override void View3DStopped()
        {
            base.View3DStopped();

            if (modelInstance is TiledModel tm)
                tm.Session = null;
        }

        // Only for plugins! Not used by MapViever.
        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum)
        {
            // Only tiled models add priorities. Whether the layer is rendered in the session's
            // layer states is passed along with the origin and frustum.
            if (modelInstance is TiledModel ts)
                ts.ComputePriorities(resourcePriorities, in origin, in frustum,
                                     IsRendered(Main.View3dExtension.Session.LayerNodeStates));
        }

        /// <summary>
        /// Releases streamed data for tiled models only. When flat TileLevels exist each tile is
        /// released directly; otherwise the tile tree is walked from RootTiles.
        /// </summary>
        public void DisposeStreamedResources()
        {
            if (modelInstance is TiledModel tiledModel)
            {
                if (tiledModel.TileLevels != null)
                {
                    foreach (var tileLevel in tiledModel.TileLevels)
                    {
                        foreach (var tile in tileLevel)
                            tile.DisposeStreamedResources();
                    }
                }
                else
                {
                    foreach (var tile in tiledModel.RootTiles)
                        disposeStreamedResourcesRecursive(tile);
                }
            }
        }

        /// <summary>
        /// Depth-first: a tile is released before its subtiles, and a null SubTiles ends the
        /// branch.
        /// </summary>
        private void disposeStreamedResourcesRecursive(ModelTile tile)
        {
            tile.DisposeStreamedResources();
            
            if (tile.SubTiles != null)
            {
                foreach (var subTile in tile.SubTiles)
                    disposeStreamedResourcesRecursive(subTile);
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the public method so both entry points behave
        /// the same.
        /// </summary>
        void IDXResourceContainer.ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum)
        {
            ComputePriorities(resourcePriorities, in origin, in frustum);
        }

        #endregion
    }
}
