/*
 * Lets the user pick two points, an observer and a target, on the 2D map or in the 3D viewer, and
 * turns each finished pair into a sight-line graphics layer. The points, their heights and their
 * relative-to-ground flags are kept in three parallel two-slot arrays, and index says which slot
 * the next point fills. While one point is placed, mouse movement recomputes a preview sight line
 * into the visible and not-visible elements. Activation adds these elements to the map's graphic
 * elements and deactivation removes them, so the other handlers only change their geometry.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Data;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Device.Location;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using SharpGen.Runtime.Win32;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using Color = System.Drawing.Color;

namespace QUARONEX.LibViewer.MapTools;

public class GraphicsSightLineTool(MapViewerManager _main, bool arrangeable, ToolStripItem? _button, ToolStripMenuItem? _menuItem)
    : BaseTool(_main, ResLibViewerStrings.AddSightLine, ResLibViewerImages.AddSightLine, arrangeable, _button, _menuItem, true, "ViewshedVisualization", "BasicGraphicsEditTools")
{
    /// <summary>
    /// Marks the first point in 3D; it is only set when that point comes with an absolute height.
    /// </summary>
    private readonly ShapeElement firstPointElement = new("First Point", null, null, _main.FeatureEditingSettings.SketchLineSymbology);
    private readonly ShapeElement visibleElement = new("visibleElement", null, new Symbology { LinePen = MultiPen.Create("completelyVisible", "General", SimpleSinglePen.Create(Color.Green, 6, dashStyle:DashStyle.Dash, dashPattern: [0.3f, 0.7f])), FillBrush = FillBrush.Hollow, PointSymbol = MultiPointSymbol.Empty });
    private readonly ShapeElement completelyVisibleElement = new("completelyVisibleElement", null, new Symbology { LinePen = MultiPen.Create("completelyVisible", "General", SimpleSinglePen.Create(Color.Green, 6, dashStyle: DashStyle.Dash, dashPattern: [0.3f, 0.7f])), FillBrush = FillBrush.Hollow, PointSymbol = MultiPointSymbol.Empty });
    private readonly ShapeElement notVisibleElement = new("notVisibleElement", null, new Symbology { LinePen = MultiPen.Create("notVisible", "General", SimpleSinglePen.Create(Color.Red, 6, dashStyle: DashStyle.Dash, dashPattern: [0.3f, 0.7f])), FillBrush = FillBrush.Hollow, PointSymbol = MultiPointSymbol.Empty });
    /// <summary>
    /// Slot 0 is the observer and slot 1 is the target; OnMouseMove also writes the cursor into
    /// slot 1 for the preview.
    /// </summary>
    private DVector2[] points = new DVector2[2];
    private double[] pointHeights = new double[2];
    private bool[] relativeHeights = new bool[2];
    /// <summary>
    /// Is 0 or 1 between calls; it reaches 2 only inside addPoint, which then resets it to 0.
    /// </summary>
    private int index;
    private readonly SnapElementsHelper snapElementsHelper = new(_main);

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        // Runs before the elements are added and the point state is reset.
        main.ConfirmDemLayerSet();
        // Clears geometry left from an earlier activation so it is not drawn when the elements are
        // added again.
        firstPointElement.SeparateGeometry3D = null;
        visibleElement.geometry = null;
        completelyVisibleElement.geometry = null;
        notVisibleElement.geometry = null;
        index = 0;
        main.GraphicElements.Add(firstPointElement);
        main.GraphicElements.Add(visibleElement);
        main.GraphicElements.Add(completelyVisibleElement);
        main.GraphicElements.Add(notVisibleElement);
        snapElementsHelper.AddElements();
    }

    protected override void DeactivateInternal()
    {
        base.DeactivateInternal();
        firstPointElement.SeparateGeometry3D = null;
        visibleElement.geometry = null;
        completelyVisibleElement.geometry = null;
        notVisibleElement.geometry = null;
        main.GraphicElements.Remove(firstPointElement);
        main.GraphicElements.Remove(visibleElement);
        main.GraphicElements.Remove(completelyVisibleElement);
        main.GraphicElements.Remove(notVisibleElement);
        snapElementsHelper.RemoveElements();
        // Unlike activation, deactivation redraws so the removed elements vanish at once.
        main.RefreshMaps(MapRefresh.Graphics);
    }

    public override Cursor MapCursor => Cursors.Cross;
        

    /// <summary>
    /// Drops only the preview; a placed first point and index are kept, so the next move resumes
    /// the preview.
    /// </summary>
    public override void OnMouseLeave(MapControl mapControl, EventArgs e)
    {
        base.OnMouseLeave(mapControl, e);
        visibleElement.geometry = null;
        completelyVisibleElement.geometry = null;
        notVisibleElement.geometry = null;
        main.RefreshMaps(MapRefresh.Graphics);
    }

    protected bool snap(MapControl mapControl, DVector2 pos, out DVector2 snapPos)
        => SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed,
            true, snapElementsHelper, out snapPos);

    /// <summary>
    /// A left click adds the snapped point, using eye height for the first point and target height
    /// for the second, both relative to ground; any other button discards the pending point.
    /// </summary>
    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        base.OnMouseDown(mapControl, e);
        if (e.Button == MouseButtons.Left)
        {
            DVector2 snapPos;
            DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            snap(mapControl, pos, out snapPos);
            addPoint(snapPos, index == 0 ? main.ViewingSettings.EyeHeight : main.ViewingSettings.TargetHeight, true, SketchSource.Viewer2D);
        }
        else RemoveLastPoint();
    }

    /// <summary>
    /// Stores the point in the current slot; the second call builds the layer and resets the tool
    /// whether or not a layer is made.
    /// </summary>
    private void addPoint(DVector2 pos, double height, bool relativeToGround, SketchSource sketchSource)
    {
        points[index] = pos;
        pointHeights[index] = height;
        relativeHeights[index] = relativeToGround;
        index++;
        if (index == 1 && !relativeToGround)
        {
            firstPointElement.SeparateGeometry3D = new DPoint(pos.X, pos.Y, height, main.SpatialReference);
        }
        else if (index == 2)
        {
            // The layer takes a single relative flag, so mixed inputs (a 2D click with a relative
            // height and a 3D pick with an absolute one) are made absolute first. Example:
            // relative eye height 1.7 over ground 250 becomes 251.7. If the ground height lookup
            // fails, the value stays as given but is still flagged absolute.
            if (relativeHeights[0] != relativeHeights[1])
            {
                for (int i = 0; i < relativeHeights.Length; i++)
                {
                    if (relativeHeights[i])
                    {
                        double pointHeight;
                        if (main.TryGetPointHeight(points[i], out pointHeight))
                            pointHeights[i] += pointHeight;
                        relativeHeights[i] = false;
                    }
                }
            }
            // Reset happens before the name is asked for, so an empty name leaves the tool ready
            // for a new first point without creating a layer.
            index = 0;
            firstPointElement.SeparateGeometry3D = null;
            visibleElement.geometry = null;
            completelyVisibleElement.geometry = null;
            notVisibleElement.geometry = null;
            string name = ResLibViewerStrings.SightLine;
            name = main.SuggestLayerName(name);
            if (!string.IsNullOrEmpty(name))
            {
                SightLineLayer sightLineLayer = new(main, name, new DPolyline(new DLine(ImmutableArray.Create(points), main.SpatialReference)), pointHeights[0], pointHeights[1], relativeHeights[0]);
                // Layers drawn in the 3D viewer are checked for 3D display before they are added.
                if (sketchSource == SketchSource.Viewer3D)
                    main.View3dExtension?.Layer3DNodeStates.SetChecked(sightLineLayer, true);
                main.AddGraphicsLayers(false, sightLineLayer);
            }
        }
        main.RefreshMaps(MapRefresh.Graphics);
    }

    public override void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e)
    {
        base.OnMouseDoubleClick(mapControl, e);
        index = 0;
        firstPointElement.SeparateGeometry3D = null;
        visibleElement.geometry = null;
        completelyVisibleElement.geometry = null;
        notVisibleElement.geometry = null;
        main.RefreshMaps(MapRefresh.Graphics);
    }

    /// <summary>
    /// The preview is only computed while the first point is placed; otherwise any leftover preview
    /// geometry is cleared once and redrawn.
    /// </summary>
    public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
    {
        DVector2 snapPos;
        DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
        snap(mapControl, pos, out snapPos);
        if (index == 1)
        {
            visibleElement.geometry = null;
            completelyVisibleElement.geometry = null;
            notVisibleElement.geometry = null;
            points[index] = snapPos;
            // The cursor point is treated like a 2D click: target height relative to ground.
            pointHeights[index] = main.ViewingSettings.TargetHeight;
            relativeHeights[index] = true;
            DLine? visibleLines, notVisibleLines;
            SightLineLayer.GetSightLine(points[0], points[1], main.SpatialReference, pointHeights[0], pointHeights[1], relativeHeights[0], relativeHeights[1], main, 10000, out visibleLines, out notVisibleLines);
            // A fully visible line goes to completelyVisibleElement; a line with both parts fills
            // visibleElement and notVisibleElement; a line with no visible part only sets
            // notVisibleElement.
            if (visibleLines != null)
            {
                if (notVisibleLines == null)
                    completelyVisibleElement.geometry = visibleLines;
                else
                {
                    visibleElement.geometry = visibleLines;
                    notVisibleElement.geometry = notVisibleLines;
                }
            }
            if (notVisibleLines != null)
                notVisibleElement.geometry = notVisibleLines;
            main.RefreshMaps(MapRefresh.Graphics);
        }
        else if (visibleElement.geometry != null || completelyVisibleElement.geometry != null || notVisibleElement.geometry != null)
        {
            visibleElement.geometry = null;
            completelyVisibleElement.geometry = null;
            notVisibleElement.geometry = null;
            main.RefreshMaps(MapRefresh.Graphics);
        }
    }

    /// <summary>
    /// 3D picks carry terrain Z, so eye or target height is added to it and the result is passed as
    /// absolute. Example: Z 120 plus eye height 1.7 gives 121.7.
    /// </summary>
    public void AddPoint(DrawMapInfo? mapInfo, DVector3 point, SketchSource sketchSource) => addPoint(point.getVec2(), point.Z + (index == 0 ? main.ViewingSettings.EyeHeight : main.ViewingSettings.TargetHeight), false, sketchSource);

    /// <summary>
    /// Clears the whole pending pair, because only the first point can be pending.
    /// </summary>
    public void RemoveLastPoint()
    {
        if (index > 0)
        {
            index = 0;
            firstPointElement.SeparateGeometry3D = null;
            visibleElement.geometry = null;
            completelyVisibleElement.geometry = null;
            notVisibleElement.geometry = null;
            main.RefreshMaps(MapRefresh.Graphics);
        }
    }

    public void FinishAddingPoints()
    {
    }

    public override void OnMainButtonDown(ViewerControl viewer, in DRay ray, in System.Drawing.Point? mousePos)
    {
        // Adds a point only when the ray hits an object, using the intersection position.
        if (viewer.Session.UserInput.getObjectAt(IntersectMode.Normal, in ray, out var info) != null) AddPoint(null, info.isec, SketchSource.Viewer3D);
    }

    public override void OnMainButtonDoubleClick(ViewerControl viewer) => FinishAddingPoints();

    public override void OnSecondaryButtonUp(ViewerControl viewer) => RemoveLastPoint();
}
