/*
 * Plots the band values of multi-band rasters at a clicked map point as line diagrams, with one
 * diagram window per map control. A left click snaps the point and asks for the rasters when none
 * usable are chosen yet or Ctrl is held. It then passes the point and the chosen rasters to
 * ShowPixelInfo; a right click only asks for the rasters. ShowPixelInfo reads one value per band,
 * adds a numbered curve for each raster to that map's diagram, and places a label with the same
 * number at the point on the map. The forms and shapeElementDictionary fields share the map
 * control as key and are kept in step: a new diagram adds entries to both, and form_Closed removes
 * both and takes the labels off the map.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.ViewerForms;
using System.Collections.Immutable;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools;

public sealed partial class ShowSpectralDiagramTool : BaseTool
{
    /// <summary>
    /// Built from the resource bytes on first use and cached in mapCursor.
    /// </summary>
    public override Cursor MapCursor =>
        mapCursor ??= new Cursor(new MemoryStream(ResLibViewerCursors.PixelInfoCursor));

    private Cursor? mapCursor;
    /// <summary>
    /// Holds the diagram window for each map control, looked up on later clicks so new curves join
    /// the same diagram.
    /// </summary>
    private Dictionary<IMapControl, DiagramViewerManager> forms = new();
    /// <summary>
    /// Holds the numbered markers drawn on each map control, so they can be removed when its
    /// diagram closes and the next number can be their count plus one.
    /// </summary>
    private readonly Dictionary<IMapControl, List<ShapeElementWithLabel>> shapeElementDictionary = new();
    private readonly SnapElementsHelper snapElementsHelper;

    public ShowSpectralDiagramTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
        ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.SpectralDiagram,
        ResLibViewerImages.ClickDiagram, arrangeable, _button, _menuItem, false, "RasterInfo")
    {
        // Subscribed for the tool's lifetime so a diagram is closed together with its map.
        main.MapControlClosedEvent += Main_MapControlClosedEvent;
        snapElementsHelper = new SnapElementsHelper(main);
    }

    private void Main_MapControlClosedEvent(MapViewerManager manager, IMapControl mapControl)
    {
        if (forms.TryGetValue(mapControl, out var form))
        {
            form.CloseMainForm();
        }
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        // Snap elements exist only while the tool is active; deactivation removes them and redraws
        // the graphics.
        snapElementsHelper.AddElements();
    }

    protected override void DeactivateInternal()
    {
        base.DeactivateInternal();
        snapElementsHelper.RemoveElements();
        main.RefreshMaps(MapRefresh.Graphics);
    }

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        try
        {
            // The base handler runs first for every button; errors in this method are logged, not
            // rethrown.
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left)
            {
                var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                // Uses the same snap options as OnMouseMove.
                SnapPosition(mapControl, position, SnappingOption.Always, SnappingOption.Always,
                    SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true,
                    snapElementsHelper, out var snappedPosition);
                // The dialog opens when Ctrl is held, before any choice exists, or when no chosen
                // name matches a raster that still has projected levels and more than one band.
                if (CurrentKeyState.IsControlPressed() || usedLayers == null ||
                    !main.RasterLayers.Any(r => r.ProjectedLevels != null && r.BandCount > 1 &&
                                                usedLayers.Contains(r.Name)))
                {
                    SelectLayers(mapControl);
                    // A dialog cancelled before any choice leaves usedLayers null, so nothing is
                    // plotted.
                    if (usedLayers == null || usedLayers.Count == 0)
                    {
                        return;
                    }
                }

                // The found flag travels with the point, so a missing height is not mistaken for a
                // real one.
                var hasHeight = main.TryGetPointHeight(snappedPosition, out var height);
                // The rasters are filtered by the same test as above and reversed from the order
                // of main.RasterLayers.
                ShowPixelInfo(new DPoint(snappedPosition.X, snappedPosition.Y, height, main.SpatialReference, hasHeight),
                    main.RasterLayers
                        .Where(r => r.ProjectedLevels != null && r.BandCount > 1 && usedLayers!.Contains(r.Name))
                        .Reverse().ToList(), mapControl);
            }
            else if (e.Button == MouseButtons.Right)
            {
                SelectLayers(mapControl);
            }
        }
        catch (Exception exception)
        {
            GlobalLog.LogError(exception);
        }
    }

    public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
    {
        base.OnMouseMove(mapControl, e);
        var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
        SnapPosition(mapControl, position, SnappingOption.Always, SnappingOption.Always,
            SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, snapElementsHelper,
            out _);
    }

    /// <summary>
    /// Holds names, not layer objects, so the choice matches layers by name on each click.
    /// </summary>
    private QUARONEX.LibGo.Collections.UniqueList<string>? usedLayers;

    /// <summary>
    /// Lets the user choose the multi-band rasters with projected levels, shown in this map, whose
    /// spectra the diagram plots. A cancelled choice keeps the layers chosen before.
    /// </summary>
    private void SelectLayers(MapControl mapControl)
    {
        // Offers only raster layers that have projected levels, more than one band and are fully
        // checked in this map.
        var root = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer,
            new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is RasterLayer r && r.ProjectedLevels != null && r.BandCount > 1 && mapControl.LayerNodeStates.IsFullyChecked(r)));
        var form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root,
            QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.MultipleInclLayers, 1, int.MaxValue);
        if (form.ShowDialogEx() == DialogResult.OK)
        {
            // Only OK replaces the earlier choice.
            usedLayers = new QUARONEX.LibGo.Collections.UniqueList<string>(form.SelectedObjects.Cast<BaseLayer>().Select(l => l.Name));
        }
    }

    public void ShowPixelInfo(DPoint point, List<RasterLayer> rasterlayer, IMapControl mapControl)
    {
        // The manager lock covers reading the rasters and building the diagram, and is released in
        // the outer finally.
        main.EnterLock();
        try
        {
            var result = new Dictionary<RasterLayer, List<DVector2>>();
            main.EnterLock();
            try
            {
                foreach (var layer in rasterlayer)
                {
                    var lineList = new List<DVector2>();
                    // The full-resolution pixels are opened per layer and disposed at the end of
                    // each iteration.
                    using var rasterPixels = layer.RasterLevels.GetFullRaster().GetPixels();
                    for (var i = 0; i < rasterPixels.BandCount; i++)
                    {
                        // The point is moved into the raster's space through BwTransform when the
                        // raster has one, then converted to pixel coordinates.
                        var p = point.Vec2;
                        if (layer.BwTransform != null)
                        {
                            p = layer.BwTransform.Transform(p);
                        }

                        var pixel = layer.RasterLevels.FullRasterInfo.MapToPixel(p);
                        // Bands without a valid value at the pixel are skipped, so x can have
                        // gaps: valid bands 1, 2 and 4 give points at x = 1, 2 and 4.
                        if (rasterPixels[i].TryGetValidDouble(pixel, out var pixelValue))
                        {
                            lineList.Add(new DVector2(i + 1, pixelValue));
                        }
                    }

                    // A raster needs at least two valid values to form a line. If no raster has
                    // them, the method returns without opening or changing a diagram.
                    if (lineList.Count > 1)
                    {
                        result.Add(layer, lineList);
                    }
                }
            }
            finally
            {
                main.ExitLock();
            }

            if (result.Count == 0)
            {
                return;
            }

            DiagramViewerManager? form = null;
            try
            {
                var isNew = false;
                List<ShapeElementWithLabel> shapeElementWithLabels;
                // The first click on a map creates its diagram window and its marker list
                // together.
                if (!forms.TryGetValue(mapControl, out form))
                {
                    isNew = true;
                    form = new DiagramViewerManager(
                        $"{ResLibViewerStrings.Spectral_Diagram} [{mapControl.MapViewerName}]",
                        main, false, true, false, GetType().FullName);
                    // Closing the window runs form_Closed, which removes this map's entries again.
                    form.Form.FormClosed += form_Closed;
                    forms.Add(mapControl, form);
                    shapeElementWithLabels = new List<ShapeElementWithLabel>();
                    shapeElementDictionary.Add(mapControl, shapeElementWithLabels);
                }
                else
                {
                    shapeElementWithLabels = shapeElementDictionary[mapControl];
                }

                form.BeginTreeUpdate();

                // The axis layer is added only once, when the diagram is created.
                if (isNew)
                {
                    var labelsBottom = new CoordinateAxisLayer(form.MapControl)
                    {
                        AutomaticPositionOfXAxis = true,
                        AutomaticPositionOfYAxis = false,
                        XPositionOfYAxis = 1d,
                    };
                    // When the longest curve has fewer than 20 points, the x step is fixed at 1;
                    // for example, 12 bands give one label per band. The test uses only the data
                    // of the click that creates the diagram.
                    if (result.Max(p => p.Value.Count) < 20)
                    {
                        labelsBottom.AutomaticStepSizeX = false;
                        labelsBottom.StepSizeX = 1;
                    }

                    form.AddLayers(labelsBottom);
                }

                // All curves from one click share this number with the marker placed on the map
                // below; after two clicks, the third click uses 3.
                var layerNumber = shapeElementWithLabels.Count + 1;
                var diagramExtent = Extent.Empty;
                foreach (var entry in result)
                {
                    if (entry.Value.Count > 1)
                    {
                        // Uses the raster's own diagram symbology when UseDiagramLine is set;
                        // otherwise a random line pen, so curves from different rasters usually
                        // differ.
                        var symbology = entry.Key.UseDiagramLine
                            ? entry.Key.DiagramSymbology
                            : Symbology.GetRandomSymbology(SymbologyPart.LinePen);
                        var layer = new PolylineLayer(form, $"{layerNumber}: {entry.Key.Name}",
                            new DPolyline(new DLine(entry.Value.ToImmutableArray(), null)),
                            symbology);
                        form.AddLayers(layer);
                        var extent = layer.GetMapExtent();
                        // Unites the extents of the new curves; only whether the result is empty
                        // is used below.
                        diagramExtent.Union(ref extent);
                    }
                }

                form.MapControl.TreeViewAdv.ClearSelection();

                // A new diagram with no curve extent gets ratio 1; otherwise the ratio follows the
                // shape of the whole diagram's extent.
                if (diagramExtent.isEmpty && isNew)
                {
                    form.MapControl.CellSizeRatio = 1;
                }
                else
                {
                    var envelope = form.RootLayer.GetMapExtent();
                    // Halves the nice number for width over height: a nice value of 4 gives 2, and
                    // a nice value of 2 gives 1.
                    var newCellSize = MiscHelpers.GetNiceNumber(envelope.Width / envelope.Height, 1) / 2;
                    // NaN or infinite results, such as from a zero height, and values from 0.9 to
                    // 1.1 become exactly 1.
                    if (double.IsNaN(newCellSize) || double.IsInfinity(newCellSize) ||
                        newCellSize is >= 0.9 and <= 1.1)
                    {
                        newCellSize = 1;
                    }

                    form.MapControl.CellSizeRatio = newCellSize;
                }

                form.ZoomToFullExtent(form.MapControl);
                form.ResetExtentQueue();
                // Clears the zoom history and undo entries created while building the diagram, so
                // the user starts with a clean diagram.
                form.UndoRedoManager.ClearUndoRedos();
                if (isNew)
                {
                    // Only a new window is shown, centred on the main form.
                    form.Form.ShowAtCenterOf(main.Form);
                }

                // The marker at the clicked point shows the curve number as its label.
                var element = new ShapeElementWithLabel(layerNumber.ToString(), point,
                    main.ViewingSettings.HighlightSymbology.CreateCopy());
                element.Symbology.ShowLabel = true;
                mapControl.GraphicElements.Add(element);
                shapeElementWithLabels.Add(element);
                main.RefreshMaps(MapRefresh.Graphics);
                // Focuses the diagram first and the map last, so focus ends on the map for further
                // clicks.
                form.Form.Focus();
                mapControl.Focus();
            }
            finally
            {
                form?.EndTreeUpdate();
            }
        }
        catch (Exception exception)
        {
            GlobalLog.LogError(exception);
        }
        finally
        {
            main.ExitLock();
        }
    }

    private void form_Closed(object? sender, FormClosedEventArgs e)
    {
        IMapControl? keyMapControl = null;
        foreach (var mapControl in forms.Keys)
        {
            // Finds the map control whose diagram manager owns the closed form.
            if (forms[mapControl] == ((DiagramViewerForm)sender!).MapControl.Main)
            {
                keyMapControl = mapControl;
                break;
            }
        }

        // After the entry is removed, every marker drawn for that diagram is taken off its map,
        // and the graphics are redrawn.
        if (keyMapControl != null)
        {
            forms.Remove(keyMapControl);
            if (shapeElementDictionary.TryGetValue(keyMapControl, out var shapeElementWithLabels))
            {
                foreach (var element in shapeElementWithLabels)
                {
                    keyMapControl.GraphicElements.Remove(element);
                }

                shapeElementDictionary.Remove(keyMapControl);
            }
        }

        main.RefreshMaps(MapRefresh.Graphics);
    }
}
