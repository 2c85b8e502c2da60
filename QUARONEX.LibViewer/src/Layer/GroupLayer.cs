/*
 * Acts as a layer-tree node that holds sub-layers and forwards most map operations to them. Map
 * extents are unioned over the children. Drawing, label placement and selection drawing run only
 * when the node-state provider reports this group checked. Hit-testing and layer lookup instead
 * require the group to be fully checked and walk the children in forward order. Feature selection
 * sums the children's counts inside a BeginUpdate/EndUpdate pair on the manager. A group can also
 * be mutually exclusive: a protected flag, gated by the overridable allowMutualExclusive, is set
 * by XML import, by the context menu or by SetMutualExclusive, and the manager's
 * ConfirmMutualExclusive is called after each interactive change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// The explicit IDXResourceContainerParent member at the end of the class hands the same SubNodes
/// list to the 3D content-loading code.
/// </summary>
public class GroupLayer : BaseLayer, View3D.Helpers.ContentLoading.IDXResourceContainerParent
{
    #region Properties

    public override decimal SortIndex => 10000;

    public override int? SelectionCount
    {
        // Yields null only when no child reports a count; a child reporting 0 still makes the
        // result 0. For example, children reporting null, 3 and 2 give 5, while all-null children
        // or an empty group give null.
        get
        {
            var sum = 0;
            var selectionCount = false;

            foreach (var layer in SubNodes)
            {
                var subSel = layer.SelectionCount;

                if (subSel != null)
                {
                    sum += subSel.Value;
                    selectionCount = true;
                }
            }

            return selectionCount ? sum : null;
        }
    }

    public override MapRefresh UsedDrawPhases => MapRefresh.Nothing;

    public override bool CanDraw3D => true;

    public override bool IsIn3DExtent => true;

    /// <summary>
    /// The drop is refused only when at least one dragged layer may move only within its parent and
    /// not all dragged layers already belong to this group. Reordering inside the group is
    /// therefore always accepted.
    /// </summary>
    public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
    {
        // Materialized once so that the Any and All passes below do not enumerate the source
        // sequence twice.
        var nodes = draggedNodes as INode[] ?? draggedNodes.ToArray();

        return !nodes.Any(n => ((BaseLayer)n).IsNodeDragDropAllowedOnlyWithinParent) ||
               nodes.All(n => n.ParentNode == this);
    }

    /// <summary>
    /// Holds the raw user choice. The effective value also requires allowMutualExclusive, so a
    /// subclass returning false reports a non-exclusive group whatever this flag holds.
    /// </summary>
    protected bool isMutualExclusiveGroup;

    protected virtual bool allowMutualExclusive => true;

    public override bool IsMutualExclusiveGroup => allowMutualExclusive && isMutualExclusiveGroup;

    #endregion

    /// <summary>
    /// Name falls back to the localized unnamed text and IsMutualExclusive to false when the
    /// attributes are absent. The flag is set in the initializer, before the shared layer
    /// properties are read.
    /// </summary>
    public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
        ImportErrorLogger errorLogger)
    {
        var name = ResLibGoStrings.unnamed;
        XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
        var isMutualExclusiveGroup = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "IsMutualExclusive", ref isMutualExclusiveGroup,
            errorLogger);
        var groupLayer = new GroupLayer(importSettings.Main, name)
            { isMutualExclusiveGroup = isMutualExclusiveGroup };
        groupLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

        return groupLayer;
    }

    /// <summary>
    /// The attribute is written only when the effective flag is true, so a missing attribute on
    /// import means false, which matches the default used in ImportLayerFromXml.
    /// </summary>
    public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID)
    {
        var node = base.ExportLayerToXml(exportSettings, XmlDoc, layerID);

        if (node != null && IsMutualExclusiveGroup)
        {
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "IsMutualExclusive", IsMutualExclusiveGroup);
        }

        return node;
    }

    #region Constructors/Destructor

    /// <summary>
    /// When a 3D extension is present, the new group is marked checked in both the 3D node-state
    /// set and the texture-state set.
    /// </summary>
    public GroupLayer(MapViewerManager main, string name) : base(main, name, true)
    {
        NodeIcon = new ImageIconDrawer(ResLibViewerImages.GroupLayer, Symbology.GetDefaultIconSize());

        if (Main.View3dExtension != null)
        {
            Main.View3dExtension.Layer3DNodeStates.SetChecked(this, true);
            Main.View3dExtension.LayerTextureStates.SetChecked(this, true);
        }
    }

    #endregion

    #region Context Menu

    /// <summary>
    /// Entries depend on the AddData extension and on the group having children. Sorting,
    /// select-all, empty-layer selection, reload and the mutual-exclusive toggle are all offered
    /// only when SubNodes is not empty.
    /// </summary>
    protected override LargeIconContextMenuStrip createContextMenu(IMapControl? mapControl)
    {
        var contextMenu = createDefaultContextMenu(mapControl);

        if (Main.AppConfig.IsExtensionEnabled("AddData"))
        {
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Add_Layer_Group, ResLibViewerImages.AddGroupLayer, OnAddGroupNode);

            // Ungroup follows IsNodeRemoveAllowed, which for this class follows IsLayerAdjustable.
            if (IsNodeRemoveAllowed)
            {
                contextMenu.Items.Add(ResLibViewerStrings.UnGroup, ResLibViewerImages.RemoveGroupLayer, OnUnGroup);
            }
        }

        if (SubNodes.Count > 0)
        {
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                contextMenu.Items.Add(new ToolStripSeparator());
                contextMenu.Items.Add(ResLibViewerStrings.Sort_Layers, ResLibViewerImages.Sort, OnSort);
            }

            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Select_All_Layers, null, OnSelectSubLayers);

            // The recursive walk includes the group itself, so this entry appears whenever any
            // FeatureLayer exists anywhere in the subtree.
            if (NodeAndSubNodesRecursive.Any(l => l is FeatureLayer) &&
                Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                contextMenu.Items.Add(new ToolStripSeparator());
                contextMenu.Items.Add(ResLibViewerStrings.Select_Empty_Vector_Layers, null,
                    SelectEmptyVectorLayers);
            }

            if (NodeAndSubNodesRecursive.OfType<IReloadData>().Any(l => l.AllowReloadData) &&
                Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                contextMenu.Items.Add(new ToolStripSeparator());

                contextMenu.Items.Add(ResLibViewerStrings.Reload_Data, ResLibViewerImages.refresh,
                    (sender, args) =>
                    {
                        // Every layer in the subtree that allows reloading is reloaded first. Any
                        // IReloadData layer that refuses is then listed by name in a single
                        // warning instead of stopping the loop.
                        NodeAndSubNodesRecursive.OfType<IReloadData>()
                            .Where(r => r.AllowReloadData)
                            .ForEach(r => r.ReloadData());

                        if (NodeAndSubNodesRecursive.OfType<IReloadData>().Any(l => !l.AllowReloadData))
                        {
                            var sReloadableLayerNames = string.Join(", ",
                                NodeAndSubNodesRecursive.Where(l =>
                                        l is IReloadData reolad && !reolad.AllowReloadData)
                                    .Select(l => l.Name));

                            MessageBoxEx.Show(
                                string.Format(
                                    ResLibViewerStrings._0__could_not_be_reloaded_,
                                    sReloadableLayerNames),
                                ResLibViewerStrings.Reload_Data, MessageBoxExButtons.OK,
                                MessageBoxExIcon.Warn);
                        }
                    });
            }

            if (allowMutualExclusive)
            {
                contextMenu.Items.Add(new ToolStripSeparator());

                contextMenu.Items.Add(new ToolStripMenuItem(ResLibViewerStrings.Mutual_Exclusive_Group, null,
                    (sender, args) =>
                    {
                        // This flips the raw flag rather than the effective value. CheckOnClick
                        // makes the menu item update its own check mark, which starts from
                        // IsMutualExclusiveGroup as it was when the menu was built.
                        isMutualExclusiveGroup = !isMutualExclusiveGroup;
                        Main.ConfirmMutualExclusive(this);
                    })
                {
                    CheckOnClick = true, Checked = IsMutualExclusiveGroup
                });
            }
        }

        return contextMenu;
    }

    /// <summary>
    /// Throws NotSupportedException on subclasses that disallow exclusivity, such as
    /// HiddenRootLayer and MainLayerGroup. Otherwise it stores the flag and calls
    /// ConfirmMutualExclusive, as the menu toggle does.
    /// </summary>
    public void SetMutualExclusive(bool mutualExclusive)
    {
        if (!allowMutualExclusive) throw new NotSupportedException();

        isMutualExclusiveGroup = mutualExclusive;
        Main.ConfirmMutualExclusive(this);
    }

    private void SelectEmptyVectorLayers(object? sender, EventArgs e)
    {
        // The property pattern matches only FeatureLayers with a non-null FeatureTable whose
        // ValidFeatureCount is 0. The search uses NodeAndRealSubNodes, not the recursive node list
        // used elsewhere in this class.
        var layers = new LayerCollection(NodeAndRealSubNodes
            .Where(l => l is FeatureLayer { FeatureTable.ValidFeatureCount: 0 }).ToArray());
        // The collection is passed on even when empty; the warning below is shown only afterwards.
        Main.LayerSelection.AddToSelection(layers, false, false);

        if (layers.Count == 0)
        {
            MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, ResLibViewerStrings.Find_Layer,
                MessageBoxExButtons.OK, MessageBoxExIcon.Warn);
        }
    }

    private void OnSelectSubLayers(object? sender, EventArgs e)
    {
        var layers = new LayerCollection();

        // The walk includes the group itself and every nested level, but only DataLayer instances
        // are collected.
        foreach (var layer in NodeAndSubNodesRecursive)
        {
            if (layer is DataLayer)
            {
                layers.Add(layer);
            }
        }

        Main.LayerSelection.AddToSelection(layers, false, false);
    }

    private void OnAddGroupNode(object? sender, EventArgs e)
    {
        AddNewGroupLayer();
    }

    /// <summary>
    /// Returns null, leaving the tree untouched, when GetUserString returns null. Otherwise the new
    /// group is inserted at position 0 of this group through the manager.
    /// </summary>
    public GroupLayer? AddNewGroupLayer()
    {
        var groupName =
            GuiHelpers.GetUserString(ResLibViewerStrings.Group_Name, ResLibViewerStrings.Layer_Group, false);

        if (groupName == null)
        {
            return null;
        }

        var groupLayer = new GroupLayer(Main, groupName);
        Main.AddLayersToParent(this, 0, true, groupLayer);
        return groupLayer;
    }

    #endregion

    #region ILayer members

    /// <summary>
    /// Renaming, dragging and removal are all governed by IsLayerAdjustable; the root subclasses
    /// override these to false.
    /// </summary>
    public override bool IsNodeLabelEditAllowed => IsLayerAdjustable;

    public override bool IsNodeDragDropAllowed => IsLayerAdjustable;

    public override bool IsNodeRemoveAllowed => IsLayerAdjustable;

    /// <summary>
    /// A null provider means check states are ignored and every child contributes. An unchecked
    /// group yields Extent.Empty, as does a checked group with no children. Child extents are
    /// merged one by one into a running extent that starts empty.
    /// </summary>
    public override Extent GetMapExtent(ILayerCheckStateProvider? nodeStates)
    {
        if (nodeStates == null || nodeStates.IsChecked(this))
        {
            var extent = Extent.Empty;

            foreach (var baseLayer in SubNodes)
            {
                var subExtent = baseLayer.GetMapExtent(nodeStates);
                extent.Union(ref subExtent);
            }

            return extent;
        }

        return Extent.Empty;
    }

    /// <summary>
    /// A group never counts as inside the pack extent itself.
    /// </summary>
    public override bool IsInPackExtent(PackAndGoLayerSettings packAndGoLayerSettings)
    {
        return false;
    }

    /// <summary>
    /// No check-state test happens here; each child receives nodeStates and decides for itself.
    /// Children are visited last to first.
    /// </summary>
    public override void FillHeightBuffer(ILayerCheckStateProvider? nodeStates, HeightMap heightMap)
    {
        foreach (var layer in SubNodesReversed)
        {
            layer.FillHeightBuffer(nodeStates, heightMap);
        }
    }

    /// <summary>
    /// Children are drawn from last to first, so the first entry in SubNodes is painted last. The
    /// same reverse order is used by the foreground and selection passes.
    /// </summary>
    public override void DrawBgGraphics(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Rendering.Renderer renderer)
    {
        if (nodeStates.IsChecked(this))
        {
            foreach (var baseLayer in SubNodesReversed)
            {
                baseLayer.DrawBgGraphicsWrapped(nodeStates, mapInfo, renderer);
            }
        }
    }

    public override void DrawFgGraphics(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Rendering.Renderer renderer)
    {
        if (nodeStates.IsChecked(this))
        {
            foreach (var baseLayer in SubNodesReversed)
            {
                baseLayer.DrawFgGraphicsWrapped(nodeStates, mapInfo, renderer);
            }
        }
    }

    public override void PlaceLabels(ILayerCheckStateProvider? nodeStates, Rendering.LabelManager labelManager)
    {
        if (nodeStates.IsChecked(this))
        {
            // When overlaps must be prevented, children are visited in list order so earlier
            // children place their labels first. Otherwise the reverse drawing order is used.
            var layers = labelManager.PreventOverlaps ? SubNodes : SubNodesReversed;

            foreach (var baseLayer in layers)
            {
                baseLayer.PlaceLabels(nodeStates, labelManager);
            }
        }
    }

    public override void DrawSelections(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Rendering.Renderer renderer)
    {
        if (nodeStates.IsChecked(this))
        {
            foreach (var baseLayer in SubNodesReversed)
            {
                baseLayer.DrawSelections(nodeStates, mapInfo, renderer);
            }
        }
    }

    #endregion

    #region Find Features

    /// <summary>
    /// Snap collection skips the group's own check state and forwards nodeStates so that each child
    /// can filter itself; the shared list collects results from all children.
    /// </summary>
    public override void AddSnapPositions(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, double maxSnapDist, bool checkLines,
        List<SnapPosition> snapPositions)
    {
        foreach (var baseLayer in SubNodes)
        {
            baseLayer.AddSnapPositions(nodeStates, mapInfo, pos, maxSnapDist, checkLines, snapPositions);
        }
    }

    public override void AddTraceLines(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
    {
        foreach (var baseLayer in SubNodes)
        {
            baseLayer.AddTraceLines(nodeStates, mapInfo, lines);
        }
    }

    public override void AddLineSnaps(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo, bool includeSelectedLayers, SnapPositions2D snapPositions)
    {
        foreach (var baseLayer in SubNodes)
        {
            baseLayer.AddLineSnaps(nodeStates, mapInfo, includeSelectedLayers, snapPositions);
        }
    }

    /// <summary>
    /// The try/finally guarantees EndUpdate even if a child throws, keeping the manager's update
    /// bracket balanced. The return value is the sum of the counts the children return.
    /// </summary>
    public override int SelectFeatures(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DMultiPolygon polygon,
        bool add, bool removeIfSelected, GeometryRelation geometryRelation = default, string? relatePattern = null)
    {
        Main.BeginUpdate();

        try
        {
            var sumSelectedFeatures = 0;

            foreach (var l in SubNodes)
            {
                sumSelectedFeatures += l.SelectFeatures(nodeStates, mapInfo, polygon, add, removeIfSelected,
                    geometryRelation,
                    relatePattern);
            }

            return sumSelectedFeatures;
        }
        finally
        {
            Main.EndUpdate();
        }
    }

    /// <summary>
    /// Same bracket and summing as the polygon overload, with an extent as the selection area.
    /// </summary>
    public override int SelectFeatures(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Extent extent,
        bool add, bool removeIfSelected)
    {
        Main.BeginUpdate();

        try
        {
            var sumSelectedFeatures = 0;

            foreach (var l in SubNodes)
            {
                sumSelectedFeatures += l.SelectFeatures(nodeStates, mapInfo, extent, add, removeIfSelected);
            }

            return sumSelectedFeatures;
        }
        finally
        {
            Main.EndUpdate();
        }
    }

    /// <summary>
    /// Same bracket and summing as the other overloads, for a point selection with a pixel
    /// tolerance.
    /// </summary>
    public override int SelectFeatures(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos,
        int toleranceInPixels, bool add, bool removeIfSelected)
    {
        Main.BeginUpdate();

        try
        {
            var sumSelectedFeatures = 0;

            foreach (var l in SubNodes)
            {
                sumSelectedFeatures +=
                    l.SelectFeatures(nodeStates, mapInfo, pos, toleranceInPixels, add, removeIfSelected);
            }

            return sumSelectedFeatures;
        }
        finally
        {
            Main.EndUpdate();
        }
    }

    /// <summary>
    /// Sums whatever count each child's ClearFeatureSelection returns, inside the same update
    /// bracket as selection.
    /// </summary>
    public override int ClearFeatureSelection()
    {
        Main.BeginUpdate();

        try
        {
            int sumSelectedFeatures = 0;

            foreach (var l in SubNodes)
            {
                sumSelectedFeatures += l.ClearFeatureSelection();
            }

            return sumSelectedFeatures;
        }
        finally
        {
            Main.EndUpdate();
        }
    }

    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Extent extent,
        bool includeBgLayers, LayerCollection layers)
    {
        // Lookups require IsFullyChecked rather than the IsChecked used by the drawing passes, so
        // a partly checked group adds none of its children. A null provider skips the test.
        if (nodeStates == null || nodeStates.IsFullyChecked(this))
        {
            foreach (var baseLayer in SubNodes)
            {
                baseLayer.GetLayers(nodeStates, mapInfo, extent, includeBgLayers, layers);
            }
        }
    }

    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, LayerCollection layers)
    {
        if (nodeStates == null || nodeStates.IsFullyChecked(this))
        {
            foreach (var baseLayer in SubNodes)
            {
                baseLayer.GetLayers(nodeStates, mapInfo, pos, layers);
            }
        }
    }

    /// <summary>
    /// Children are tried in list order and the first non-null result wins, along with that child's
    /// featureInfo. If none matches, or the group is not fully checked, both outputs are null.
    /// </summary>
    public override BaseLayer? GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, out object? featureInfo)
    {
        if (nodeStates == null || nodeStates.IsFullyChecked(this))
        {
            foreach (var baseLayer in SubNodes)
            {
                var result = baseLayer.GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);

                if (result != null)
                {
                    return result;
                }
            }
        }

        featureInfo = null;
        return null;
    }

    #endregion

    #region TimeLine

    public override bool IsTimeLineParent => true;

    #endregion

    public override void OnSpatRefChanged()
    {
    }

    #region View3D

    /// <summary>
    /// Uses the 3D session's own LayerNodeStates rather than a provider passed in by the caller;
    /// Intersect does the same.
    /// </summary>
    public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution,
        ref bool viewDependent)
    {
        View3D.Helpers.DrawNodes.DetermineShadowMapBBox(SubNodes, Main.View3dExtension.Session.LayerNodeStates,
            ref bbox,
            ref preferredResolution, ref viewDependent);
    }

    public override void View3DStarted(View3D.View3DSession session)
    {
        View3D.Helpers.DrawNodes.View3DStarted(SubNodes, session);
    }

    public override void View3DStopped()
    {
        // The base stop handling runs before the children are stopped.
        base.View3DStopped();
        View3D.Helpers.DrawNodes.View3DStopped(SubNodes);
    }

    public override void PrepareRender(View3D.View3DSession session)
    {
        View3D.Helpers.DrawNodes.PrepareRender(SubNodes, session);
    }

    public override void LocalScalingChanged()
    {
        View3D.Helpers.DrawNodes.LocalScalingChanged(SubNodes);
    }

    public override BaseLayer? Intersect(View3D.Helpers.Rendering.ViewSettings view, in View3D.Helpers.DRay ray,
        View3D.Enums.IntersectMode isecMode,
        out View3D.Helpers.IntersectInformation ii)
    {
        return View3D.Helpers.DrawNodes.Intersect(SubNodes, Main.View3dExtension.Session.LayerNodeStates, view,
            in ray,
            isecMode, out ii);
    }

    /// <summary>
    /// Rendering of the children is delegated wholesale to the session viewer's tryRenderNodes.
    /// </summary>
    protected override void render(View3D.Helpers.Rendering.ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext? context)
    {
        Main.View3dExtension.Session.Viewer.tryRenderNodes(SubNodes, view, context);
    }

    #endregion

    System.Collections.Generic.IList<BaseLayer> View3D.Helpers.ContentLoading.IDXResourceContainerParent.SubNodes =>
        SubNodes;
}
