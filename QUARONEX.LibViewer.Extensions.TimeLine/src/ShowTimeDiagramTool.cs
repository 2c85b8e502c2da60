/*
 * A map tool that, on a right-click, snaps the clicked map position, samples time-line layer
 * values at that point for each configured date, and plots them as time/value line diagrams in a
 * diagram window kept per map. Initialize must supply the dates first; with none, clicks do
 * nothing. Two dictionaries keyed by map control hold the shared state: the diagram window, and
 * the numbered markers placed on the map for each click. Every further click on the same map adds
 * a new numbered group of series to the same window, plus a matching labelled marker. Closing the
 * window removes the markers and both dictionary entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    [SupportedOSPlatform("windows")]
    public sealed class ShowTimeDiagramTool : BaseTool
    {
        /// <summary>
        /// One diagram manager per map control. Entries are added on the first plotted click in
        /// ShowPixelInfo and removed in form_Closed.
        /// </summary>
        Dictionary<IMapControl, DiagramViewerManager> forms = new();
        /// <summary>
        /// Markers placed on each map. The list length numbers the next diagram group and its
        /// marker. The entry is created together with the window entry and removed with it.
        /// </summary>
        Dictionary<IMapControl, List<ShapeElementWithLabel>> shapeElementDictionary = new();

        Cursor mapCursor;

        public override Cursor MapCursor
        {
            get
            {
                if (this.mapCursor == null)
                {
                    // Built from resource bytes on the first request and cached afterwards.
                    this.mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.PixelInfoCursor));
                }
                return this.mapCursor;
            }
        }

        public ShowTimeDiagramTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, null, null, false, _button, _menuItem, false)
        {
            // Closes the diagram window that belongs to a map control when that map control
            // closes.
            this.main.MapControlClosedEvent += (manager, mapControl) =>
            {
                if (this.forms.TryGetValue(mapControl, out var form))
                {
                    form.CloseMainForm();
                }
            };

            // Its elements are added when the tool activates and removed when it deactivates.
            this.snapElementsHelper = new SnapElementsHelper(this.main);
        }
        List<DateTime> dateTimes;
        BaseLayer groupLayer;
        private readonly SnapElementsHelper snapElementsHelper;

        /// <summary>
        /// The dates are sampled in list order, and the first one becomes the start of the time
        /// axis in a newly created window. A null group layer falls back to the main layer group.
        /// </summary>
        public void Initialize(List<DateTime> dateTimes, BaseLayer groupLayer)
        {
            this.dateTimes = dateTimes;
            this.groupLayer = groupLayer;
            if (this.groupLayer == null)
            {
                this.groupLayer = this.main.LayerGroup;
            }
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            this.snapElementsHelper.AddElements();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            this.snapElementsHelper.RemoveElements();
            // Redraws the maps so the removed snap elements disappear.
            this.main.RefreshMaps(MapRefresh.Everything);
        }

        public override bool AllowKeyShortCut => false;

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // Guard needed because ShowPixelInfo reads dateTimes[0].
            if (this.dateTimes == null || this.dateTimes.Count == 0)
            {
                return;
            }

            try
            {
                base.OnMouseDown(mapControl, e);
                // Only the right button plots. Other buttons just get the base handling.
                if (e.Button == MouseButtons.Right)
                {
                    DVector2 position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    // Shape elements currently on the map are offered as snap targets, each named
                    // by its Name. The snapped position comes back in result.
                    SnapPosition(mapControl, position, SnappingOption.Always, SnappingOption.Always,
                        SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, snapElementsHelper, out var result,
                        new GeometriesSnappingHelper(main, mapControl.GraphicElements.OfType<ShapeElement>().Select(p => (p.geometry, true, false, (ISnapInfo)new SimpleSnapInfo(p.Name)))));
                    // The final DPoint argument records whether a height was found for the snapped
                    // position.
                    if (!this.main.TryGetPointHeight(result, out var z))
                    {
                        ShowPixelInfo(new DPoint(result.X, result.Y, z, this.main.SpatialReference, false), mapControl);
                    }
                    else
                    {
                        ShowPixelInfo(new DPoint(result.X, result.Y, z, this.main.SpatialReference, true), mapControl);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so a failed lookup does not break mouse
                // handling.
                GlobalLog.LogError(ex);
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseMove(mapControl, e);
            DVector2 position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            // Only gives snapping feedback while moving. The snapped result is discarded, and the
            // dates guard is not needed here.
            SnapPosition(mapControl, position, SnappingOption.Always, SnappingOption.Always,
                        SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, snapElementsHelper, out var _,
                        new GeometriesSnappingHelper(main, mapControl.GraphicElements.OfType<ShapeElement>().Select(p => (p.geometry, true, false, (ISnapInfo)new SimpleSnapInfo(p.Name)))));
        }

        /// <summary>
        /// Collects each layer's values at the point for every date, builds the series, then adds
        /// them to this map's diagram window and places a numbered marker at the point. The main
        /// lock is held for the whole method and released in the outer finally, including on the
        /// early return.
        /// </summary>
        public void ShowPixelInfo(DPoint point, IMapControl mapControl)
        {
            this.main.EnterLock();
            try
            {
                DateTime startDate = this.dateTimes[0];

                Dictionary<BaseLayer, List<(DateTime time, double)>> values = new();
                var rasterLayerValues = new List<(string name, DateTime time, double value)>();
                foreach (var dt in this.dateTimes)
                {
                    var list = new List<(BaseLayer layer, double value)>();
                    // The group layer fills list with (layer, value) pairs found at the point for
                    // this date.
                    this.groupLayer.CollectTimeLineValues(dt, point.Vec2, list);
                    foreach (var item in list)
                    {
                        var layer = item.layer;
                        // Raster layers stamped by Source are pooled into one shared series, with
                        // each point keeping its layer name. All other layers get one series each.
                        if (layer is RasterLayer rasterLayer && rasterLayer.TimeStampType == RasterTimeStampType.Source)
                        {
                            rasterLayerValues.Add((layer.Name, dt, item.value));
                        }
                        else
                        {
                            if (!values.TryGetValue(layer, out var layerValues))
                            {
                                layerValues = new();
                                values.Add(layer, layerValues);
                            }

                            layerValues.Add((dt, item.value));
                        }
                    }
                }

                var diagrams =
                    new List<(string name, Symbology symbology, List<(string name, DateTime time, double value)> points)>();

                // A line needs at least two samples. For example, a single Source raster sampled
                // on one date gives one point and is dropped.
                if (rasterLayerValues.Count > 1)
                {
                    diagrams.Add((this.groupLayer.Name + " " + ResLibViewerExtTimeLineStrings.TimeLine, Symbology.GetRandomSymbology(SymbologyPart.LinePen), rasterLayerValues));
                }

                foreach (var kvp in values.Where(p => p.Value.Count > 1))
                {
                    var points2 = new List<(string name, DateTime time, double value)>();
                    foreach (var item in kvp.Value)
                    {
                        points2.Add((kvp.Key.Name, item.time, item.Item2));
                    }

                    // A raster layer with UseDiagramLine set keeps its own diagram symbology.
                    // Every other series gets a random line pen.
                    diagrams.Add((kvp.Key.Name, kvp.Key is RasterLayer rasterLayer2 && rasterLayer2.UseDiagramLine ? rasterLayer2.DiagramSymbology : Symbology.GetRandomSymbology(SymbologyPart.LinePen), points2));
                }

                // Nothing to plot, so no window, layer or marker is created.
                if (diagrams.Count == 0)
                {
                    MessageBoxEx.Show(ResLibViewerExtTimeLineStrings.Not_enough_raster_layer_in_the_time_line_, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Information);
                    return;
                }

                DiagramViewerManager form = null;
                try
                {
                    var isNew = false;
                    // The first plotted click on a map creates the window, hooks its close event
                    // and registers an empty marker list.
                    if (!this.forms.TryGetValue(mapControl, out form))
                    {
                        isNew = true;
                        form = new DiagramViewerManager(ResLibViewerExtTimeLineStrings.TimeLine + " [" + mapControl.MapViewerName + "]", this.main, false, true, true, this.GetType().FullName);
                        form.Form.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.form_Closed);
                        this.forms.Add(mapControl, form);


                        shapeElementDictionary.Add(mapControl, new());
                    }

                    // Paired with EndTreeUpdate in the inner finally. The form can still be null
                    // there if construction threw.
                    form.BeginTreeUpdate();

                    if (isNew)
                    {
                        // The time axis is added only once per window, so its start date comes
                        // from the date list in effect at the first click.
                        var dat = new CoordinateAxisXTimeLayer(form.MapControl, null, null)
                        {
                            StartDate = startDate
                        };
                        form.AddLayers(dat);
                    }

                    // Numbering continues from the markers already placed. After two earlier
                    // clicks, the group is named "... 3" and the marker label is "3".
                    int count = shapeElementDictionary[mapControl].Count + 1;
                    Extent overallExtent = Extent.Empty;

                    // One group per click, holding every series from this click.
                    var layer = new GraphicsGroupLayer(form, ResLibViewerExtTimeLineStrings.TimeLine + " " + count.ToString());

                    foreach (var points in diagrams)
                    {
                        List<DVector2> points1 = new List<DVector2>();

                        var layer2 =
                            new GraphicsGroupLayer(form, points.name + " " + ResLibGoStrings.Points);

                        foreach (var (name, time, value) in points.points)
                        {
                            // The x coordinate comes from the time axis mapping, and y is the raw
                            // sampled value.
                            var xValue = CoordinateAxisXTimeLayer.GetPosition(time);
                            var pt = new DVector2(xValue, value);

                            var subLayers = layer2.SubNodes;
                            // Each sample also becomes a point layer, drawn as a circle in the
                            // series line colour. It is named by time, value and series name and
                            // labelled with time and value.
                            var newLayer = new PointLayer(form, time.ToString("yyyy-MM-dd HH:mm:ss") + ", " + value.ToString() + " | " + name, new DPoint(pt, null), Symbology.GetDefaultPointSymbology("Point", Color.Transparent, points.symbology.LinePen.GetMainColor(), SimplePointSymbolType.Circle, 9));
                            newLayer.Text = time.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n" + value.ToString();

                            subLayers.Add(newLayer);
                            points1.Add(pt);
                        }

                        layer.SubNodes.Add(layer2);

                        // The per-sample point groups start collapsed and unchecked, so by default
                        // only the lines are visible.
                        form.MapControl.SetExpanded(layer2, false);
                        form.MapControl.SetChecked(layer2, false);

                        var geo = new PolylineLayer(form, points.name, new DPolyline(new DLine(points1.ToImmutableArray(), null)), points.symbology);
                        layer.SubNodes.Add(geo);
                        form.AddLayers(layer);

                        var ext = geo.Geometry.Extent;
                        // The combined extent of the drawn lines, used only to test whether
                        // anything was plotted.
                        overallExtent.Include(ref ext);
                    }

                    form.MapControl.TreeViewAdv.ClearSelection();

                    // For an empty new window the cell ratio is set to 1. Otherwise it comes from
                    // the full extent's width/height: made a nice number, then halved. If the nice
                    // number were 4, the ratio would be 2. NaN, infinity and values between 0.9
                    // and 1.1 become 1.
                    if (overallExtent.isEmpty && isNew)
                    {
                        form.MapControl.CellSizeRatio = 1.0;
                    }
                    else
                    {
                        var ext2 = form.RootLayer.GetMapExtent();
                        var ratio = MiscHelpers.GetNiceNumber(ext2.Width / ext2.Height, 1) / 2;
                        if (double.IsNaN(ratio) || double.IsInfinity(ratio) || (ratio >= 0.9 && ratio <= 1.1))
                        {
                            ratio = 1.0;
                        }

                        form.MapControl.CellSizeRatio = ratio;
                    }

                    form.ZoomToFullExtent(null);
                    // Clears the extent history and undo stack so the generated content is not
                    // left as navigable or undoable steps.
                    form.ResetExtentQueue();
                    form.UndoRedoManager.ClearUndoRedos();
                    if (isNew)
                    {
                        // Only a new window is shown. An existing one just receives focus below.
                        form.Form.ShowAtCenterOf(this.main.Form);
                    }

                    // The marker uses a copy of the highlight symbology, so turning its label on
                    // does not change the shared settings.
                    var result = new ShapeElementWithLabel(count.ToString(), point, this.main.ViewingSettings.HighlightSymbology.CreateCopy());
                    result.Symbology.ShowLabel = true;
                    mapControl.GraphicElements.Add(result);
                    shapeElementDictionary[mapControl].Add(result);

                    this.main.RefreshMaps(MapRefresh.Everything);

                    // Focuses the diagram window first, then gives focus back to the map so
                    // further clicks and keys go there.
                    form.Form.Focus();
                    mapControl.Focus();
                }
                finally
                {
                    form?.EndTreeUpdate();
                }
                return;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.ExitLock();
            }
        }

        /// <summary>
        /// Finds the map control whose manager matches the closed form's main object, then removes
        /// that map's window entry and its markers. The sender is cast to DiagramViewerForm.
        /// </summary>
        void form_Closed(object sender, FormClosedEventArgs e)
        {
            IMapControl mapControl = null;
            foreach (var f in this.forms.Keys)
            {
                if (this.forms[f] == (sender as DiagramViewerForm).MapControl.Main)
                {
                    mapControl = f;
                    break;
                }
            }

            if (mapControl != null)
            {
                this.forms.Remove(mapControl);

                if (this.shapeElementDictionary.TryGetValue(mapControl, out var list))
                {
                    foreach (var item in list)
                    {
                        mapControl.GraphicElements.Remove(item);
                    }
                    this.shapeElementDictionary.Remove(mapControl);
                }
            }
            // The maps are refreshed even when no matching entry was found.
            this.main.RefreshMaps(MapRefresh.Everything);
        }
    }
}
