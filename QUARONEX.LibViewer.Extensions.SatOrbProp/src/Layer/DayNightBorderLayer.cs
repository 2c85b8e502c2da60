/*
 * Shades the night side of the earth on the map for one UTC time, as a semi-transparent polygon
 * layer. GetDayNightGeometry derives the night polygon in WGS-84 degrees from sun positions.
 * GetDayNightGeometryProjected turns that polygon into map coordinates, and DrawFgGraphics fetches
 * it on each foreground draw and hands it to the renderer. Both results are cached in fields that
 * Invalidate clears whenever DateTimeUtc is set or the spatial reference changes. The timeline
 * methods drive DateTimeUtc from the map's time slider: they save the layer's own time on the
 * first step and restore it on reset.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Layer
{
    public partial class DayNightBorderLayer : GraphicsElementLayer
    {
        /// <summary>
        /// Starts at the moment the layer is created; the DateTimeUtc setter later stores every
        /// value with Utc kind.
        /// </summary>
        private DateTime dateTimeUtc = DateTime.UtcNow;
        /// <summary>
        /// Night polygon in WGS-84 degrees; null means it is rebuilt on the next request.
        /// </summary>
        private DMultiPolygon dayNightGeometryGCS; 
        /// <summary>
        /// Night polygon in map coordinates; it stays null after a draw that had to clip to the
        /// current view, because that result is returned without being cached.
        /// </summary>
        private DMultiPolygon dayNightGeometryProjected; 
        
        /// <summary>
        /// True from the first timeline step until ResetTimeLineStatus, so that only the first step
        /// saves the time.
        /// </summary>
        private bool timeLineSet;
        /// <summary>
        /// The layer's own time from before the timeline took over, put back on reset.
        /// </summary>
        private DateTime storedDateTime;

        public DayNightBorderLayer(MapViewerManager main, string name)
            : base(main, name, null, false)
        {
            // Both colours are black with alpha 170 of 255, so the night area is drawn about two
            // thirds opaque over the map.
            symbology = Symbology.GetDefaultPolygonSymbology("Semi-Transparent Black", Color.FromArgb(170, 0, 0, 0), Color.FromArgb(170, 0, 0, 0));
            UpdateLayerIcon();
        }

        public override void UpdateLayerIcon()
        {
            // The overlay is added to a clone, so the resource bitmap itself is not drawn on.
            Bitmap iconBitmap = (Bitmap)ResLibViewerExtSatOrbPropImages.DayNight.Clone();
            base.AddOverlayIcon(iconBitmap);
            this.NodeIcon = new ImageIconDrawer(iconBitmap, Symbology.GetDefaultIconSize());
        }

        public override bool CanRotate
        {
            get
            {
                return false;
            }
        }

        public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
        {
            return null;
        }

        public override void OnSpatRefChanged()
        {
            base.OnSpatRefChanged();
            // The projected cache depends on the map's spatial reference, so both caches are
            // dropped and rebuilt at the next draw.
            this.Invalidate();
        }

        public override bool AllowKmlExport
        {
            get
            {
                return false;
            }
        }

        public override bool AllowGpkgShapeExport
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Clears both caches; the next GetDayNightGeometryProjected call rebuilds them from the
        /// current time and spatial reference.
        /// </summary>
        public void Invalidate()
        {
            this.dayNightGeometryGCS = null;
            this.dayNightGeometryProjected = null;
        }

        /// <summary>
        /// The night side of the earth at DateTimeUtc in WGS-84, cached until Invalidate: the
        /// terminator, one vertex per degree of longitude, closed over the pole the sun does not
        /// reach. The sun's declination is its altitude at the north pole, and the terminator
        /// latitude follows from the altitude on the equator: tan(lat) = -sin(alt0) / sin(decl).
        /// </summary>
        private DMultiPolygon GetDayNightGeometry()
        {
            if (this.dayNightGeometryGCS == null)
            {
                SunPosition.CalculateSunPosition(this.dateTimeUtc, 90.0, 0.0, out _, out double declination);
                double sinDeclination = Math.Sin(declination * Math.PI / 180.0);
                // 361 terminator vertices for longitudes -180 to 180 inclusive, then two corners
                // at the night pole and a closing copy of the first vertex: 361 + 2 + 1 = 364.
                DVector2[] ring = new DVector2[364];
                for (int lon = -180; lon <= 180; lon++)
                {
                    SunPosition.CalculateSunPosition(this.dateTimeUtc, 0.0, lon, out _, out double altitudeOnEquator);
                    // With a declination of 20° and the sun 30° above the horizon on the equator,
                    // lat = atan(-0.5 / 0.342) ≈ -55.6°; where the sun sits on the equator's
                    // horizon, lat is 0. A declination of exactly zero makes the quotient
                    // infinite, and Atan then returns ±90°.
                    double lat = Math.Atan(-Math.Sin(altitudeOnEquator * Math.PI / 180.0) / sinDeclination) * 180.0 / Math.PI;
                    // The index lon + 180 maps longitudes -180..180 onto 0..360.
                    ring[lon + 180] = new DVector2(lon, lat);
                }
                // A positive declination puts the sun over the northern hemisphere, so the south
                // pole is in darkness; at exactly zero the north pole is chosen.
                double nightPole = declination > 0 ? -90.0 : 90.0;
                // From the last terminator vertex at 180° the ring runs along the night pole back
                // to -180° and closes on the first vertex, enclosing the dark side.
                ring[361] = new DVector2(180.0, nightPole);
                ring[362] = new DVector2(-180.0, nightPole);
                ring[363] = ring[0];
                this.dayNightGeometryGCS = new DMultiPolygon(ImmutableArray.Create(ring), SpatRefHelpers.GcsWgs84);
            }
            return this.dayNightGeometryGCS;
        }

        protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

        /// <summary>
        /// Returns the night polygon in map coordinates, or null when nothing can be shown. On a
        /// global spatial reference it transforms the whole WGS-84 polygon. If the reference is not
        /// global, or that transform throws or returns null, it clips to the reference's valid
        /// extent and caches the result. As a last resort it clips to an enlarged mapExtent and
        /// returns that result without caching it.
        /// </summary>
        private DMultiPolygon GetDayNightGeometryProjected(Extent mapExtent)
        {
            if (this.dayNightGeometryProjected == null)
            {
                DMultiPolygon dayNightGeometry = this.GetDayNightGeometry();
                if (Main.FromWgs84Transform != null)
                {
                    bool relevantPartCoveredRobustly = false;
                    // Any exception from the direct transform is swallowed so that the clipping
                    // fallbacks below get their turn.
                    try
                    {
                        if (Main.SpatialReference.IsGlobal())
                        {
                            this.dayNightGeometryProjected = dayNightGeometry.CreateTransformedMultiPolygon(
                                Main.FromWgs84Transform, double.NaN);
                            // A null transform result also counts as failure.
                            relevantPartCoveredRobustly = this.dayNightGeometryProjected != null;
                        }
                    }
                    catch
                    {
                    }

                    if (!relevantPartCoveredRobustly)
                    {
                        Extent validExtentWGS84;
                        //in this case the forward transform has failed -> this is true for out of range but even for MapWindowGIS points the transform can fail...
                        if (Main.SpatialReference.TryGetValidExtent(out validExtentWGS84))
                        {
                            //we project the test extent to WGS-84 to make sure we don't get off the sphere once densifying is performed
                            DSinglePolygon testRectPoly = new DSinglePolygon(validExtentWGS84, Main.SpatialReference);
                            // Densifying adds vertices every 100 km, or every 0.2° on a geographic
                            // reference, so the rectangle's edges follow their true course once
                            // moved to WGS-84.
                            double densifyDist = 100000; //in metres
                            if (Main.SpatialReference.IsGeographic())
                            {
                                densifyDist = 0.2; //in degrees
                            }
                            testRectPoly = testRectPoly.CreateDensifiedSinglePolygon(densifyDist);
                            // Densifying may yield null, which skips this fallback.
                            testRectPoly = testRectPoly?.CreateTransformedSinglePolygon(
                                Main.ToWgs84Transform, double.NaN); //with geographic=geocentric degree coordinates densify happens on the sphere, not in the -180 to 180 degree space

                            if (testRectPoly != null)
                            {
                                // Clipping to the valid extent keeps only the part the forward
                                // transform can handle. A null intersection leaves nothing to draw
                                // but still counts as covered.
                                dayNightGeometry = GeometryOperator.ComputeIntersection(testRectPoly, dayNightGeometry)?.GetPolygonComponents();
                                relevantPartCoveredRobustly = true;
                            }
                        }

                        // The view extent is enlarged with factors of 1.2, and whatever part of it
                        // converts to WGS-84 becomes the clip area.
                        if (!relevantPartCoveredRobustly)
                        {
                            //in this case we have a projection where some part is simply missing - we redo the current map part out of values possibly out of range from WGS-84
                            var partialWgs84Extent =
                                GeometryHelpers.ProjectAtLeastPartOfExtent(mapExtent.GetExpanded(1.2, 1.2, true), Main.ToWgs84Transform, 11,
                                double.NaN);
                            // If no part converts, there is nothing to draw and null is returned.
                            if (partialWgs84Extent.isEmpty)
                            {
                                dayNightGeometry = null;
                            }
                            else
                            {
                                dayNightGeometry = GeometryOperator.ComputeIntersection(
                                 new DSinglePolygon(partialWgs84Extent, SpatRefHelpers.GcsWgs84), dayNightGeometry)?.GetPolygonComponents();
                            }

                        }
                        // The clipped polygon, or null, is transformed back into map coordinates.
                        DMultiPolygon projected = dayNightGeometry?.CreateTransformedMultiPolygon(Main.FromWgs84Transform, double.NaN);
                        if (!relevantPartCoveredRobustly)
                        {
                            // Clipped to the current view, so it is rebuilt on every draw.
                            return projected;
                        }
                        // Clipped to the fixed valid extent, the result does not depend on the
                        // view, so it is kept until the next Invalidate.
                        this.dayNightGeometryProjected = projected;
                    }
                }
                else
                {
                    // Without a forward transform, the WGS-84 polygon is cached and drawn in its
                    // own coordinates.
                    this.dayNightGeometryProjected = dayNightGeometry;
                }
            }

            return this.dayNightGeometryProjected;
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // Drawing happens only when the layer is checked in the tree and the map scale
                // lies inside the layer's scale range.
                if (nodeStates.IsChecked(this) && this.IsInScaleRange(mapInfo.MapScale))
                {
                    float refScaleFactor = 1;
                    if (this.referenceScaleRendering)
                    {
                        // With reference-scale rendering, the symbology is scaled by
                        // referenceScale / MapScale: a reference scale of 1:50,000 shown at
                        // 1:100,000 gives 0.5.
                        refScaleFactor = (float)(this.referenceScale / mapInfo.MapScale);
                    }
                    // The full map extent is used only by the view-clipping fallback.
                    var dayNightGeometryProjected = this.GetDayNightGeometryProjected(mapInfo.FullExtent);
                    if (dayNightGeometryProjected != null)
                    {
                        renderer.DrawGeometry(dayNightGeometryProjected, mapInfo, this.symbology, refScaleFactor);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while building, transforming or drawing go to OnDrawException instead
                // of propagating out of the draw call.
                this.OnDrawException(ex);
            }
        }

        public override void ApplyTimeLineStatus(IMapControl mapControl, DateTime timeStamp, bool incremental)
        {
            base.ApplyTimeLineStatus(mapControl, timeStamp, incremental);
            // Only the first timeline step saves the current time; without this check, later steps
            // would overwrite it with a timeline value.
            if (!this.timeLineSet)
            {
                this.timeLineSet = true;
                this.storedDateTime = DateTimeUtc;
            }

            // Setting the property also invalidates the caches, so the next draw uses the new
            // time.
            DateTimeUtc = timeStamp;

            //new special MapRefresh behavior for extension
            Main.RefreshMaps(MapRefresh.Graphics | this.UsedDrawPhases);
            // Keeps the property grid showing the timeline's time.
            Main.RefreshSelectedLayersPropertiesForm();
        }

        public override void ResetTimeLineStatus(IMapControl mapControl)
        {
            base.ResetTimeLineStatus(mapControl);
            // If no timeline step came first, there is nothing to restore and no refresh is done.
            if (this.timeLineSet)
            {
                this.timeLineSet = false;
                DateTimeUtc = this.storedDateTime;

                //new special MapRefresh behavior for extension
                Main.RefreshMaps(MapRefresh.Graphics | this.UsedDrawPhases);
                Main.RefreshSelectedLayersPropertiesForm();
            }
        }

        #region properties

        [PropGridAttribute]
        [DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
        [Category("General")]
        public DateTime DateTimeUtc
        {
            get
            {
                return dateTimeUtc;
            }
            set
            {
                // ConvertKind gives the value Utc kind before it is stored, and every assignment
                // drops both caches, even when the time is unchanged.
                this.dateTimeUtc = value.ConvertKind(DateTimeKind.Utc);
                Invalidate();
            }
        }


        #endregion properties

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            return Extent.Empty;
            //nothing to tell for this layer
        }

        public override SymbologyPropertyType SymbPropType
        {
            get
            {
                return SymbologyPropertyType.Polygon;
            }
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // The name starts as the library's unnamed default, which importAttribute may replace
            // with the stored Name attribute.
            string name = QUARONEX.LibGo.ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            // The constructor sets the default symbology first; ImportLayerPropertiesFromXml then
            // applies the stored layer properties on top.
            DayNightBorderLayer newLayer = new DayNightBorderLayer(importSettings.Main, name);
            newLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return newLayer;
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // These two properties are hidden from the property grid for this layer.
            this.propBag["Selectable"].Browsable = false;
            this.propBag["ShowLabel"].Browsable = false;
        }
    }
}
