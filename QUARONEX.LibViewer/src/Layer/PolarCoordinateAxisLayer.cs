/*
 * Draws a polar-style overlay centred on the map origin: two straight axes across the full extent,
 * concentric circles every StepSize out to radius 90, and optional labels along both axes. When
 * AutomaticStepSize is on, DrawFgGraphics recomputes StepSize from the extent width on each
 * labelled draw, and the circle loop then uses that value. The property grid shows StepSize only
 * while automatic sizing is off. Layers built from XML or KML start from the constructor defaults
 * and then take their stored properties.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class PolarCoordinateAxisLayer : GraphicsElementLayer
    {
        public PolarCoordinateAxisLayer(MapViewerManager main, Symbology symbology)
            : base(main, ResLibViewerStrings.Coordinate_Axis, new DPoint(0, 0), false)
        {
            // A null symbology falls back to a black default line symbology, so later drawing
            // never has to check for null.
            if (symbology == null)
            {
                symbology = Symbology.GetDefaultLineSymbology("Black", Color.Black);
            }
            this.symbology = symbology;
            // The chained assignment turns on both labels and automatic step sizing for every new
            // layer.
            AutomaticStepSize = this.symbology.ShowLabel = true;
            UpdateLayerIcon();
        }

        public override void UpdateLayerIcon()
        {
            // AddOverlayIcon receives a copy of the resource bitmap rather than the bitmap the
            // resource property returns.
            Bitmap bm = (Bitmap)ResLibViewerImages.Grid.Clone();
            AddOverlayIcon(bm);
            NodeIcon = new ImageIconDrawer(bm, Symbology.GetDefaultIconSize());
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (nodeStates.IsChecked(this))
                {
                    if (symbology.ShowLabel)
                    {
                        // With a manual step above 90 the labels are skipped, but the axes are
                        // still drawn.
                        if (AutomaticStepSize || StepSize <= 90)
                        {
                            int precision;
                            if (AutomaticStepSize || StepSize <= 0)
                            {
                                // Picks the power of ten just below the visible width; the -0.4
                                // pushes widths up to about 2.5 times a power of ten down a step.
                                // Example: width 360 gives floor(2.556 - 0.4) = 2, so the step is
                                // 100 and is then capped to 30; width 20 gives floor(0.901) = 0,
                                // step 1; width 2 gives floor(-0.099) = -1, step 0.1.
                                precision = (int)Math.Floor(Math.Log10(mapInfo.FullExtent.Width) - 0.4);
                                StepSize = Math.Pow(10, precision);
                                if (StepSize > 30)
                                {
                                    StepSize = 30;
                                }
                            }
                            else
                            {
                                // As many decimals as the step has, e.g. a step of 0.05 or 0.25 gives -2.
                                precision =  -((decimal)StepSize).Scale;
                            }

                            // Labels run symmetrically from -90 to 90.
                            for (double d = -90; d <= 90; d += StepSize)
                            {
                                if (precision < 0)
                                {
                                    // Rounding the loop variable itself removes floating-point
                                    // drift from repeated fractional steps, such as 0.1 added many
                                    // times, so each later step starts from a clean value.
                                    d = Math.Round(d, -precision);
                                }
                                // The origin is skipped so no label sits where the axes cross.
                                if (d != 0)
                                {
#pragma warning disable
                                    // The label shows 90 - |d|, so d = 60 and d = -60 both read
                                    // 30. One label is placed along the horizontal axis 5 pixels
                                    // below it, and one along the vertical axis.
                                    renderer.DrawLabel((90 - Math.Abs(d)).ToString(), (float)mapInfo.MapToDPixelX(d), (float)mapInfo.MapToDPixelY(0) + 5, mapInfo, symbology, ContentAlignment.BottomRight);
                                    renderer.DrawLabel((90 - Math.Abs(d)).ToString(), (float)mapInfo.MapToDPixelX(0), (float)mapInfo.MapToDPixelY(d), mapInfo, symbology, ContentAlignment.TopLeft);
#pragma warning restore
                                }
                            }
                        }
                    }
                    renderer.DrawGeometry(new DLine(ImmutableArray.Create(new DVector2(mapInfo.FullExtent.Min.X, 0), new DVector2(mapInfo.FullExtent.Max.X, 0)), mapInfo.SpatRef), mapInfo, symbology);
                    renderer.DrawGeometry(new DLine(ImmutableArray.Create(new DVector2(0, mapInfo.FullExtent.Min.Y), new DVector2(0, mapInfo.FullExtent.Max.Y)), mapInfo.SpatRef), mapInfo, symbology);
                    // Circles use the current StepSize even when labels are off and no automatic
                    // recalculation has taken place.
                    for (double d = StepSize; d <= 90; d += StepSize)
                    {
                        renderer.DrawEllipse(new DPoint(0, 0), d, d, mapInfo, symbology, 1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // Returns the geometry's extent whether or not the layer is checked.
            return Geometry.Extent;
        }

        #region Symbology

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Symbol;

        public override bool IsNodeLabelEditAllowed => false;

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // The automatic toggle is offered only while labels are shown, and the manual step
            // only while automatic sizing is off.
            propBag[nameof(AutomaticStepSize)].Browsable = symbology.ShowLabel;
            propBag[nameof(StepSize)].Browsable = !AutomaticStepSize;
            propBag[nameof(Text)].Browsable = false;
        }

        [PropGrid]
        [Category("Symbology")]
        public bool AutomaticStepSize { get; set; }

        private double stepSize;
        [PropGrid]
        [Category("Symbology")]
        public double StepSize { get => stepSize;
            set
            {
                // Zero or negative values are silently ignored and the previous step is kept.
                if (value > 0)
                {
                    stepSize = value;
                }
            }
        }
        #endregion

        #region IKmlExportable
        public override bool AllowKmlExport => false;
        public override bool AllowGpkgShapeExport => false;
        protected override string ExportKmlStyle(KmlExport kmlExport)
        {
            return null;
        }
        #endregion

        #region Xml import/export
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Starts from the default symbology and lets the XML properties override it.
            PolarCoordinateAxisLayer layer = new PolarCoordinateAxisLayer(importSettings.Main, null);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return layer;
        }
        #endregion

        #region Kml import
        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            // KML without a usable style still yields a layer, using an empty Symbology.
            if (!kmlImport.TryGetSymbology(node, out Symbology symbology, errorLogger))
            {
                symbology = new Symbology();
            }

            PolarCoordinateAxisLayer layer = new PolarCoordinateAxisLayer(kmlImport.MapViewerManager, symbology);
            layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

            string descr = null;
            // The description is applied only when the node actually contains one.
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref descr, errorLogger))
            {
                layer.Description = descr;
            }
            return layer;
        }
        #endregion
    }
}
