/*
 * Shows one map view in a WinForms control and, when a tree view is passed to Init, keeps that
 * tree's layer check and expand states in its own LayerNodeStates. Init ties the control to the
 * shared MapViewerManager (Main), and most members rely on Main and MapInfo, which stay null until
 * it runs. Display toggles, extent changes and check changes call RefreshMap with MapRefresh
 * flags, which pile up in nextMapRefresh until OnPaint runs drawMap. drawMap widens the flags
 * through MapRefreshState, redraws only the cached layer images they name and composes them into
 * MapImage. OnPaint then draws graphic elements, overview frames, scale bar and multi-cursor over
 * that image. While panning, a one-time snapshot is drawn at an offset instead, and all mouse and
 * key input is passed on to Main.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using NodeStatesProvider = QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARONEX.LibViewer;

public partial class MapControl : UserControl, IMapControl, NodeStatesProvider.INodeExpandStateProvider
{
    /// <summary>
    /// Pixel size of the last MapImage that drawMap composed without error; OnPaint uses it to
    /// centre that stale image while a redraw cannot run.
    /// </summary>
    private Size mapImageSize = new Size(1, 1);

    /// <summary>
    /// True only while no object is listed in UsedBy.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool CanBeClosed => UsedBy.Count == 0;

    /// <summary>
    /// Set true at the end of Init and false again by UnLoadInternal.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Assigned only by Init; OnPaint and RefreshMap check it for null, while most other members
    /// expect Init to have run.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MapViewerManager Main { get; private set; }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeViewAdv TreeViewAdv { get; private set; }

    /// <summary>
    /// This control's own check and expand states, created in Init and passed to every draw call,
    /// so each map can show a different set of checked layers.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public LayerNodeStates LayerNodeStates { get; private set; }

    /// <summary>
    /// Current view geometry (pixel size, origin, cell size, spatial reference, DPI). setMapInfo
    /// and checkMapInfo replace the object instead of changing it, and each replacement raises the
    /// extent-changed notifications.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MapControlDrawInfo MapInfo { get; private set; }

    /// <summary>
    /// Overlays drawn only in this control, after Main's shared GraphicElements; HighLight adds
    /// elements here for a short time.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OrderedUniqueLinkedList<BaseElement> GraphicElements { get; } = new OrderedUniqueLinkedList<BaseElement>();


    /// <summary>
    /// The composed map; drawMap replaces it with a new target whenever the pixel size changes.
    /// </summary>
    public RenderingTarget MapImage { get; private set; }

    /// <summary>
    /// Holds the heights for shading and the height buffer; drawMap resizes it by assigning its
    /// Info.
    /// </summary>
    public readonly HeightMap heightMap;

    /// <summary>
    /// CanBeClosed stays false while any object is listed here.
    /// </summary>
    public readonly UniqueList<object> UsedBy = new UniqueList<object>();

    public OnScreenInfo OnScreenInfo { get; private set; }
    /// <summary>
    /// Created in Init and used only when showGrid draws the coordinate grid in drawMap's
    /// composition step.
    /// </summary>
    public MapControlCoordinateGridSettings CoordinateGridSettings { get; private set; }

    public event SettingsChangedEventHandler SettingsChanged;
    public event MapExtentChangedEventHandler MapExtentChanged;

    private bool useWaitCursorWhenDrawing = true;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseWaitCursorWhenDrawing
    {
        get => useWaitCursorWhenDrawing;
        set
        {
            // The equality guard makes SettingsChanged fire only on a real change; the other
            // toggles below use the same guard.
            if (useWaitCursorWhenDrawing != value)
            {
                useWaitCursorWhenDrawing = value;
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ViewingSettings ViewingSettings => Main.ViewingSettings;

    /// <summary>
    /// Set once drawMap has filled the height buffer, so the first draw with shading on fills it
    /// even if no HeightBuffer refresh was asked for.
    /// </summary>
    private bool heightMapIsUpToDate;
    /// <summary>
    /// Snapshot shown while panning: made on the first paint of a pan and disposed by StopPanning.
    /// </summary>
    RenderingTarget panImage;
    /// <summary>
    /// Pixel offset of the pan snapshot; OnPaint's stale-image path also writes these fields, and
    /// StartPanning clears them through StopPanning.
    /// </summary>
    int shiftX = 0;
    int shiftY = 0;

    /// <summary>
    /// Refresh flags requested since the last drawMap: RefreshMap ORs into it and drawMap reads and
    /// clears it.
    /// </summary>
    private MapRefresh nextMapRefresh = MapRefresh.Nothing;
    /// <summary>
    /// Both start at 2 and OnResize updates them only when width and height are both non-zero, so
    /// getMapRatioExtentAndCellSize never divides by zero.
    /// </summary>
    public int MapControlWidth { get; private set; } = 2;
    public int MapControlHeight { get; private set; } = 2;

    /// <summary>
    /// Cached layer images: background, foreground, labels and selections. drawMap redraws each
    /// only when its MapRefresh flag is set and composes them into MapImage.
    /// </summary>
    private RenderingTarget bgBitmap;
    private RenderingTarget fgBitmap;
    private RenderingTarget lbBitmap;
    private RenderingTarget slBitmap;

    /// <summary>
    /// Post-processing results, null while their feature is off; drawMap disposes and rebuilds
    /// them.
    /// </summary>
    IDrawableBitmap shadedMap;
    IDrawableBitmap shadowsMap;
    IDrawableBitmap viewShedMap;

    private bool shading;
    private bool shadows;
    private bool anaglyph;
    private bool viewShed;
    private bool isOverview;
    private bool showScaleBar;
    private bool showGrid;

    /// <summary>
    /// Ratio of a cell's X size to its Y size; 1 gives square pixels. getMapRatioExtentAndCellSize
    /// uses it when fitting an extent to the control.
    /// </summary>
    private double cellSizeRatio = 1;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Shading
    {
        get => shading;
        set
        {
            if (shading != value)
            {
                shading = value;
                // PostProcessing rebuilds the shaded image; if the height buffer was never filled,
                // drawMap fills it first because shading is now on.
                RefreshMap(MapRefresh.PostProcessing);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Shadows
    {
        get => shadows;
        set
        {
            if (shadows != value)
            {
                shadows = value;
                RefreshMap(MapRefresh.PostProcessing);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Anaglyph
    {
        get => anaglyph;
        set
        {
            if (anaglyph != value)
            {
                // Turning anaglyph on also asks for HeightBuffer so heights are filled again;
                // turning it off needs only post-processing.
                MapRefresh mapRefresh = MapRefresh.PostProcessing;
                if (value == true)
                {
                    mapRefresh |= MapRefresh.HeightBuffer;
                }
                anaglyph = value;
                RefreshMap(mapRefresh);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ViewShed
    {
        get => viewShed;
        set
        {
            if (viewShed != value)
            {
                // Post-processing also rebuilds the viewshed overlay, because drawMap recomputes
                // it whenever PostProcessing is set.
                MapRefresh mapRefresh = MapRefresh.PostProcessing;
                viewShed = value;
                RefreshMap(mapRefresh);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsOverview
    {
        get => isOverview;
        set
        {
            if (isOverview != value)
            {
                isOverview = value;
                // Graphics alone does not set MapComposition in MapRefreshState, so drawMap
                // returns early and only the overlays drawn by drawGraphics are repainted over the
                // existing MapImage.
                RefreshMap(MapRefresh.Graphics);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowScaleBar
    {
        get => showScaleBar;
        set
        {
            if (showScaleBar != value)
            {
                showScaleBar = value;
                // Like IsOverview, the scale bar is drawn by drawGraphics, so no cached image has
                // to be redrawn.
                RefreshMap(MapRefresh.Graphics);
                Main.ProjectWasChanged();
                OnSettingsChanged();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int MapControlIndex { get; private set; }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MapViewerName { get; private set; }

    public void SetMapViewerName(string name)
    {
        MapViewerName = name;
        // Renames the hosting viewer form's caption straight away.
        UpdateMapVierName();
    }

    /// <summary>
    /// Does nothing when the control is not hosted in a DockableMapViewerForm.
    /// </summary>
    public void UpdateMapVierName()
    {
            ((FindForm() as DockableMapViewerForm))?.ApplyMapViewerName(this, MapInfo);
    }


    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowGrid
    {
        get => showGrid;
        set
        {
            if (showGrid != value)
            {
                showGrid = value;
                // The grid is drawn in drawMap's composition step, so a Selection request, which
                // sets MapComposition, is needed. Selection is not in projectChangedHelper, so
                // unlike the other toggles this does not mark the project changed.
                RefreshMap(MapRefresh.Selection);
                OnSettingsChanged();
            }
        }
    }

    private void OnSettingsChanged()
    {
        SettingsChanged?.Invoke(this);
    }

    /// <summary>
    /// UI entry point for shading. The early check avoids touching Main for a no-op call. Enabling
    /// calls Main.ConfirmDemLayerSet before the property is set, and the finally block always
    /// resumes drawing even if confirmation or the setter throws.
    /// </summary>
    public void SetShading(bool enabled)
    {
        if (shading != enabled)
        {
            Main.SuspendDrawing();
            try
            {
                if (enabled == true)
                {
                    Main.ConfirmDemLayerSet();
                }
                Shading = enabled;
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
    }

    /// <summary>
    /// Same pattern as SetShading for shadows.
    /// </summary>
    public void SetShadows(bool enabled)
    {
        if (shadows != enabled)
        {
            Main.SuspendDrawing();
            try
            {
                if (enabled == true)
                {
                    Main.ConfirmDemLayerSet();
                }
                Shadows = enabled;
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
    }

    /// <summary>
    /// Same pattern as SetShading; the Anaglyph setter also requests a height-buffer refill when
    /// enabling.
    /// </summary>
    public void SetAnaglyph(bool enabled)
    {
        if (anaglyph != enabled)
        {
            Main.SuspendDrawing();
            try
            {
                if (enabled == true)
                {
                    Main.ConfirmDemLayerSet();
                }
                Anaglyph = enabled;
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
    }

    /// <summary>
    /// Same pattern as SetShading for the viewshed overlay.
    /// </summary>
    public void SetViewShed(bool enabled)
    {
        if (viewShed != enabled)
        {
            Main.SuspendDrawing();
            try
            {
                if (enabled == true)
                {
                    Main.ConfirmDemLayerSet();
                }
                ViewShed = enabled;
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        // Without drop settings on Main the event is dropped entirely, and even the base handler
        // is not called.
        if (Main.DropSettings != null)
        {
            base.OnDragEnter(e);
            Main.OnMapControlDragEnter(e);
        }
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
        if (Main.DropSettings != null)
        {
            base.OnDragDrop(e);
            Main.OnMapControlDragDrop(this, e);
        }
    }

    /// <summary>
    /// Explicit interface members pass straight to the Control base members, so IMapControl callers
    /// reach the WinForms behaviour.
    /// </summary>
    bool IMapControl.Focus()
    {
        return base.Focus();
    }

    Form IMapControl.FindForm()
    {
        return base.FindForm();
    }

    bool IMapControl.IsDisposed
    {
        get { return base.IsDisposed; }
    }

    /// <summary>
    /// All targets start as 1x1 placeholders so drawMap can read their sizes and dispose them; it
    /// replaces them at the first real size.
    /// </summary>
    public MapControl()
    {
        this.DoubleBuffered = true;

        bgBitmap = new GDIRenderingTarget(
            null, 1, 1, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format32bppPArgb, false);
        fgBitmap = new GDIRenderingTarget(
            null, 1, 1, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format32bppPArgb, true);
        lbBitmap = new GDIRenderingTarget(
            null, 1, 1, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format32bppPArgb, true);
        slBitmap = new GDIRenderingTarget(
            null, 1, 1, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format32bppPArgb, true);
        MapImage = new GDIRenderingTarget(
            null, 1, 1, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format32bppPArgb, false);
        // The height map also starts at one pixel and is resized in drawMap;
        // HeightMapStatsMode.NotNeeded is fixed at construction.
        heightMap = new HeightMap(new DrawMapInfo(1, 1, DVector2.Zero, new DVector2(1, 1), null, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi), HeightMapStatsMode.NotNeeded);

        this.AllowDrop = true;
    }

    /// <summary>
    /// Must run once before the control draws or takes input: it sets Main, builds LayerNodeStates,
    /// wires the optional tree view and creates the first MapInfo and grid settings.
    /// </summary>
    public void Init(MapViewerManager main,
        TreeViewAdv treeViewAdv, NodeCheckBox nodeCheckBox, NodeStateIcon nodeStateIcon, NodeTextBox nodeTextBox,
        string mapViewerName, int mapControlIndex)
    {
        Main = main;
        MapControlIndex = mapControlIndex;
        MapViewerName = mapViewerName;
        TreeViewAdv = treeViewAdv;
        LayerNodeStates = new LayerNodeStates();
        if (TreeViewAdv != null)
        {
            new LayerDragDropHelper(Main, TreeViewAdv);

            TreeViewAdv.ShowNodeToolTips = true;
            TreeViewAdv.UseNodeSearch = false;
            TreeViewAdv.AutoRowHeight = false;

            TreeViewAdv.CurrentNodeChanged += treeViewAdv_CurrentNodeChanged;
            TreeViewAdv.TreeViewChanging += treeViewAdv_TreeViewChanging;
            TreeViewAdv.TreeViewChanged += treeViewAdv_TreeViewChanged;

            TreeViewAdv.Expanded += treeViewAdv_Expanded;
            TreeViewAdv.Collapsed += treeViewAdv_Collapsed;

            // The check box reads and writes this control's own states, in two-state mode.
            nodeCheckBox.CheckStates = LayerNodeStates;
            nodeCheckBox.ThreeState = false;
            nodeCheckBox.CheckStateChanged += nodeCheckBox_CheckStateChanged;

            nodeTextBox.IsEditEnabledValueNeeded += nodeTextBox_IsEditEnabledValueNeeded;
            nodeTextBox.LabelChanged += nodeTextBox_LabelChanged;

            treeViewAdv.NodeMouseDoubleClick += treeViewAdv_NodeMouseDoubleClick;
            treeViewAdv.NodeMouseClick += treeViewAdv_NodeMouseClick;

            treeViewAdv.KeyDown += treeViewAdv_KeyDown;
            treeViewAdv.KeyUp += treeViewAdv_KeyUp;

            // Binds the tree to Main's hidden root layer and shared layer selection, with this
            // control's check states.
            TreeViewAdv.SetHiddenRootNode(
                main.HiddenRootLayer, main.LayerSelection, LayerNodeStates);
            // Shift-range selection in this tree stays within one parent node.
            TreeViewAdv.ShiftSelectSameParentOnly = true;

            // A new tree adopts the current node of the active or first map so all trees point at
            // the same layer; otherwise no node is current.
            MapControl activeMap = Main.GetActiveOrFirstMapControl();
            if (activeMap?.TreeViewAdv.CurrentNode != null)
            {
                TreeViewAdv.SetCurrentNodeByTag(activeMap.TreeViewAdv.CurrentNode.Tag);
            }
            else
            {
                TreeViewAdv.SetCurrentNodeByTag(null);
            }
        }

        // A provisional view of the control's size with origin 0 and cell size 1; SetMapExtent
        // later sets the real extent.
        MapInfo = new MapControlDrawInfo(this, MapControlWidth, MapControlHeight, DVector2.Zero, new DVector2(1, 1), main.SpatialReference, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi);
        CoordinateGridSettings = new MapControlCoordinateGridSettings(this, LocalizedSettingsProperties.Localization);
        IsInitialized = true;
    }

    /// <summary>
    /// Expand and collapse events go to the layer behind the node; the tag is expected to be a
    /// BaseLayer.
    /// </summary>
    private void treeViewAdv_Expanded(object sender, TreeViewAdvEventArgs e)
    {
        (e.Node.Tag as BaseLayer).OnNodeExpanded();
    }

    private void treeViewAdv_Collapsed(object sender, TreeViewAdvEventArgs e)
    {
        (e.Node.Tag as BaseLayer).OnNodeCollapsed();
    }

    /// <summary>
    /// Tree updates are bracketed by SuspendDrawing here and ResumeDrawing in TreeViewChanged, so
    /// the two handlers must stay paired.
    /// </summary>
    private void treeViewAdv_TreeViewChanging(object sender, EventArgs e)
    {
        Main.SuspendDrawing();
    }

    private void treeViewAdv_TreeViewChanged(object sender, EventArgs e)
    {
        Main.ResumeDrawing();
    }

    /// <summary>
    /// Keeps the current node the same across all maps; with one map there is nothing to sync, and
    /// a null tag clears the others' current node.
    /// </summary>
    private void treeViewAdv_CurrentNodeChanged(object sender, EventArgs e)
    {
        if (Main.MapControls.Count > 1)
        {
            TreeNodeAdv tna = TreeViewAdv.CurrentNode;
            INode nodeTag = null;
            if (tna != null)
            {
                nodeTag = tna.Tag;
            }

            foreach (var map in Main.MapControls)
            {
                if (map != this)
                {
                    map.TreeViewAdv.SetCurrentNodeByTag(nodeTag);
                }
            }
        }
    }

    /// <summary>
    /// Space toggles the layer selection and Delete removes the selected layers, both marked
    /// handled; any other key is treated as a map key by Main.
    /// </summary>
    private void treeViewAdv_KeyDown(object sender, KeyEventArgs e)
    {
        if (!e.Handled)
        {
            switch (e.KeyCode)
            {
                case Keys.Space:
                    Main.LayerSelection.ToggleSelected(this);
                    e.Handled = true;
                    break;
                case Keys.Delete:
                    Main.LayerSelection.RemoveSelected(false);
                    e.Handled = true;
                    break;
                default:
                    Main.OnMapKeyDown(this, e);
                    break;
            }
        }
    }

    /// <summary>
    /// The key-up of Space and Delete is swallowed so Main never sees a release whose press it did
    /// not get.
    /// </summary>
    private void treeViewAdv_KeyUp(object sender, KeyEventArgs e)
    {
        if (!e.Handled)
        {
            switch (e.KeyCode)
            {
                case Keys.Space:
                    e.Handled = true;
                    break;
                case Keys.Delete:
                    e.Handled = true;
                    break;
                default:
                    Main.OnMapKeyUp(this, e);
                    break;
            }
        }
    }

    /// <summary>
    /// Right click opens the layer context menu at the click point; Alt with a left click on the
    /// label calls the layer's alt-click action.
    /// </summary>
    private void treeViewAdv_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
    {
        if (e.Button == MouseButtons.Right)
        {
            e.Handled = true;
            Main.LayerSelection.ShowLayerContextMenu(this, TreeViewAdv, e.Location);
        }
        else if (e.Button == MouseButtons.Left && e.ModifierKeys == Keys.Alt && e.Control is NodeTextBox)
        {
            e.Handled = true;
            (e.Node.Tag as BaseLayer).OnNodeLabelAltClick(this);
        }
    }

    /// <summary>
    /// Every double click is marked handled. Left on the icon and left on the label run different
    /// layer actions, and Alt is excluded on the label so it stays the single-click alt action.
    /// </summary>
    private void treeViewAdv_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
    {
        e.Handled = true;
        if (e.Button == MouseButtons.Left && e.Control is NodeStateIcon)
        {
            (e.Node.Tag as BaseLayer).OnNodeIconDoubleClick(this);
        }
        else if (e.Button == MouseButtons.Left && e.Control is NodeTextBox && e.ModifierKeys != Keys.Alt)
        {
            (e.Node.Tag as BaseLayer).OnNodeLabelDoubleClick(this);
        }
    }

    private void nodeTextBox_LabelChanged(object sender, LabelEventArgs e)
    {
        (e.Subject as BaseLayer).OnNodeAfterLabelEdit(e.NewLabel);
    }

    private void nodeTextBox_IsEditEnabledValueNeeded(object sender, NodeControlBoolValueEventArgs e)
    {
        // Label editing is allowed only where the layer permits it.
        e.Value = (e.Node.Tag as BaseLayer).IsNodeLabelEditAllowed;
    }

    /// <summary>
    /// Only layers shown in the table of contents react. Checking with Alt held zooms this map to
    /// the layer and takes focus. Central-check layers refresh all maps and trees, others only this
    /// map, for the phases the layer and its children draw. A newly checked layer in a mutually
    /// exclusive group unchecks its siblings.
    /// </summary>
    private void nodeCheckBox_CheckStateChanged(object sender, TreeNodeEventArgs e)
    {
        if (e.Node is BaseLayer layer && layer.IsCurrentlyInToc == true)
        {
            Main.SuspendDrawing();
            try
            {
                if (LayerNodeStates.IsChecked(layer) && CurrentKeyState.IsAltPressed() == true)
                {
                    Main.ZoomTo(layer, this);
                    Focus();
                }
                if (layer.UseCentralCheckState == true)
                {
                    Main.RefreshMaps(MapRefresh.DelayedDrawing | layer.GetUsedDrawPhasesRecursive());
                    Main.RefreshTreeViews();
                }
                else
                {
                    this.RefreshMap(MapRefresh.DelayedDrawing | layer.GetUsedDrawPhasesRecursive());
                }
                if (LayerNodeStates.IsChecked(layer) == true)
                {
                    UncheckSiblingsIfMutualExclusiveGroup(layer);
                }
            }
            finally
            {
                Main.ResumeDrawing();
            }
        }
    }

    /// <summary>
    /// Reads 0 before Init. Setting it scales the extent by new/current: from 10000 to 20000
    /// doubles width and height, and Main applies the extent so other maps can follow.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double MapScale
    {
        get
        {
            if (MapInfo != null)
            {
                return MapInfo.MapScale;
            }
            return 0;
        }
        set
        {
            if (MapInfo != null)
            {
                var mapExtent = MapInfo.Extent;
                mapExtent.Expand(value / this.MapScale, value / this.MapScale, true);
                Main.SetMapExtent(mapExtent, this);
            }
        }
    }

    /// <summary>
    /// Ends the resize started in OnResizeBegin. Graphics alone would not compose, but drawMap sees
    /// the new pixel size and forces MapExtent, so the whole map is redrawn.
    /// </summary>
    public void OnResizeEnd(EventArgs eventArgs)
    {
        RefreshMap(MapRefresh.Graphics);
        Main.ResumeDrawing();
        Main.ProjectWasChanged();
    }

    /// <summary>
    /// Drawing stays suspended until OnResizeEnd resumes it.
    /// </summary>
    public void OnResizeBegin(EventArgs eventArgs)
    {
        Main.SuspendDrawing();
    }

    /// <summary>
    /// NaN, infinities and 0 are ignored. With a MapInfo, min X, min Y and max Y stay fixed and the
    /// width is rescaled by new/old ratio: width 1000 going from ratio 1 to 2 becomes 2000. maxX
    /// must be computed before cellSizeRatio is overwritten.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double CellSizeRatio
    {
        get => cellSizeRatio;
        set
        {
            if (double.IsNaN(value) == false && double.IsInfinity(value) == false && value != 0)
            {
                if (MapInfo != null)
                {
                    var minX = MapInfo.Extent.Min.X;
                    var minY = MapInfo.Extent.Min.Y;
                    var maxY = MapInfo.Extent.Max.Y;
                    var maxX = minX + (MapInfo.Extent.Width / cellSizeRatio) * value;
                    cellSizeRatio = value;
                    SetMapExtent(new QUARONEX.LibGo.Vector.Extent(minX, minY, maxX, maxY));
                }
                else
                {
                    cellSizeRatio = value;
                }
            }
        }
    }

    /// <summary>
    /// Fits layerExtent into the control while keeping cellSizeRatio; the coarser axis wins. For a
    /// 200x100 control, a 1000x1000 extent and ratio 1, the cells are 5 by 10; 0.5 is not above 1,
    /// so X becomes 10, giving a 2000x1000 extent with the same centre.
    /// </summary>
    private void getMapRatioExtentAndCellSize(Extent layerExtent, out Extent extent, out DVector2 cellSize)
    {
        cellSize = new DVector2(layerExtent.Width / MapControlWidth, layerExtent.Height / MapControlHeight);
        if (cellSize.X / cellSize.Y > cellSizeRatio)
        {
            cellSize.Y = cellSize.X / cellSizeRatio;
        }
        else
        {
            cellSize.X = cellSize.Y * cellSizeRatio;
        }
        var dx = 0.5 * cellSize.X * MapControlWidth;
        var dy = 0.5 * cellSize.Y * MapControlHeight;
        var center = layerExtent.Center;
        extent = new Extent(center.X - dx, center.Y - dy, center.X + dx, center.Y + dy);
    }

    /// <summary>
    /// Widens or heightens the extent around its centre to match the control's width/height ratio,
    /// without using cellSizeRatio.
    /// </summary>
    private Extent getMapRatioExtentOld(Extent layerExtent)
    {
        Extent mapRatioExtent = layerExtent;
        var mapRatio = MapControlWidth / (double)MapControlHeight;
        var layerRatio = layerExtent.Diag.X / layerExtent.Diag.Y;
        if (mapRatio > layerRatio)
        {
            var newWidth = mapRatio * layerExtent.Diag.Y;
            mapRatioExtent.Min.X = layerExtent.Center.X - newWidth / 2;
            mapRatioExtent.Max.X = layerExtent.Center.X + newWidth / 2;
        }
        else if (mapRatio < layerRatio)
        {
            var newHeight = layerExtent.Diag.X / mapRatio;
            mapRatioExtent.Min.Y = layerExtent.Center.Y - newHeight / 2;
            mapRatioExtent.Max.Y = layerExtent.Center.Y + newHeight / 2;
        }
        return mapRatioExtent;
    }

    /// <summary>
    /// Empty extents are ignored. For a layout root the DPI comes from the cell width and the page
    /// width: dpi = 1 / (cellSize.X * PageWidth). Main is told of the change before
    /// MapExtentChanged subscribers.
    /// </summary>
    private void setMapInfo(Extent mapExtent)
    {
        if (mapExtent.isEmpty == false)
        {
            DVector2 cellSize;
            getMapRatioExtentAndCellSize(mapExtent, out mapExtent, out cellSize);
            float dpi = QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi;
            if (this.Main.RootLayer is LayoutLayer ll)
            {
                dpi = (float)(1 / (cellSize.X * ll.PageWidth));
            }
            MapInfo = new MapControlDrawInfo(this, MapControlWidth, MapControlHeight, mapExtent.Min, cellSize, Main.SpatialReference, dpi);
            Main.OnMapExtentChanged(this);
            MapExtentChanged?.Invoke(this, this.MapInfo);
        }
    }

    /// <summary>
    /// Adopts another view's geometry. When the pixel size differs, the cell size is kept and the
    /// origin moved so the view stays centred: 300 to 400 wide gives shiftX 50, so origin X moves
    /// 50 cells left. For height the half is rounded up: 300 to 301 gives shiftY 1, where X would
    /// give 0.
    /// </summary>
    private void checkMapInfo(DrawMapInfo otherInfo)
    {
        if (MapControlWidth != otherInfo.Width || MapControlHeight != otherInfo.Height)
        {
            var origin = otherInfo.Origin;
            var shiftX = (this.MapControlWidth - otherInfo.Width) / 2;
            var shiftY = this.MapControlHeight - otherInfo.Height;
            shiftY = (shiftY - (shiftY / 2));
            origin.X -= shiftX * otherInfo.CellSize.X;
            origin.Y -= shiftY * otherInfo.CellSize.Y;
            MapInfo = new MapControlDrawInfo(this, MapControlWidth, MapControlHeight, origin, otherInfo.CellSize, Main.SpatialReference, otherInfo.DPI);
            Main.OnMapExtentChanged(this);
            MapExtentChanged?.Invoke(this, this.MapInfo);
        }
        else if (otherInfo != MapInfo)
        {
            MapInfo = new MapControlDrawInfo(this, otherInfo);
            Main.OnMapExtentChanged(this);
            MapExtentChanged?.Invoke(this, this.MapInfo);
        }
    }

    /// <summary>
    /// Reprojects the current extent into Main's new spatial reference; if that throws for any
    /// reason, the map falls back to the root layer's full extent.
    /// </summary>
    public void OnSpatRefChanged()
    {
        DEnvelope env = new DEnvelope(MapInfo.Extent, MapInfo.SpatRef);
        try
        {
            env = env.GetTransformed(Main.SpatialReference);
            this.SetMapExtent(env.Extent);
        }
        catch
        {
            this.SetMapExtent(Main.RootLayer.GetMapExtent());
        }
    }

    /// <summary>
    /// Takes another map's view, fitted to this control's size, and schedules a full redraw.
    /// </summary>
    public void SetMapExtent(DrawMapInfo rasterInfo)
    {
        checkMapInfo(rasterInfo);
        RefreshMap(MapRefresh.MapExtent);
    }

    /// <summary>
    /// An extent that is a single point keeps the current view size and only recentres on that
    /// point; empty extents are ignored.
    /// </summary>
    public void SetMapExtent(Extent mapExtent)
    {
        if (mapExtent.isEmpty == false)
        {
            if (mapExtent.Diag.X == 0 && mapExtent.Diag.Y == 0)
            {
                Extent extent = MapInfo.Extent;
                extent.CenterAt(mapExtent.Center.X, mapExtent.Center.Y);
                mapExtent = extent;
            }
            setMapInfo(mapExtent);
            RefreshMap(MapRefresh.MapExtent);
        }
    }

    /// <summary>
    /// Layers that are not fully checked in this map cause no redraw.
    /// </summary>
    public void RefreshMapIfNeeded(BaseLayer layer, MapRefresh mapRefresh)
    {
        if (LayerNodeStates.IsFullyChecked(layer) == true)
        {
            RefreshMap(mapRefresh);
        }
    }

    public event MapRefreshedEventHandler MapRefreshedEvent;

    /// <summary>
    /// Drawing phases still to be reported through MapRefreshedEvent, limited to
    /// informMapRefreshFilter.
    /// </summary>
    private MapRefresh informNextMapRefresh = MapRefresh.Nothing;
    public const MapRefresh informMapRefreshFilter = MapRefresh.PostProcessing | MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background | MapRefresh.HeightBuffer;
    /// <summary>
    /// Requests with any of these flags mark the project as changed; Graphics and Selection alone
    /// do not.
    /// </summary>
    public const MapRefresh projectChangedHelper = MapRefresh.PostProcessing | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background | MapRefresh.HeightBuffer | MapRefresh.MapExtent | MapRefresh.MapComposition;

    /// <summary>
    /// Requests pile up in nextMapRefresh even when Main is null or drawing is disabled, so nothing
    /// is lost until drawing resumes. A bare DelayedDrawing adds nothing, so it alone does not
    /// invalidate. While any map is drawing (a static flag), the request becomes an Invalidate
    /// instead of a synchronous Refresh.
    /// </summary>
    public void RefreshMap(MapRefresh mapRefresh)
    {
        if (mapRefresh == MapRefresh.DelayedDrawing)
        {
            mapRefresh = MapRefresh.Nothing;
        }
        nextMapRefresh |= mapRefresh;
        if (Main != null)
        {
            informNextMapRefresh |= mapRefresh & informMapRefreshFilter;
            if ((mapRefresh & projectChangedHelper) != 0)
            {
                Main.ProjectWasChanged();
            }
            if (Main.DrawingEnabled == true && nextMapRefresh != MapRefresh.Nothing)
            {
                try
                {
                    if (MapViewerManager.CurrentlyDrawingMap == true)
                    {
                        nextMapRefresh |= MapRefresh.DelayedDrawing;
                    }
                    if ((nextMapRefresh & MapRefresh.DelayedDrawing) != 0)
                    {
                        Invalidate();
                    }
                    else
                    {
                        Refresh();
                    }
                    if (informNextMapRefresh != MapRefresh.Nothing)
                    {
                        // The pending flags are cleared before the event fires, so a handler that
                        // calls RefreshMap starts a fresh set.
                        MapRefresh tempInfoNextMapRefresh = informNextMapRefresh;
                        informNextMapRefresh = MapRefresh.Nothing;
                        MapRefreshedEvent?.Invoke(this, tempInfoNextMapRefresh);
                    }
                    // Highlights stay for one synchronous redraw: after it they are removed and
                    // the UI thread sleeps 500 ms before the graphics are redrawn without them.
                    // The list is cleared before the nested call, so that call does not loop.
                    if (highLightElements.Count > 0)
                    {
                        foreach (BaseElement element in highLightElements)
                        {
                            GraphicElements.Remove(element);
                        }
                        highLightElements.Clear();
                        System.Threading.Thread.Sleep(500);
                        RefreshMap(MapRefresh.Graphics);
                    }
                }
                catch (Exception ex)
                {
                    // Drawing errors are logged and not thrown back to the caller.
                    GlobalLog.LogError(ex);
                }
            }
        }
    }

    private readonly UniqueList<BaseElement> highLightElements = new UniqueList<BaseElement>();
    /// <summary>
    /// The expanded flags of the drawMap pass in progress.
    /// </summary>
    private readonly MapRefreshState thisMapRefresh = new MapRefreshState();
    private readonly Stopwatch stopwatch = new Stopwatch();
    /// <summary>
    /// Viewshed points used for the current overlay; drawMap compares them with the new set to
    /// decide whether to recompute.
    /// </summary>
    private readonly List<ViewShedPoint> viewShedPoints = new List<ViewShedPoint>();
    private ViewShedPoint? sunPosition;

    /// <summary>
    /// The element is drawn for one refresh cycle; RefreshMap removes it after a short pause.
    /// </summary>
    public void HighLight(BaseElement element)
    {
        highLightElements.Add(element);
        GraphicElements.Add(element);
        RefreshMap(MapRefresh.Graphics);
    }

    /// <summary>
    /// DontSmooth is set only when neither Main.AlwaysAntiAlias nor the viewing setting asks for
    /// anti-aliasing.
    /// </summary>
    private RendererFlag getRendererFlags()
    {
        RendererFlag flags = RendererFlag.None;
        if (Main.AlwaysAntiAlias == false && ViewingSettings.AntiAliasing == false)
        {
            flags |= RendererFlag.DontSmooth;
        }
        return flags;
    }

    /// <summary>
    /// Brings MapImage up to date with the pending refresh requests. The layers are drawn into four
    /// cached images (background, foreground, labels, selections) and only those the request
    /// touches are redrawn; the height buffer is filled when heights or shading need it, and the
    /// hill shading and the viewshed overlay are rebuilt on post-processing (the overlay also when a
    /// viewshed point changes). The composition puts background colour, background, shading,
    /// viewshed, foreground, labels, selections and the coordinate grid together.
    /// A new control size redraws everything.
    /// </summary>
    private void drawMap()
    {
        // a resized control keeps the centre and cell size of its extent at the new pixel size
        checkMapInfo(MapInfo);
        // A local copy, so every step of this pass uses the same view even if MapInfo is replaced
        // while drawing.
        DrawMapInfo mapInfo = MapInfo;
        // Guards against zero-sized targets.
        int width = Math.Max(1, mapInfo.Width), height = Math.Max(1, mapInfo.Height);
        // DelayedDrawing only schedules painting and is not a drawing phase.
        MapRefresh refresh = nextMapRefresh & ~MapRefresh.DelayedDrawing;
        // A new pixel size replaces all five targets at the view's DPI and forces MapExtent, which
        // MapRefreshState widens into a full redraw.
        if (MapImage.Width != width || MapImage.Height != height)
        {
            refresh |= MapRefresh.MapExtent;
            foreach (RenderingTarget old in new[] { bgBitmap, fgBitmap, lbBitmap, slBitmap, MapImage })
            {
                old.Dispose();
            }
            bgBitmap = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, false);
            fgBitmap = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, true);
            lbBitmap = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, true);
            slBitmap = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, true);
            MapImage = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, false);
        }
        // Cleared before drawing, so requests made during this pass are kept for the next one.
        nextMapRefresh = MapRefresh.Nothing;
        // the viewshed points of the map (checked point layers used for viewsheds): a moved, added or removed one
        // recomputes the viewshed overlay
        var newViewShedPoints = viewShed ? Main.AllLayers.OfType<PointLayer>().Where(l => l.UseForViewShed && l.Geometry != null && LayerNodeStates.IsChecked(l))
            .Select(l => new ViewShedPoint(new DPoint(l.Point3D, Main.SpatialReference), l.MinViewShedAngle, l.MaxViewShedAngle, l.MaxViewDistance ?? double.MaxValue)).ToList() : [];
        // Compared element by element in order, so an added, removed, moved or reordered point
        // counts as a change; with viewshed off the new list is empty.
        bool refreshViewShed = !newViewShedPoints.SequenceEqual(viewShedPoints);
        thisMapRefresh.SetThisMapRefresh(refresh, refreshViewShed);
        // Requests such as Graphics alone end here; OnPaint then draws its overlays over the
        // unchanged MapImage.
        if (!thisMapRefresh[MapRefresh.MapComposition])
        {
            return;
        }

        var symbolCache = QUARONEX.LibGo.Drawing.Vector.SymbolCacheInstance.DefaultSymbolCacheInstance;
        RendererFlag flags = getRendererFlags();
        RootLayer rootLayer = Main.RootLayer;
        Cursor oldCursor = Cursor;
        // Static flag: while it is set, RefreshMap on any map only invalidates, and OnPaint shows
        // the stale image instead of drawing again.
        MapViewerManager.CurrentlyDrawingMap = true;
        stopwatch.Restart();
        try
        {
            if (useWaitCursorWhenDrawing)
            {
                Cursor = Cursors.WaitCursor;
            }
            // Each cached image is redrawn only when its phase is requested; the others keep their
            // previous content.
            if (thisMapRefresh[MapRefresh.Background])
            {
                using Renderer renderer = bgBitmap.StartRendering(symbolCache, flags);
                // the background image is opaque (copied, not blended, into the map image): it holds the map's background colour
                renderer.Clear(Main.GetRenderingBackGroundColor());
                rootLayer.DrawBgGraphicsWrapped(LayerNodeStates, mapInfo, renderer);
            }
            if (thisMapRefresh[MapRefresh.Foreground])
            {
                using Renderer renderer = fgBitmap.StartRendering(symbolCache, flags | RendererFlag.BackgroundTransparent);
                renderer.Clear(Color.Transparent);
                rootLayer.DrawFgGraphicsWrapped(LayerNodeStates, mapInfo, renderer);
            }
            if (thisMapRefresh[MapRefresh.Labels])
            {
                // Labels of all checked layers are placed first, then drawn in one pass onto a
                // cleared transparent image.
                var labelManager = new LabelManager(symbolCache, mapInfo, new RendererFlags(flags), ViewingSettings.GetLabelManagerMode(), ViewingSettings.LabelShiftStepSize, ViewingSettings.GetPossibleLabelShifts());
                rootLayer.PlaceLabels(LayerNodeStates, labelManager);
                using Renderer renderer = lbBitmap.StartRendering(symbolCache, flags | RendererFlag.BackgroundTransparent);
                renderer.Clear(Color.Transparent);
                labelManager.DrawLabels(mapInfo, renderer);
            }
            if (thisMapRefresh[MapRefresh.Selection])
            {
                using Renderer renderer = slBitmap.StartRendering(symbolCache, flags | RendererFlag.BackgroundTransparent);
                renderer.Clear(Color.Transparent);
                rootLayer.DrawSelections(LayerNodeStates, mapInfo, renderer);
            }
            // Refilled on request, or once when shading is on and no fill has happened yet.
            if (thisMapRefresh[MapRefresh.HeightBuffer] || (shading && !heightMapIsUpToDate))
            {
                // Setting Info resizes and resets the buffer.
                heightMap.Info = mapInfo;
                rootLayer.FillHeightBuffer(LayerNodeStates, heightMap);
                heightMapIsUpToDate = true;
            }
            if (thisMapRefresh[MapRefresh.PostProcessing])
            {
                // The old shaded image is always dropped; a new one is built only when shading is
                // on and the height map got real heights, rendered over its full pixel range on
                // the configured worker threads.
                shadedMap?.Dispose();
                shadedMap = null;
                if (shading && heightMap.WasHeightSet)
                {
                    using var render = new ShadedMapRender(mapInfo, heightMap, rootLayer.GetLightSettings());
                    shadedMap = Main.RenderingCore.CreateRenderedBitmap(render, new IndexExtent(0, 0, heightMap.Width - 1, heightMap.Height - 1), ApplicationInfo.WorkerThreadCount);
                }
            }
            if (thisMapRefresh[MapRefresh.PostProcessing] || refreshViewShed)
            {
                // what the viewshed points see of the DEMs tinted green, what they do not see red
                viewShedMap?.Dispose();
                viewShedMap = null;
                viewShedPoints.Clear();
                viewShedPoints.AddRange(newViewShedPoints);
                // The viewshed DEM is requested only when there is at least one point; without a
                // DEM the overlay stays null.
                var settings = DrawMapSettings.CreateDefault(this, false);
                var dem = viewShedPoints.Count > 0 ? settings.ViewShedDemFactory() : null;
                if (dem != null)
                {
                    RenderingTarget target = Main.RenderingCore.CreateRenderingTarget(width, height, mapInfo.DPI, PixelFormat.Format32bppPArgb, true);
                    using (DataRaster<byte> seen = DrawMapHelpers.createViewShed(ProcessInfo.NoDialog, viewShedPoints, dem, settings, mapInfo))
                    using (Renderer renderer = target.StartRendering(symbolCache, flags | RendererFlag.BackgroundTransparent))
                        DrawMapHelpers.DrawViewShed(ProcessInfo.NoDialog, seen, settings, mapInfo, renderer,
                            new QUARONEX.LibGo.Drawing.ARGB(96, 96, 0, 0), new QUARONEX.LibGo.Drawing.ARGB(96, 0, 96, 0));
                    // Only the target's bitmap is kept as the overlay.
                    viewShedMap = target.Bitmap;
                }
            }

            // The layer order is fixed: background colour, background, shading, viewshed,
            // foreground, labels, selections, then the optional grid.
            using (Renderer renderer = MapImage.StartRendering(symbolCache, flags))
            {
                renderer.Clear(Main.GetRenderingBackGroundColor());
                bgBitmap.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                shadedMap?.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                viewShedMap?.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                fgBitmap.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                lbBitmap.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                slBitmap.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                if (showGrid)
                {
                    renderer.DrawGrid(mapInfo, mapInfo.Extent, CoordinateGridSettings, true);
                }
            }
            // Updated only after a pass that did not throw, so OnPaint's stale-image path uses the
            // size of a complete image.
            mapImageSize = new Size(width, height);
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
        finally
        {
            // Cleared in finally so an exception cannot leave every map blocked from drawing or
            // the wait cursor showing.
            MapViewerManager.CurrentlyDrawingMap = false;
            Cursor = oldCursor;
            stopwatch.Stop();
        }
    }

    /// <summary>
    /// Returns a new 24-bit image at display DPI holding the composed map with the graphic
    /// overlays; the caller owns and must dispose it.
    /// </summary>
    public RenderingTarget CreateMapImage()
    {
        this.drawMap();
        RenderingTarget image = Main.RenderingCore.CreateRenderingTarget(
                    MapInfo.Width,
                    MapInfo.Height,
            QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, PixelFormat.Format24bppRgb, false);
        using (Renderer renderer = image.StartRendering(QUARONEX.LibGo.Drawing.Vector.SymbolCacheInstance.DefaultSymbolCacheInstance, getRendererFlags()))
        {
            this.MapImage.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
            drawGraphics(renderer);
            return image;
        }
    }

    /// <summary>
    /// Zero sizes, for example while minimised, are not stored; drawMap picks up a new size through
    /// checkMapInfo.
    /// </summary>
    protected override void OnResize(EventArgs eventargs)
    {
        this.Invalidate();
        base.OnResize(eventargs);
        if (Width != 0 && Height != 0)
        {
            MapControlWidth = Width;
            MapControlHeight = Height;
        }
    }

    /// <summary>
    /// Three paths: panning shows the shifted snapshot, normal painting redraws and overlays, and
    /// otherwise the last MapImage is shown centred.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
        if (Main == null)
        {
            return;
        }

        using (var renderer = Main.RenderingCore.StartRendering(QUARONEX.LibGo.Drawing.Vector.SymbolCacheInstance.DefaultSymbolCacheInstance, pe.Graphics, false, this.getRendererFlags()))
        {
            try
            {
                if (IsPanning == true)
                {
                    // The snapshot is made once per pan, with overlays baked in; drawGraphics
                    // leaves out the scale bar while panning.
                    if (panImage == null)
                    {
                        panImage = CreateMapImage();
                    }
                    panImage.Bitmap.DrawImageUnscaled(renderer, shiftX, shiftY, ImageInterpolationMode.Bilinear);
                    if ((this.Main.RootLayer as MapLayer) is MapLayer mapLayer && this.OnScreenInfo != null)
                    {
                        DrawMapHelpers.DrawOnScreenInfo(renderer, MapInfo, this.OnScreenInfo, mapLayer);
                    }
                }
                else
                {
                    bool drawingMap = MapViewerManager.CurrentlyDrawingMap;
                    // Redraws only when drawing is enabled and no map is drawing at the moment.
                    if (Main.DrawingEnabled == true && drawingMap == false)
                    {// draw MapImage
                        this.drawMap();
                        MapImage.Bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bilinear);
                        drawGraphics(renderer);
                        if ((this.Main.RootLayer as MapLayer) is MapLayer mapLayer && this.OnScreenInfo != null)
                        {
                            DrawMapHelpers.DrawOnScreenInfo(renderer, MapInfo, this.OnScreenInfo, mapLayer);
                        }
                    }
                    else
                    { // draw old MapImage onto new bitmap
                      // to let the MapControl look not all white when resizing it
                        shiftX = (MapControlWidth - mapImageSize.Width) / 2;
                        shiftY = (MapControlHeight - mapImageSize.Height) / 2;
                        MapImage.Bitmap.DrawImageUnscaled(renderer, shiftX, shiftY, ImageInterpolationMode.Bilinear);
                        var oldClip = renderer.Clip;
                        var oldTransform = renderer.Transform;
                        try
                        {
                            // Overlays are clipped to the stale image and moved with it so they
                            // line up with its pixels.
                            renderer.IntersectClip(new RectangleF(shiftX - 0.5f, shiftY - 0.5f, mapImageSize.Width, mapImageSize.Height));
                            renderer.TranslateTransform(shiftX, shiftY);
                            drawGraphics(renderer);
                        }
                        finally
                        {
                            renderer.Transform = oldTransform;
                            renderer.Clip = oldClip;
                            oldClip.Dispose();
                        }
                        // Another map was drawing, so a repaint is queued to draw properly once it
                        // ends.
                        if (drawingMap == true)
                        {
                            // window was resized during drawing
                            // then build new MapImage
                            this.Invalidate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Draws the overlays in this order: Main's shared elements, this control's own, overview
    /// frames of other maps, scale bar, multi-cursor. An error in one element is logged and shown
    /// as a message, and the rest are still drawn.
    /// </summary>
    private void drawGraphics(QUARONEX.LibViewer.Rendering.Renderer renderer)
    {
        DrawMapInfo drawMapInfo = MapInfo;

        // Overlays are always drawn at display DPI, so a layout view with its own DPI gets a copy
        // of the view at screen DPI.
        if (drawMapInfo.DPI != QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi)
        {
            drawMapInfo = new DrawMapInfo(drawMapInfo, drawMapInfo.FullExtent, QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi);
        }
        foreach (BaseElement ge in Main.GraphicElements)
        {
            try
            {
                ge.DrawGraphics(LayerNodeStates, drawMapInfo, renderer);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
                Main.ShowMessage(ex.Message, 1000);
            }
        }

        foreach (BaseElement ge in GraphicElements)
        {
            try
            {
                ge.DrawGraphics(LayerNodeStates, drawMapInfo, renderer);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
                Main.ShowMessage(ex.Message, 1000);
            }
        }

        // An overview map outlines every other map's extent, optionally labelled with that map's
        // viewer name at its min corner.
        if (isOverview == true)
        {
            foreach (MapControl map in Main.MapControls.OfType<MapControl>())
            {
                if (map != this)
                {
                    try
                    {
                        renderer.DrawGeometry(new DEnvelope(map.MapInfo.Extent), drawMapInfo, Main.ViewingSettings.OverviewExtentSymbology);
                        if (Main.ViewingSettings.OverviewExtentSymbology.ShowLabel == true)
                        {
                            Index2 p = drawMapInfo.MapToPixel(map.MapInfo.Extent.Min);
                            renderer.DrawLabel(map.MapViewerName, p.X, p.Y, drawMapInfo, Main.ViewingSettings.OverviewExtentSymbology);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex);
                        Main.ShowMessage(ex.Message, 1000);
                    }
                }
            }
        }

        // draw the scale bar
        if (this.ShowScaleBar == true && IsPanning == false)
        {
            try
            {
                Extent scalebarExtent = DrawMapHelpers.GetScalebarExtent(drawMapInfo);
                // Without a spatial reference the bar uses the extent width in map units; with one
                // it uses the metric length of the bottom edge, and if that cannot be measured the
                // length stays 0 and no bar is drawn.
                double length = scalebarExtent.Width;
                if (Main.SpatialReference is not null)
                {
                    length = 0;
                    SpatRefHelpers.GetMetricMeasures(new DLine(ImmutableArray.Create<DVector2>(scalebarExtent.Min, scalebarExtent.LowerRight), Main.SpatialReference), out double? _, out double? l2, false);
                    if (l2 is not null)
                    {
                        length = l2.Value;
                    }
                }
                if (length > 0)
                {
                    DrawMapHelpers.DrawScalebar(renderer, drawMapInfo, length, null, scalebarExtent, Main.ViewingSettings.ScalebarSymbology, Main.ViewingSettings.ScalebarLineStyle, Main.ViewingSettings.ScalebarBackgroundColor);
                }
            }
            catch { }
        }

        // draw multi cursor
        if (Main.ShowMultiCursor == true && Main.MultiCursor.RelatedControl != this)
        {
            try
            {
                Main.MultiCursor.DrawGraphics(LayerNodeStates, drawMapInfo, renderer);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
                Main.ShowMessage(ex.Message, 1000);
            }
        }
    }

    /// <summary>
    /// Arrow keys count as input keys so they reach OnKeyDown instead of moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        Keys code = keyData & Keys.KeyCode;
        if (code == Keys.Up ||
            code == Keys.Left ||
            code == Keys.Right ||
            code == Keys.Down
            )
        {
            return true;
        }
        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Keyboard and mouse events are passed to Main with this control as the source, without
    /// calling the base handlers.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        Main.OnMapKeyDown(this, e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        Main.OnMapKeyUp(this, e);
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        Main.OnMapMouseDoubleClick(this, e);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        Main.OnMapMouseWheel(this, e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Main.OnMapMouseMoveWrapped(this, e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        Main.OnMapMouseDown(this, e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        Main.OnMapMouseUp(this, e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        Main.OnMapMouseLeaveWrapped(this, e);
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsPanning { get; private set; }

    /// <summary>
    /// Clears any previous pan state first so an old snapshot and offset are not reused.
    /// </summary>
    public void StartPanning()
    {
        StopPanning();
        IsPanning = true;
    }

    public void StopPanning()
    {
        shiftX = 0;
        shiftY = 0;
        if (panImage != null)
        {
            panImage.Dispose();
            panImage = null;
        }
        IsPanning = false;
    }

    /// <summary>
    /// Refresh repaints at once, so the snapshot follows the pointer during the drag.
    /// </summary>
    public void SetPanShift(int shiftX, int shiftY)
    {
        this.shiftX = shiftX;
        this.shiftY = shiftY;
        this.Refresh();
    }


    /// <summary>
    /// Detaches the tree from the layer root and clears all check and expand states.
    /// </summary>
    public void UnLoadInternal()
    {
        IsInitialized = false;
        if (TreeViewAdv != null)
        {
            TreeViewAdv.SetHiddenRootNode(null, null, null);
        }
        LayerNodeStates.ClearStates();
    }

    //tree
    public bool IsExpanded(INode layer)
    {
        return LayerNodeStates.IsExpanded(layer);
    }

    /// <summary>
    /// Leaf nodes are ignored. If the tree shows the node, it is expanded or collapsed through the
    /// tree, which also raises the layer's expand events; otherwise only the stored state changes.
    /// </summary>
    public void SetExpanded(INode layer, bool setExpanded)
    {
        if (layer.IsLeaf == false)
        {
            var tna = this.TreeViewAdv?.FindNodeByTag(layer);
            if (tna != null)
            {
                if (setExpanded)
                {
                    tna.Expand();
                }
                else
                {
                    tna.Collapse();
                }
            }
            else
            {
                LayerNodeStates.SetExpanded(layer, setExpanded);
            }
        }
        return;
    }

    public bool IsChecked(BaseLayer layer)
    {
        return LayerNodeStates.IsChecked(layer);
    }

    /// <summary>
    /// Acts only when the stored state really changed and the layer is in the table of contents.
    /// Unlike the check box handler, it refreshes this tree's view itself and has no Alt zoom.
    /// </summary>
    public void SetChecked(BaseLayer layer, bool setChecked)
    {
        if (LayerNodeStates.SetChecked(layer, setChecked) == true && layer.IsCurrentlyInToc == true)
        {
            Main.SuspendDrawing();
            try
            {
                if (layer.UseCentralCheckState == true)
                {
                    Main.RefreshMaps(MapRefresh.DelayedDrawing | layer.GetUsedDrawPhasesRecursive());
                    Main.RefreshTreeViews();
                }
                else
                {
                    this.RefreshMap(MapRefresh.DelayedDrawing | layer.GetUsedDrawPhasesRecursive());
                    this.TreeViewAdv?.UpdateView();
                }
                if (setChecked == true)
                {
                    UncheckSiblingsIfMutualExclusiveGroup(layer);
                }
            }
            finally
            {
                Main.ResumeDrawing();
            }

        }
    }

    /// <summary>
    /// In a mutually exclusive group, each other sibling with a check state is unchecked through
    /// SetChecked. Unchecking never enters this method again, so this does not recurse further.
    /// </summary>
    private void UncheckSiblingsIfMutualExclusiveGroup(BaseLayer layer)
    {
        if (layer.ParentNode?.IsMutualExclusiveGroup == true)
        {
            foreach (BaseLayer sibling in layer.ParentNode.SubNodes)
            {
                if (sibling != layer && LayerNodeStates.HasCheckState(sibling) == true)
                {
                    SetChecked(sibling, false);
                }
            }
        }
    }
    /// <summary>
    /// Widens a request into every phase it depends on. MapExtent implies all phases; any of
    /// Background, Foreground, Labels, Selection or PostProcessing adds Graphics and
    /// MapComposition; HeightBuffer also adds PostProcessing; a viewshed change adds composition.
    /// Labels alone becomes Labels, Graphics and MapComposition, so only the label image is redrawn
    /// before composing.
    /// </summary>
    private class MapRefreshState
    {
        public void SetThisMapRefresh(MapRefresh _mapRefresh, bool refreshViewShed)
        {
            mapRefresh = _mapRefresh;
            if (this[MapRefresh.MapExtent] == true)
            {
                mapRefresh |= MapRefresh.Graphics | MapRefresh.PostProcessing | MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background | MapRefresh.HeightBuffer | MapRefresh.MapComposition;
            }

            else
            {
                if (this[MapRefresh.Background] == true)
                {
                    mapRefresh |= MapRefresh.Graphics | MapRefresh.MapComposition;
                }

                else
                {
                    if (this[MapRefresh.Foreground] == true)
                    {
                        mapRefresh |= MapRefresh.Graphics | MapRefresh.MapComposition;
                    }

                    else
                    {
                        if (this[MapRefresh.Labels] == true)
                        {
                            mapRefresh |= MapRefresh.Graphics | MapRefresh.MapComposition;
                        }

                        else
                        {
                            if (this[MapRefresh.Selection] == true)
                            {
                                mapRefresh |= MapRefresh.Graphics | MapRefresh.MapComposition;
                            }
                            else
                            {
                                if (this[MapRefresh.PostProcessing] == true)
                                {
                                    mapRefresh |= MapRefresh.Graphics | MapRefresh.MapComposition;
                                }
                            }
                        }
                    }
                }
            }

            if (this[MapRefresh.HeightBuffer] == true)
            {
                mapRefresh |= MapRefresh.Graphics | MapRefresh.PostProcessing | MapRefresh.MapComposition;
            }

            if (refreshViewShed == true)
            {
                mapRefresh |= MapRefresh.MapComposition;
            }
        }

        private MapRefresh mapRefresh;

        public bool this[MapRefresh refresh]
        {
            get
            {
                // True only when every bit of the given flags is set, so a combined query needs
                // all of them.
                return (refresh & mapRefresh) == refresh;
            }
        }
    }

    public delegate void MapExtentChangedEventHandler(MapControl mapControl, RasterInformation mapInfo);

    public delegate void SettingsChangedEventHandler(MapControl mapControl);
}
