#if FULL_BUILD
using Evergine.Bindings.Draco;
#endif
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.SatelliteSceneSearch;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Microsoft.Extensions.Logging;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.Layer
{
    public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem, ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
    {

        public class TooManyUniqueValuesException : Exception {
            public TooManyUniqueValuesException() {

            }
            /// <param name="inner"></param>
            public TooManyUniqueValuesException(Exception inner) : base(null, inner) {

            }
            public override string Message {
                get {
                    return string.Format(ResLibViewerStrings.RasterLayer_Error_Too_Many_Unique_Values, maxUniqueValCount);
                }
            }
        }

        /// <param name="view"></param>
        /// <param name="context"></param>
        protected override void render(ViewSettings view, ID3D11DeviceContext context) {
            if (IsSelected && view.vpType != VPType.vpShadowMap) {
                var gwt = view.Transform;
                var origin = view.vOrigin;
                var wbbox = WorldBBox;
                var lbbox = gwt.getLocalFromWorld(in origin, in wbbox);
                var scale = lbbox.Max - lbbox.Min;
                InstanceMatrix.ScalingTranslation(in scale, in lbbox.Min, out var lwt);
                view.RenderOptions.SelectionBoxInstanceRenderer.DrawInstanceBuffered(view, context, view.EffectMode.NoShadowOrViewshed(), in lwt);
            }

            var cachedSurface = this.cachedSurface;

            if (cachedSurface != null) {
                cachedSurface.RenderInfoName = Name;
                cachedSurface.RenderWrapped(view, context);
            }
        }

        /// <inheritdoc />
        public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii) {
            if (cachedSurface is {} s) {
                if (!s.Intersect(view, in ray, isecMode, out closestii))
                    return null;
                return this;
            }
            return NoIntersection(out closestii);
        }

        protected override void disposeResources() {
                cachedDemWBBox = null;
                if (cachedSurface != null) {
                    var session = cachedSurface.Session;
                    session.Streaming.TerminateLoading();
                    try {
                        cachedSurface.Dispose();
                        cachedSurface = null;
                    }
                    finally {
                        session.Streaming.ResumeLoading();
                    }
                }
        }


        private static readonly Encryption ConnectionEncryption = new Encryption(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

        /// <param name="resourcePriorities"></param>
        /// <param name="origin"></param>
        /// <param name="frustum"></param>
        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum) {
            if (cachedSurface is SurfaceDrawable surf)
                surf.ComputePriorities(resourcePriorities, in origin, in frustum, IsRendered(surf.Session.LayerNodeStates));
        }
        /// <inheritdoc/>
        public void DisposeStreamedResources() {
            cachedSurface?.DisposeStreamedResources();
        }

        /// <param name="importSettings"></param>
        /// <param name="settings3dNode"></param>
        /// <param name="errorLogger"></param>
        protected override void ImportOld3DViewerProperties(ExportImportSettings importSettings, XmlNode settings3dNode, ImportErrorLogger errorLogger) {
            if (Main.View3dExtension is { } view3DExtension && useAsDem && view3DExtension.Layer3DNodeStates.IsChecked(this)) {
                // use this DEM in 3d.
                view3DExtension.SetOldDemSettings(importSettings, settings3dNode, errorLogger);
            }
        }

        void IDXResourceContainer.ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum)
        {
            ComputePriorities(resourcePriorities, in origin, in frustum);
        }

        /// <param name="contextMenuStrip"></param>
        /// <param name="mapControl"></param>
        protected override void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip, IMapControl mapControl) {
            base.createZoomToContextMenuItems(contextMenuStrip, mapControl);
            var app = Main.AppConfig;
            if (app.IsExtensionEnabled("RotationSpatRef") && mapControl is MapControl && RasterInfo.RpcParameters != null) {
                contextMenuStrip.Items.Add(ResLibViewerStrings.Align_View_to_Acquisition_Angle,
                    ResLibViewerImages.ViewPoint,
                    (s, e) => {
                        Align2DViewToAcquisitionAngle();
                        mapControl.Focus();
                    });
            }
            if (mapControl is ViewerControl && RasterInfo.RpcParameters != null && IsIn3DExtent) {
                contextMenuStrip.Items.Add(ResLibViewerStrings.Align_View_to_Acquisition_Angle,
                    ResLibViewerImages.ViewPoint,
                    (s, e) => {
                        AlignViewToAcquisitionAngle();
                        mapControl.Focus();
                    });
            }
        }

        private void Align2DViewToAcquisitionAngle() {
            using var transform = new RpcTransform(RasterInfo, RasterInfo.RpcParameters);
            transform.GetAzimuthElevation(out var inA, out var inE);
            var wgs1Center = transform.GetExtent().Center;
            Main.SetRotationSpatRef(wgs1Center, 180 - inA);
        }

        /// <inheritdoc/>
        public override void OnNodeLabelAltClick(IMapControl mapControl) {
            if (mapControl is ViewerControl && RasterInfo.RpcParameters != null && IsIn3DExtent) {
                AlignViewToAcquisitionAngle();
            }
            else {
                base.OnNodeLabelAltClick(mapControl);
            }
        }

        /// <summary>
        /// View is seen from the camera.
        /// </summary>
        public void AlignViewToAcquisitionAngle() {
            View3DSession session = Main.View3dExtension.Session;
            var viewer = session.Viewer;

            var dir = GetToSatDirection();
            var scaledDir = dir.ScaledZ(viewer.Session.Transform.Exaggeration);
            var z = scaledDir.NormalizedSafe();
            Vector3 up;
            if (Math.Abs(z.Z).IsNearOne()) {
                //z is close to up vector, we then take x as up vector
                up = new Vector3(1, 0, 0);
            }
            else {
                //if z is not close to up vector, we can normalize the cross product of z with unit z as up vector
                var x = Vector3.Cross(new Vector3(0, 0, 1), z);
                up = x.NormalizedSafe();
            }

            var secondsUntilReached = 1;
            var flightPoints = new FlightPoint[2];
            flightPoints[0] = viewer.GetCurrentCockpit(0);
            flightPoints[1] = viewer.GetFlightPoint(secondsUntilReached,
                session.Views[3].vOrigin,
                z,
                up,
                flightPoints[0].UsePixelFieldOfView,
                flightPoints[0].FieldOfView,
                flightPoints[0].PixelFieldOfView);

            var inter = new FlightLineInterpolation(flightPoints, true);
     
            var flightAnimator = new FlightAnimator(
                 session, 
                 new FlightAnimationSettings(),
                 this,
                 inter,
                 true,
                 true,
                 false, false,
                 false);
            flightAnimator.StartAnimation();

            if (session.Prop.StereoTechnique.IsVR()) {
                flightAnimator.UpdateWorld(secondsUntilReached);
            }

            viewer.RequestRender();
        }

        private bool OnScreenInfoContainsCopyrightPlaceholder() {
            var info = OnScreenInfo;
            return info != null && info.Contains(CopyrightPlaceholder);
        }

        private bool OnScreenInfoContainsCaptureDatePlaceholder() {
            var info = OnScreenInfo;
            return info != null && info.Contains(CaptureDatePlaceholder);
        }

        /// <inheritdoc/>
        public override string GetOnScreenInfo(DrawMapInfo mapInfo) {
            var info = base.GetOnScreenInfo(mapInfo);
            if (string.IsNullOrEmpty(info))
                return info;

            var hasCopyright = OnScreenInfoContainsCopyrightPlaceholder();
            var hasCaptureDate = OnScreenInfoContainsCaptureDatePlaceholder();
            if ((hasCopyright || hasCaptureDate) && RasterLevels.RasterReaderWriter.SupportsImageInfo) {
                var pixelRange = IndexExtent.Empty;
                IRasterReaderWriter readerWriter = null;
                if (mapInfo != null) {
                    var lowestLevel = minUsedLevel;
                    if (lowestLevel == 0)
                        lowestLevel = Math.Max(ProjectedLevels.MinLevel, -10);
                    var level = ProjectedLevels.GetSuggestedLevel(mapInfo.CellSize.X, pyramidLevelBiasValue, lowestLevel);
                    var levelRaster = ProjectedLevels.GetLevelRaster(level);
                    pixelRange = levelRaster.getRelevantPixelRange(mapInfo.FullExtent);
                    readerWriter = levelRaster.RasterReaderWriter;
                }

                if (readerWriter != null && !pixelRange.isEmpty) {
                    var copyrights = hasCopyright ? new CopyrightsHelper() : null;
                    var captureDates = hasCaptureDate ? new CaptureDateRangeHelper() : null;
                    if (readerWriter.GetImageInfo(pixelRange, copyrights, captureDates)) {
                        if (copyrights != null)
                            info = info.Replace(CopyrightPlaceholder, "Copyrights: " + (copyrights.GetSortedCombinedCopyrights() ?? "N/A"));
                        if (captureDates != null) {
                            var dateRange = captureDates.GetDateRangeString();
                            if (dateRange != null)
                                dateRange = "(" + dateRange + ")";
                            info = info.Replace(CaptureDatePlaceholder, dateRange);
                        }
                    }
                }
            }
            return info;
        }
    }
}
