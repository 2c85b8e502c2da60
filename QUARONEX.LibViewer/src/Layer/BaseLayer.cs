/*
 * Defines the abstract base for every map layer in the viewer's layer tree (TOC). It combines tree
 * position, drawing, selection, 3D rendering, time-line hooks, XML export/import and undo/redo.
 * Most members are virtual no-ops or default values that concrete layers override. Tree-changing
 * actions (sort, ungroup, move, remove, rename, property edits) each push an undo operation onto
 * Main.UndoRedoManager. They then ask Main to redraw only the map phases the layer uses. Removal
 * runs through RemoveLayerInternal and re-insertion through PerformChange with a
 * LayerAddOperation, so both directions go through the same undo pipeline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.UndoRedo;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.Layer
{
    public abstract class BaseLayer : BaseNode<BaseLayer>, ICanUndoRedo, INamedProperties, IProperties,
        IRememberScrollPosition
    {
        /// <summary>
        /// Key for the scale-range category, exposed for callers that group layer properties.
        /// </summary>
        public const string CategoryKeyScaleRange = "ScaleRange";
        /// <summary>
        /// Element name written by baseExportToXml for every exported layer node.
        /// </summary>
        public const string LayerNodeName = "Layer";
        public object Tag;
        /// <summary>
        /// When set, the Draw*GraphicsWrapped methods apply this clip around the layer's background
        /// and foreground drawing. When null, drawing is not clipped.
        /// </summary>
        public IGraphicsClipExtent GraphicsClipExtent;
        /// <summary>
        /// Backing field for LocalizedLayerProperties. It is built lazily on the first read and
        /// shared by all layers.
        /// </summary>
        private static ILocalizedProperties localizedLayerProperties;

        /// <summary>
        /// Flags naming the map draw phases this layer contributes to. They are OR-ed over the
        /// subtree by GetUsedDrawPhasesRecursive, and used to limit redraws after removal or
        /// re-insertion.
        /// </summary>
        public abstract MapRefresh UsedDrawPhases { get; }
        public readonly MapViewerManager Main;
        /// <summary>
        /// Starts at -1 until a scroll position has been stored for the layer.
        /// </summary>
        public int ScrollPosition { get; set; } = -1;

        /// <summary>
        /// Exact parameter signature a layer type's static import method must have to be found by
        /// CreateImportMethod.
        /// </summary>
        private static readonly Type[] ImportLayerFromXmlParamTypes =
        {
            typeof(LayerExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger)
        };

        /// <summary>
        /// Per-type cache of import delegates. A null result is stored too, so a type without a
        /// matching method is only looked up once.
        /// </summary>
        private static readonly
            System.Collections.Concurrent.ConcurrentDictionary<Type, Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer
            >>
            cachedImportMethods =
                new System.Collections.Concurrent.ConcurrentDictionary<Type,
                    Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer>>();

        /// <summary>
        /// Creates a non-group layer.
        /// </summary>
        protected BaseLayer(MapViewerManager main, string name) : this(main, name, false)
        {
        }

        protected BaseLayer(MapViewerManager main, string name, bool isGroupLayer)
            : base(name, isGroupLayer)
        {
            // Every layer keeps the manager it belongs to. Almost all tree, undo, refresh and 3D
            // operations below go through it.
            Main = main;
        }
        /// <summary>
        /// Returns the cached delegate to the type's static ImportLayerFromXml, or null if the type
        /// declares no public method with that signature. Under concurrent first calls, GetOrAdd
        /// may run the factory more than once but keeps a single result.
        /// </summary>
        public static Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer>
            GetImportMethod(Type type)
        {
            return cachedImportMethods.GetOrAdd(type, CreateImportMethod);
        }

        private static Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer> CreateImportMethod(
            Type type)
        {
            // Looks up a public method by name with exactly the three parameter types above.
            var m = type.GetMethod("ImportLayerFromXml", ImportLayerFromXmlParamTypes);
            if (m != null)
            {
                // Binds the found method as a delegate with no target object, so only a static
                // method fits this call.
                return m.CreateDelegate<Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer>>();
            }

            return null;
        }

        /// <summary>
        /// Expands the TOC so the given layers are visible and scrolls to the first one found.
        /// Layers with no node in the tree are skipped, and null or empty input does nothing.
        /// </summary>
        public static void ScrollTOCToLayers(TreeViewAdv treeViewAdv, params BaseLayer[] layers)
        {
            if (layers == null || layers.Length == 0 || treeViewAdv == null)
                return;

            // Remembers the first layer that has a node, in argument order, as the scroll target.
            TreeNodeAdv firstNode = null;
            // Batches the expansions so the tree repaints once. EndUpdate sits in finally so the
            // tree is never left in update mode if an expand throws.
            treeViewAdv.BeginUpdate();
            try
            {
                foreach (var l in layers)
                {
                    var node = treeViewAdv.FindNodeByTag(l);
                    if (node != null)
                    {
                        if (firstNode == null)
                            firstNode = node;

                        // expand parents
                        for (TreeNodeAdv p = node.Parent; p != null; p = p.Parent)
                        {
                            p.Expand();
                        }
                    }
                }
            }
            finally
            {
                treeViewAdv.EndUpdate();
            }

            // Scrolling happens after EndUpdate, once the expanded layout is in place.
            if (firstNode != null)
                treeViewAdv.ScrollTo(firstNode);
        }

        /// <summary>
        /// Default sort key. Layers that need a position other than 0 override it.
        /// </summary>
        public virtual decimal SortIndex => 0;

        /// <summary>
        /// Menu handler: asks the user for sort options at the cursor and sorts this layer's
        /// children. An undo entry and full redraw follow only if at least one child position was
        /// recorded.
        /// </summary>
        protected void OnSort(object sender, EventArgs e)
        {
            SortLayersForm slf = new SortLayersForm() {Location = Cursor.Position, StartPosition = FormStartPosition.Manual};
            if (GuiHelpers.ShowDialogEx(slf) == DialogResult.OK)
            {
                var undoOp = new LayerDragDropOperation(Main);

                // The comparer is configured from the dialog's alphabetical, descending and
                // by-type choices.
                SortLayers(new LayerComparer(slf.Alphabetical, slf.Descending, slf.ByType), slf.Recursive, undoOp);

                if (undoOp.LayerCount > 0)
                {
                    Main.UndoRedoManager.AddUndo(undoOp);
                    Main.RefreshMaps(MapRefresh.Everything);
                }
            }
        }

        /// <summary>
        /// Reorders the children with the comparer by replacing the child list with the sorted
        /// array. Before sorting, each child's original parent and index are stored in undoOp so
        /// one undo restores the whole order. With recursive set, each group child is sorted the
        /// same way after it has been re-added.
        /// </summary>
        public virtual void SortLayers(IComparer<BaseLayer> comparer,  bool recursive, LayerDragDropOperation undoOp)
        {
            if (HasRealSubNodes)
            {
                // Copies the children first, because SubNodes is cleared and refilled below.
                BaseLayer[] children = SubNodes.ToArray();
                foreach (var child in children)
                {
                    // Positions are captured before Array.Sort, so undo gets the pre-sort indexes.
                    undoOp.Add(child, child.ParentNode, child.NodeIndex);
                }

                Array.Sort(children, comparer);
                SubNodes.Clear();
                foreach (var child in children)
                {
                    SubNodes.Add(child);
                    if (recursive && child.HasRealSubNodes)
                        child.SortLayers(comparer, true, undoOp);
                }
            }
        }

        /// <summary>
        /// Dissolves this group: its children move into the parent at the group's place, in their
        /// current order, and the group itself is then removed. Nothing happens if the group may
        /// not be removed or has no children.
        /// </summary>
        public void OnUnGroup(object sender, EventArgs e)
        {
            if (!IsNodeRemoveAllowed || !HasRealSubNodes)
                return;

            // Tree updates and undo entries are bracketed here. The matching End/Stop calls sit in
            // finally, so the bracket always closes even when a step throws and the error is only
            // logged.
            Main.BeginTreeUpdate();
            Main.UndoRedoManager.StartOperation();
            try
            {
                var undoOp = new LayerDragDropOperation(Main);

                // Records every child's current parent and index before any move, so the undo can
                // put them back into the group.
                foreach (var layer in SubNodes)
                {
                    undoOp.Add(layer, layer.ParentNode, layer.NodeIndex);
                }

                if (undoOp.LayerCount > 0)
                    Main.UndoRedoManager.AddUndo(undoOp);

                // Iterates a copy because SubNodes changes inside the loop. Each child is inserted
                // at the group's index in the parent, in front of the group. Example: parent [X,
                // G, Y] with G holding [a, b] becomes [X, a, G, Y] and then [X, a, b, G, Y],
                // before G is removed.
                foreach (var layer in SubNodes.ToList())
                {
                    SubNodes.Remove(layer);
                    ParentNode.SubNodes.Insert(NodeIndex, layer);
                }

                // The group is now empty; removing it goes through the manager like any other
                // layer removal.
                Main.RemoveLayers(this);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                Main.UndoRedoManager.StopOperation();
                Main.EndTreeUpdate();
            }
        }

        /// <summary>
        /// Draws the background with the optional clip applied. A null clip makes the using
        /// statement a no-op, and otherwise the clip is disposed after drawing.
        /// </summary>
        public void DrawBgGraphicsWrapped(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            using (GraphicsClipExtent?.ApplyClip(mapInfo, renderer))
            {
                DrawBgGraphics(nodeStates, mapInfo, renderer);
            }
        }

        /// <summary>
        /// Foreground counterpart of DrawBgGraphicsWrapped, with the same clip handling.
        /// </summary>
        public void DrawFgGraphicsWrapped(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            using (GraphicsClipExtent?.ApplyClip(mapInfo, renderer))
            {
                DrawFgGraphics(nodeStates, mapInfo, renderer);
            }
        }

        /// <summary>
        /// Null by default, meaning the layer reports no selection count.
        /// </summary>
        public virtual int? SelectionCount => null;

        /// <summary>
        ///   Imports a layer of arbitrary type from an XML document
        /// </summary>
        /// <param name="importSettings">Import settings to use</param>
        /// <param name="xmlNode">Xml node of layer</param>
        /// <param name="errorLogger"></param>
        /// <returns> The imported layer or null if import failed</returns>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            // The base class itself has no import, so it yields null. Concrete layer types provide
            // their own static method with this signature, found through GetImportMethod.
            return null;
        }

        /// <summary>
        /// Localized names for layer properties. They are loaded from the layer-properties resource
        /// manager on the first read, unless a value has already been assigned. Assigning null
        /// makes the next read reload them.
        /// </summary>
        public static ILocalizedProperties LocalizedLayerProperties
        {
            get
            {
                if (localizedLayerProperties == null)
                {
                    var localized = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedLayerProperties", true);
                    localized.LoadFromResManager(ResLayerProperties.ResourceManager);
                    localizedLayerProperties = localized;
                }

                return localizedLayerProperties;
            }
            set => localizedLayerProperties = value;
        }


        /// <summary>
        /// Full TOC path of the layer: the names of its ancestor groups, each followed by a
        /// backslash, then its own name. Example: "Roads" inside group "Transport" inside group
        /// "Base" gives "Base\Transport\Roads".
        /// </summary>
        public virtual string NameInTOC
        {
            get
            {
                var sb = new System.Text.StringBuilder();

                constructNameInToc(sb, ParentNode);
                sb.Append(Name);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Walks up recursively and appends the outermost ancestor first. It stops at null or at
        /// any of the manager's fixed group/root layers, so those never appear in the path.
        /// </summary>
        private void constructNameInToc(System.Text.StringBuilder sb, BaseLayer parent)
        {
            if (parent != null && parent != Main.LayerGroup && parent != Main.GraphicsGroup && 
                parent != Main.RootLayer  && parent != Main.HiddenRootLayer)
            {
                constructNameInToc(sb, parent.ParentNode);
                sb.Append(parent.Name);
                sb.Append('\\');
            }
        }

        /// <summary>
        /// The spatial reference of the layer, can be null
        /// </summary>
        public virtual ISpatRef SpatialReference => null;

        /// <summary>
        /// Changes the selected flag only when it differs. It then returns the redraw flags from
        /// OnLayerSelectionChanged; an unchanged state returns Nothing.
        /// </summary>
        internal MapRefresh SetSelectedInternal(bool selected)
        {
            if (isSelected != selected)
            {
                isSelected = selected;
                return OnLayerSelectionChanged();
            }

            return MapRefresh.Nothing;
        }

        /// <summary>
        /// False by default. When true, GetPropBag must return a bag, since icon or label
        /// double-clicks then open the properties and PerformChange reads it.
        /// </summary>
        public virtual bool SupportsPropBag
        {
            get { return false; }
        }

        public virtual PropBag GetPropBag()
        {
            return null;
        }

        /// <summary>
        /// Extended draw phases. By default they are the same as UsedDrawPhases.
        /// </summary>
        public virtual MapRefresh UsedDrawPhasesEx => UsedDrawPhases;

        /// <summary>
        /// OR of UsedDrawPhases over this layer and every descendant, so a group reports each phase
        /// any child needs.
        /// </summary>
        public MapRefresh GetUsedDrawPhasesRecursive()
        {
            var res = UsedDrawPhases;
            if (!IsLeaf)
                foreach (var child in SubNodes)
                {
                    res |= child.GetUsedDrawPhasesRecursive();
                }

            return res;
        }

        /// <summary>
        /// Same recursion as GetUsedDrawPhasesRecursive, but over UsedDrawPhasesEx.
        /// </summary>
        public MapRefresh GetUsedDrawPhasesExRecursive()
        {
            var res = UsedDrawPhasesEx;
            if (!IsLeaf)
                foreach (var child in SubNodes)
                {
                    res |= child.GetUsedDrawPhasesExRecursive();
                }

            return res;
        }


        public virtual bool CanDraw3D => false;

        public virtual bool IsIn3DExtent => false;

        /// <summary>
        /// Stored setting. It is read by IsLayerAdjustable, written by XML import and exported
        /// through getSavedLayerAdjustable.
        /// </summary>
        public LayerAdjustable LayerAdjustable { get; set; }

        /// <summary>
        /// Gets if layer is adjustable, may depend on additional factors
        /// </summary>
        public bool IsLayerAdjustable =>
            LayerAdjustable == LayerAdjustable.Adjustable || !(LayerAdjustable != LayerAdjustable.AdjustableWithPermission || !Main.AppConfig.IsExtensionEnabled("AddData"));


        /// <summary>
        /// Hook called by SetSelectedInternal after the flag changes. It returns which map phases
        /// need a redraw.
        /// </summary>
        protected virtual MapRefresh OnLayerSelectionChanged()
        {
            return MapRefresh.Nothing;
        }


        /// <summary>
        /// Builds this layer's context menu and shows it at pos. Before showing, the item list is
        /// tidied: a leading separator and the second of two adjacent separators are removed, then
        /// a trailing one. Example: [Sep, A, Sep, Sep, B, Sep] becomes [A, Sep, B]. An empty result
        /// is disposed instead of shown, and any error is logged rather than thrown.
        /// </summary>
        public void ShowContextMenu(IMapControl mapControl, Control control, Point pos)
        {
            try
            {
                LargeIconContextMenuStrip menu = createContextMenu(mapControl);
                if (menu != null)
                {
                    // Starting as true makes a separator at index 0 be dropped.
                    bool hadSeparator = true;
                    for (int i = 0; i < menu.Items.Count; i++)
                    {
                        if (menu.Items[i] is ToolStripSeparator)
                        {
                            if (hadSeparator)
                            {
                                menu.Items.RemoveAt(i);
                                // Steps back because RemoveAt shifted the next item into slot i.
                                i--;
                                hadSeparator = false;
                            }
                            else
                                hadSeparator = true;
                        }
                        else
                        {
                            hadSeparator = false;
                        }
                    }

                    if (menu.Items.Count > 0 && menu.Items[menu.Items.Count - 1] is ToolStripSeparator)
                    {
                        menu.Items.RemoveAt(menu.Items.Count - 1);
                    }

                    if (menu.Items.Count > 0)
                    {
                        // The menu is handed over to be disposed when it closes, since nothing
                        // else keeps a reference to it.
                        GuiHelpers.DisposeContextMenuWhenClosed(menu);
                        menu.Show(control, pos);
                    }
                    else
                    {
                        menu.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Override point for layer-specific menus. The default is the zoom/remove/move menu.
        /// </summary>
        protected virtual LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            return createDefaultContextMenu(mapControl);
        }

        /// <summary>
        /// Adds zoom items, then Remove if allowed, then Move to top/bottom if the node may be
        /// dragged freely. A separator is put before a block only when earlier items exist, so the
        /// menu never starts with one.
        /// </summary>
        protected LargeIconContextMenuStrip createDefaultContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip menu = new LargeIconContextMenuStrip();

            createZoomToContextMenuItems(menu, mapControl);
            if (IsNodeRemoveAllowed)
            {
                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());

                menu.Items.Add(ResLibViewerStrings.Remove, ResLibViewerImages.layer_delete, OnRemoveLayerRequest);
            }

            if (IsNodeDragDropAllowed && !IsNodeDragDropAllowedOnlyWithinParent)
            {
                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());

                menu.Items.Add(ResLibViewerStrings.MoveToTop, ResLibViewerImages.Up, OnMoveToTop);
                menu.Items.Add(ResLibViewerStrings.MoveToBottom, ResLibViewerImages.Down, OnMoveToBottom);
            }

            return menu;
        }

        protected virtual void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip,
            IMapControl mapControl)
        {
            // Zoom is offered only for a layer with a non-empty extent. In the 3D viewer control
            // it also requires the layer to lie in the 3D extent.
            if (!GetMapExtent().isEmpty)
            {
                if (!(mapControl is View3D.Controls.ViewerControl) || IsIn3DExtent)
                    contextMenuStrip.Items.Add(ResLibViewerStrings.Zoom_To_Layer, ResLibViewerImages.zoom_layer,
                        (s, e) =>
                        {
                            // The handler captures mapControl and refocuses it after zooming.
                            Main.ZoomTo(this, mapControl);
                            mapControl.Focus();
                        });
            }
        }

        /// <summary>
        /// Moves the layer to the first or last place of its top-level group: GraphicsGroup for
        /// graphics layers, LayerGroup for all others. A nested layer is taken out of its group by
        /// this move. The old parent and index are recorded for undo before the node is detached.
        /// </summary>
        public void MoveInToc(bool top)
        {
            BaseLayer parent = Main.LayerGroup;
            if (this is BaseGraphicsLayer)
                parent = Main.GraphicsGroup;

            var undoOp = new LayerDragDropOperation(Main);
            undoOp.Add(this, ParentNode, NodeIndex);
            Main.UndoRedoManager.AddUndo(undoOp);
            RemoveFromParent();
            if (top)
                parent.SubNodes.Insert(0, this);
            else
                parent.SubNodes.Add(this);

            Main.RefreshMaps(MapRefresh.Everything);
        }

        private void OnMoveToTop(object sender, EventArgs e)
        {
            MoveInToc(true);
        }

        private void OnMoveToBottom(object sender, EventArgs e)
        {
            MoveInToc(false);
        }

        /// <summary>
        /// Removes the layer after a Yes answer to the warning box. Both removal permission and
        /// confirmation are required.
        /// </summary>
        public virtual void OnRemoveLayerRequest(object sender, EventArgs args)
        {
            if (IsNodeRemoveAllowed &&
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Remove_Layer_, Name), Name, MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.Yes)
            {
                Main.RemoveLayers(this);
            }
        }

        public virtual bool UseCheckBox
        {
            get { return true; }
        }

        public virtual bool UseCentralCheckState
        {
            get { return false; }
        }

        public virtual bool IsMutualExclusiveGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Throws unless overridden. Only layers that override it can report or take a central
        /// check state.
        /// </summary>
        public virtual CheckState CentralCheckState
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Renames through the base. A redraw of selection and foreground follows only when the
        /// rename succeeded and the layer is currently in the TOC.
        /// </summary>
        public override bool SetName(string newName)
        {
            bool res = base.SetName(newName);
            if (res && IsCurrentlyInToc)
                Main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground);

            return res;
        }

        /// <summary>
        ///   Used in plugins to store Guid for "FindLayer" feature to find a layer across different projects (in Layer.Name equal names are not unique)
        /// </summary>
        private Cached<Guid> layerGuid;

        /// <summary>
        /// Creates a GUID on the first call and returns the same one afterwards. It is only
        /// exported once it exists.
        /// </summary>
        public Guid GetOrCreateGuid()
        {
            if (layerGuid == null)
                layerGuid = Guid.NewGuid();

            return layerGuid.Value;
        }

        /// <summary>
        /// Lets callers share or restore the cached GUID holder directly. Passing null makes the
        /// next GetOrCreateGuid create a new one.
        /// </summary>
        public void SetCachedGuid(Cached<Guid> cached)
        {
            layerGuid = cached;
        }

        public Cached<Guid> GetCachedGuid()
        {
            return layerGuid;
        }

        /// <summary>
        /// Sealed, so every layer exports through the project's layer-and-sublayers routine. The
        /// spatial references are set to null here; the counter passed by ref starts at 0 for this
        /// export.
        /// </summary>
        public sealed override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            int count = 0;

            return BaseProject.ExportLayerAndSubLayers(new LayerExportImportSettings(Main, exportSettings, false)
            {
                DefaultSpatRef = null,
                TargetSpatRef = null
            }, this, XmlDoc, null, ref count);
        }

        /// <summary>
        /// Per-layer XML writer used by the project export. By default it writes only the common
        /// attributes from baseExportToXml.
        /// </summary>
        public virtual XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc,
            int layerID = -1)
        {
            return baseExportToXml(exportSettings, XmlDoc, layerID);
        }


        /// <summary>
        /// True when there is no pack extent, when the pack extent contains the fixed test point
        /// below, or when the layer has an empty extent. Otherwise true only if the pack extent and
        /// the layer extent intersect.
        /// </summary>
        public virtual bool IsInPackExtent(PackAndGoLayerSettings packAndGoLayerSettings)
        {
            if (!packAndGoLayerSettings.Extent.HasValue ||
                packAndGoLayerSettings.Extent.Value.isPointInside(new DVector2(0.5 * Int32.MaxValue,
                    -0.5 * UInt32.MaxValue)))
                return true;

            Extent mapExtent = GetMapExtent();
            if (mapExtent.isEmpty)
                return true;

            {
                Extent packAndGoExtent = packAndGoLayerSettings.Extent.Value;
                return Extent.Intersects(ref packAndGoExtent, ref mapExtent);
            }
        }

        /// <summary>
        /// Bytes this layer adds to a pack; 0 unless overridden.
        /// </summary>
        public virtual long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings,
            UniqueList<string> packedFiles)
        {
            return 0;
        }

        public virtual PackCapabilities PackCapabilities =>
            PackCapabilities.GetDefaultPackCapabilities(this, false);
        
        public event EventHandler ExportingXmlEvent;

        /// <summary>
        /// Creates the Layer element with the common attributes: name, ID, optional GUID, type,
        /// selection and adjustability. ExportingXmlEvent is raised before any attribute is
        /// written. Overrides add their own content to the returned node.
        /// </summary>
        protected XmlNode baseExportToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID)
        {
            ExportingXmlEvent?.Invoke(this, EventArgs.Empty);

            XmlNode node = XmlDoc.CreateElement(LayerNodeName);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Name", Name);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "LayerID", layerID);

            // The GUID is written only if one was created or set, in "D" format, which matches the
            // ParseExact used on import.
            if (layerGuid != null)
                XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "LayerGUID",
                    layerGuid.Value.ToString("D"));

            // For pack-and-go exports the type name comes from GetPackAndGoType, which layers can
            // override to save as a different type.
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Type",
                XmlHelper.GetTypeString(exportSettings is PackAndGoSettings set
                    ? GetPackAndGoType(set)
                    : GetType()));
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "IsSelected", IsSelected);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Adjustable", 
                getSavedLayerAdjustable(exportSettings));

            return node;
        }

        /// <summary>
        /// In pack-and-go exports with a proper map scale, the saved value follows the pack
        /// setting: NotAdjustable if the pack forbids adjusting, else AdjustableWithPermission. All
        /// other exports keep the layer's own value.
        /// </summary>
        protected virtual LayerAdjustable getSavedLayerAdjustable(LayerExportImportSettings exportSettings)
        {
            if (!(exportSettings is PackAndGoSettings set) || !Main.HasProperMapScale)
            {
                return LayerAdjustable;
            }
            return set.LayerNotAdjustable ? LayerAdjustable.NotAdjustable : LayerAdjustable.AdjustableWithPermission;
        }

        public virtual Type GetPackAndGoType(PackAndGoSettings exportImportSettings)
        {
            return GetType();
        }

        /// <summary>
        ///   Imports a layer fromXML defined layer properties
        /// </summary>
        /// <param name="importSettings">Import settings to use</param>
        /// <param name="xmlNode">Xml node of layer</param>
        /// <param name="errorLogger"></param>
        public virtual void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            baseImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
        }

        /// <summary>
        /// Reads the common layer attributes back. GUID and Adjustable are applied only when the
        /// settings do not say this might be a different layer. Missing attributes leave the
        /// current values as they are. A GUID string not in "D" format makes ParseExact throw.
        /// </summary>
        protected void baseImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            if (!importSettings.MightBeDifferentLayer)
            {
                string guid = null;
                if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "LayerGUID", ref guid, errorLogger))
                {
                    layerGuid = Guid.ParseExact(guid, "D");
                }

                LayerAdjustable adjustable = LayerAdjustable.Adjustable;
                if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Adjustable", ref adjustable,
                    errorLogger))
                {
                    LayerAdjustable = adjustable;
                }
            }

            // 3D check and expanded states are restored only while the 3D extension exists and a
            // Settings3D child is present. Raster layers skip the expanded state.
            if (Main.View3dExtension != null)
            {
                
                XmlNode settingsNode = xmlNode.SelectSingleNode("Settings3D");
                if(settingsNode != null)
                {
                    bool checkState = false;
                    if (XmlHelper.importOptionalAttribute(importSettings, settingsNode, "Checked", ref checkState))
                        Main.View3dExtension.Layer3DNodeStates.SetChecked(this, checkState);
                    if (!(this is RasterLayer))
                    {
                        bool isExpanded = false;
                        if (XmlHelper.importOptionalAttribute(importSettings, settingsNode, "Expanded", ref isExpanded))
                            Main.View3dExtension.Layer3DNodeStates.SetExpanded(this, isExpanded);
                    }

                }

            }
        }

        public event EventHandler LayerRemovingEvent;

        /// <summary>
        /// Tears the layer down in a fixed order. It raises LayerRemovingEvent, frees resources,
        /// invalidates 3D bounds and shadows, and detaches it from the tree and the selection. It
        /// then drops node states, and, when removal cannot be undone, purges its undo history.
        /// </summary>
        public virtual void RemoveLayerInternal()
        {
            LayerRemovingEvent?.Invoke(this, EventArgs.Empty);

            tryDisposeResources();
            View3DSession session = Main.View3dExtension?.Session;
            if (session != null)
            {
                session.Transform.InvalidateWorldBBox();
                session.InvalidateShadowMapsAndViewsheds();
            }

            if (ParentNode != null)
            {
                // Redraw flags are collected while the layer is still in the tree, since the
                // check-state test needs its position. DelayedDrawing is the base value that alone
                // triggers no refresh.
                MapRefresh undo = MapRefresh.DelayedDrawing;
                if (Main.CombinedLayerCheckStates.IsFullyChecked(this))
                    undo |= UsedDrawPhases;

                if (AffectsHeightBuffer)
                    undo |= MapRefresh.HeightBuffer;

                // Clearing selection may add flags from OnLayerSelectionChanged.
                undo |= SetSelectedInternal(false);

                RemoveFromParent();
                if (Main.LayerSelection.SelectedLayers.Remove(this))
                {
                    Main.LayerSelectionChanged();
                }

                // Refreshes only if some phase beyond DelayedDrawing was added.
                if (undo != MapRefresh.DelayedDrawing)
                    Main.RefreshMaps(undo);
            }

            Main.RemoveLayerNodeStates(this);

            if (!RemoveLayerCanBeUndone && LayerCanHaveUndoRedo)
                Main.UndoRedoManager.RemoveUndoRedoFor(this);
        }

        /// <summary>
        /// On entering the tree the spatial reference is re-evaluated before the base handling.
        /// With a running 3D session the layer is then started in 3D, bounds and shadows are
        /// invalidated, and resource containers trigger a streaming request.
        /// </summary>
        protected override void OnAddingToTree()
        {
            OnSpatRefChanged();
            base.OnAddingToTree();
            View3DSession session = Main.View3dExtension?.Session;
            if (session != null)
            {
                View3DStarted(session);
                session.Transform.InvalidateWorldBBox();
                session.InvalidateShadowMapsAndViewsheds();

                if (this is IDXResourceContainer)
                    session.Streaming.RequestResources();
            }
        }

        /// <summary>
        /// Extent without a check-state provider, passing null to the overridable overload.
        /// </summary>
        public Extent GetMapExtent()
        {
            return GetMapExtent(null);
        }

        public virtual bool AffectsHeightBuffer => false;
        /// <summary>
        /// Fills the height map. It only matters for layers whose AffectsHeightBuffer is true,
        /// which also adds a HeightBuffer refresh on removal and re-insertion.
        /// </summary>
        public virtual void FillHeightBuffer(ILayerCheckStateProvider nodeStates, HeightMap heightMap)
        {
        }

        public abstract void OnSpatRefChanged();

        public abstract Extent GetMapExtent(ILayerCheckStateProvider nodeStates);

        public virtual void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
        }

        public virtual void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
        }

        public virtual void PlaceLabels(ILayerCheckStateProvider nodeStates, LabelManager labelManager)
        {
        }

        public virtual void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
        }

        /// <summary>
        ///   Selects features within polygon or disselects all features in case of polygon == null
        /// </summary>
        public virtual int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            DMultiPolygon polygon, bool add, bool removeIfSelected,
            GeometryRelation geometryRelation = GeometryRelation.Intersects, string relatePattern = null)
        {
            return 0;
        }

        /// <summary>
        ///   Selects features within extent or disselects all features in case of extent been empty
        /// </summary>
        public virtual int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent,
            bool add, bool removeIfSelected)
        {
            return 0;
        }

        /// <summary>
        ///   Selects features by spatial intersection
        /// </summary>
        public virtual int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos,
            int toleranceInPixels, bool add, bool removeIfSelected)
        {
            return 0;
        }

        public virtual int ClearFeatureSelection()
        {
            return 0;
        }


        public virtual void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            DVector2 pos, double maxSnapDist,
            bool checkLines, List<SnapPosition> snapPositions)
        {
        }

        public virtual void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
        {
        }

        public virtual void AddLineSnaps(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, bool includeSelectedLayers, SnapPositions2D snapPositions)
        {
        }

        /// <summary>
        /// Default info geometry is the layer's map extent as an envelope in the manager's spatial
        /// reference.
        /// </summary>
        public virtual DGeometry GetInfoGeometry()
        {
            return DEnvelope.Create(GetMapExtent(), Main.SpatialReference);
        }

        public virtual void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent,
            bool includeBgLayers, LayerCollection layers)
        {
        }

        public virtual void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
        }


        public virtual BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos,
            out object featureInfo)
        {
            featureInfo = null;
            return null;
        }

        public virtual bool IsTimeLineParent => false;

        /// <summary>
        /// Default time-line handling just forwards to every child, so groups pass time stamps
        /// through to their layers. The same holds for the next three methods.
        /// </summary>
        public virtual void ApplyTimeLineStatus(IMapControl mapControl, DateTime timeStamp, bool incremental)
        {
            if (SubNodes != null)
                foreach (var child in SubNodes)
                {
                    child.ApplyTimeLineStatus(mapControl, timeStamp, incremental);
                }
        }

        public virtual void ResetTimeLineStatus(IMapControl mapControl)
        {
            if (SubNodes != null)
                foreach (var child in SubNodes)
                {
                    child.ResetTimeLineStatus(mapControl);
                }
        }

        public virtual void CollectTimeLineTimes(UniqueList<DateTime> timeStamps)
        {
            if (SubNodes != null)
                foreach (var child in SubNodes)
                {
                    child.CollectTimeLineTimes(timeStamps);
                }
        }

        public virtual void CollectTimeLineValues(DateTime timeStamp, DVector2 mapPos,
            List<(BaseLayer layer, double value)> values)
        {
            if (SubNodes != null)
                foreach (var child in SubNodes)
                {
                    child.CollectTimeLineValues(timeStamp, mapPos, values);
                }
        }

        /// <summary>
        /// Base layers accept no dropped nodes; groups override this.
        /// </summary>
        public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
        {
            return false;
        }

        /// <summary>
        /// Alt-click on the label zooms to the layer, then refocuses the given control.
        /// </summary>
        public virtual void OnNodeLabelAltClick(IMapControl mapControl)
        {
            Main.ZoomTo(this, null);
            mapControl.Focus();
        }

        public virtual void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            if (SupportsPropBag) Main.ShowLayerProperties(this);
        }

        public virtual void OnNodeLabelDoubleClick(IMapControl mapControl)
        {
            if (SupportsPropBag) Main.ShowLayerProperties(this);
        }


        /// <summary>
        /// Ignores null or empty labels and labels on non-editable nodes. The old name is pushed as
        /// an undo before the rename.
        /// </summary>
        public override void OnNodeAfterLabelEdit(string newLabel)
        {
            if (IsNodeLabelEditAllowed && !string.IsNullOrEmpty(newLabel))
            {
                Main.UndoRedoManager.AddUndo(new NameChangeOperation(this, Name));
                SetName(newLabel);
            }
        }

        public virtual void OnNodeExpanded()
        {
        }

        public virtual void OnNodeCollapsed()
        {
        }

        /// <summary>
        /// Whether the layer is written into the project. Toggled at run time through the two
        /// methods below.
        /// </summary>
        private bool saveToProject = true;

        public virtual bool SaveToProject => saveToProject;

        public void DisableSaveToProject()
        {
            saveToProject = false;
        }

        public void EnableSaveToProject()
        {
            saveToProject = true;
        }

        public virtual bool RemoveLayerCanBeUndone => true;
        public virtual bool AddLayerCanBeUndone => true;
        public virtual bool LayerCanHaveUndoRedo => true;
        public virtual bool LayerIsFindable => true;

        /// <summary>
        /// Applies an undo/redo operation. Each handled case first pushes its inverse onto the undo
        /// manager, so the step can be reversed again. It returns true for the name, property,
        /// remove and add operations it knows, false otherwise.
        /// </summary>
        public virtual bool PerformChange(IUndoRedoOperation operation)
        {
            Main.ShowMessage(ToString() + @": " + operation, 2000);
            if (operation is NameChangeOperation nameOp)
            {
                Main.UndoRedoManager.AddUndo(new NameChangeOperation(this, Name));
                SetName(nameOp.Name);
                return true;
            }

            // If the bag has no property with that name, nothing is changed, but the call still
            // counts as handled.
            if (operation is PropertyChangeOperation propOp)
            {
                PropBag propBag = GetPropBag();
                PropBag.APropSpec propSpec = propBag.getSpecIfAvailable(propOp.PropertyName);
                if (propSpec != null)
                {
                    // With CreateRedo, the current value is captured before the new value is set.
                    if (propOp.CreateRedo)
                        Main.UndoRedoManager.AddUndo(CreatePropertyChangeUndo(propSpec));

                    propSpec.Value = propOp.PropertyValue;
                    PropValueEdited(propSpec);
                    propBag.OnPropBagChanged();
                }

                return true;
            }

            if (operation is LayerRemoveOperation)
            {
                // A LayerAddOperation holding the current parent and index is recorded before
                // removal, while those are still valid.
                if (RemoveLayerCanBeUndone)
                    Main.UndoRedoManager.AddUndo(new LayerAddOperation(this, ParentNode, NodeIndex));

                RemoveLayerInternal();
                return true;
            }

            // Re-inserts the layer at its recorded parent and index. Saved check and expanded
            // states are restored only for initialized map controls, and 3D texture state is
            // restored when the extension exists.
            if (operation is LayerAddOperation layerAdd)
            {
                layerAdd.Parent.SubNodes.Insert(layerAdd.Index, this);
                if (layerAdd.LayerNodeStates != null)
                {
                     foreach (var state in layerAdd.LayerNodeStates)
                    {
                        if(state.MapControl.IsInitialized)
                        {
                            state.MapControl.LayerNodeStates.SetCheckState(this, state.CheckState);
                            state.MapControl.SetExpanded(this, state.Expanded);
                        }
                    }

                    var view3d = Main.View3dExtension;
                    if (view3d != null)
                    {
                        view3d.LayerTextureStates.SetCheckState(this, layerAdd.TextureCheckState);

                        var session = view3d.Session;
                        if (session != null)
                        {
                            session.DemMosaic.SetCheckDemLayers(false);
                            session.DemMosaic.SetCheckTextureLayers(false);
                        }
                    }
                   
                }


                // Same redraw-flag collection as in RemoveLayerInternal, now after insertion.
                MapRefresh undo = MapRefresh.DelayedDrawing;
                if (Main.CombinedLayerCheckStates.IsFullyChecked(this))
                    undo |= UsedDrawPhases;

                if (AffectsHeightBuffer)
                    undo |= MapRefresh.HeightBuffer;

                if (undo != MapRefresh.DelayedDrawing)
                    Main.RefreshMaps(undo);

                // The inverse of an add is a remove of this layer.
                Main.UndoRedoManager.AddUndo(LayerRemoveOperation.CreateLayerRemoveOperation(this));
                return true;
            }


            return false;
        }

        public virtual void PropValueEdited(PropBag.APropSpec propSpec)
        {
        }

        /// <summary>
        /// Called before a property edit, to record the value that is about to be replaced.
        /// Overrides of CreatePropertyChangeUndo may return null to skip it.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
            var undo = CreatePropertyChangeUndo(propSpec);
            if (undo != null)
                Main.UndoRedoManager.AddUndo(undo);
        }

        /// <summary>
        /// Captures the property's current value, so undoing restores what it held when this was
        /// called.
        /// </summary>
        protected virtual IUndoRedoOperation CreatePropertyChangeUndo(PropBag.APropSpec propSpec)
        {
            return new PropertyChangeOperation(this, propSpec.Name, propSpec.DisplayName, propSpec.Value, true);
        }

        /// <summary>
        /// Shows text that starts with &lt;html, &lt;body or &lt;table (any case) in a browser
        /// form, after replacing the [StartupFolder] placeholder. All other text, including null,
        /// goes into a read-only multi-line text form.
        /// </summary>
        protected void ShowLayerInfo(string layerInfo, string title, string propertyName)
        {
            if (layerInfo != null && (layerInfo.StartsWith("<html", StringComparison.InvariantCultureIgnoreCase) ||
                                      layerInfo.StartsWith("<body", StringComparison.InvariantCultureIgnoreCase) ||
                                      layerInfo.StartsWith("<table", StringComparison.InvariantCultureIgnoreCase)))
            {
                string completeInfo = layerInfo.Replace("[StartupFolder]", SpecialFolders.StartupFolderPath);
                GuiHelpers.ShowOnTopOf(new BrowserForm(title, completeInfo), Main.Form);
            }
            else
            {
                GuiHelpers.ShowOnTopOf(new GetMultiLineStringForm(title, propertyName + ":", layerInfo, true, false), Main.Form);
            }
        }

        /// <summary>
        /// Adds all descendants depth-first, each child after its own descendants. Example: a child
        /// group G holding layer a gives a, then G. The layer itself is not added.
        /// </summary>
        public virtual void AddDependingLayers(UniqueList<BaseLayer> layers)
        {
            if (!IsLeaf)
                foreach (var child in SubNodes)
                {
                    child.AddDependingLayers(layers);
                    layers.Add(child);
                }
        }


        /// <summary>
        /// Passes extension state changes down to every descendant.
        /// </summary>
        public virtual void ExtensionStatesChanged()
        {
            if (!IsLeaf)
                foreach (var child in SubNodes)
                {
                    child.ExtensionStatesChanged();
                }
        }

        /// <summary>
        /// Logs a drawing failure as a warning and shows it briefly with the layer name.
        /// </summary>
        protected void OnDrawException(Exception exc)
        {
            GlobalLog.LogWarning(exc);
            Main.ShowMessage(Name + @": " + exc.Message, 1000);
        }

        public virtual bool IsSendable => false;

        public virtual DBoundingBox WorldBBox => DBoundingBox.Empty;

        /// <summary>
        ///   The bbox to be used for zoom to in View3D
        /// </summary>
        public virtual DBoundingBox ZoomToBBox => WorldBBox;

        public virtual bool HasAnimator => false;

        public virtual IAnimator GetAnimator(bool forVideoCreation)
        {
            return null;
        }

        /// <summary>
        /// Helper for Intersect overrides: sets the out info to no intersection and returns null in
        /// one statement.
        /// </summary>
        public static BaseLayer NoIntersection(out IntersectInformation ii)
        {
            ii = IntersectInformation.NoIntersection;
            return null;
        }

        /// <returns>
        ///   The intersected layer or null if there was no interesection, in case of mutliple
        ///   layers having the same bounding box as intersection target the topmost layer will
        ///   be returned
        /// </returns>
        public virtual BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode,
            out IntersectInformation closestii)
        {
            closestii = IntersectInformation.NoIntersection;
            return null;
        }

        /// <summary>
        /// Rendered in 3D only if the layer can draw in 3D, lies in the 3D extent and isRendered
        /// accepts the check state.
        /// </summary>
        public bool IsRendered(bool isChecked)
        {
            return CanDraw3D && IsIn3DExtent && isRendered(isChecked);
        }

        /// <summary>
        /// A null provider counts as checked. Otherwise the layer itself must be checked and its
        /// parent, if any, fully checked.
        /// </summary>
        public bool IsRendered(ILayerCheckStateProvider layerCheckStateProvider)
        {
            if (layerCheckStateProvider == null)
                return IsRendered(true);

            return IsRendered(layerCheckStateProvider.IsChecked(this)) &&
                   (ParentNode == null || layerCheckStateProvider.IsFullyChecked(ParentNode));
        }

        protected virtual bool isRendered(bool isChecked)
        {
            return isChecked;
        }

        /// <summary>
        /// Renders, and on any exception unchecks the layer in the 3D viewer and logs it, instead
        /// of letting the error propagate.
        /// </summary>
        public void tryRenderLayer(ViewSettings view, ID3D11DeviceContext context)
        {
            try
            {
                render(view, context);
            }
            catch (Exception ex)
            {
                Main.View3dExtension.Session.Viewer.SetChecked(this, false);
                GlobalLog.LogError(ex, "Could not render " + Name);
            }
        }

        protected virtual void render(ViewSettings view, ID3D11DeviceContext context)
        {
        }

        public virtual void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution,
            ref bool viewDependent)
        {
        }

        public virtual void View3DStarted(View3DSession session)
        {
        }

        /// <summary>
        /// Stopping 3D frees the layer's resources through the guarded dispose.
        /// </summary>
        public virtual void View3DStopped()
        {
            tryDisposeResources();
        }

        public virtual void PrepareRender(View3DSession session)
        {
        }

        /// <summary>
        ///   Called after some scaling settings have changed
        /// </summary>
        public virtual void LocalScalingChanged()
        {
        }

        /// <summary>
        /// Runs disposeResources and logs instead of throwing. It is used both on removal and when
        /// 3D stops.
        /// </summary>
        public void tryDisposeResources()
        {
            try
            {
                disposeResources();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not dispose resources for " + Name);
            }
        }

        protected virtual void disposeResources()
        {
        }

        /// <summary>
        /// The wrapper tree of the layers below <paramref name="hiddenRootToWrap" /> that the
        /// classifier admits, for the layer selection trees of the forms.
        /// </summary>
        public static QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.RootWrappedObjectNode getWrappedLayersRoot(BaseLayer hiddenRootToWrap,
            QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier classifier,
            Func<BaseLayer, QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.IIconDrawer> createIconDrawer = null)
        {
            // Builds the wrapper tree through the generic node wrapper. createIconDrawer is
            // optional and may be null.
            return QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(hiddenRootToWrap, classifier, createIconDrawer);
        }

        /// <summary>
        /// The wrapper tree of the layers below this one that the classifier admits.
        /// </summary>
        public QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.RootWrappedObjectNode getWrappedLayersRoot(
            QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier classifier,
            Func<BaseLayer, QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.IIconDrawer> createIconDrawer = null)
        {
            // Instance form using this layer as the root to wrap.
            return getWrappedLayersRoot(this, classifier, createIconDrawer);
        }
    }
}
