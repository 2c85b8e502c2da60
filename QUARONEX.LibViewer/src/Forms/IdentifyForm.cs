/*
 * Shows the results of an identify operation on the map. Fill takes per-layer hits and a clicked
 * position, writes the coordinate to the status label, and builds a tree with one group node per
 * layer. Under each layer it adds one node per feature row, property-bag object or WMS info
 * string. Selecting nodes sends their property bags to the property grid through PropBagManager,
 * or loads a WMS page in the browser, and gathers their geometries into ShapeElement so the map
 * draws them highlighted. The selection handlers enumerate the SimpleSelectionManager that Fill
 * creates, so Fill must run first.
 */
namespace QUARONEX.LibViewer.Forms
{
    using QUARONEX.LibGo;
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Drawing.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.WinForms.Helpers;
    using QUARONEX.LibGo.WinForms.TreeViewAdv;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
    using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
    using QUARONEX.LibGo.Xml;
    using QUARONEX.LibViewer.GraphicElements;
    using QUARONEX.LibViewer.Helpers;
    using QUARONEX.LibViewer.Layer;
    using QUARONEX.LibViewer.MapTools;
    using QUARONEX.LibViewer.Rendering;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Represents a form that displays information about features or layers identified.
    /// </summary>
    public class IdentifyForm : UserControl
    {
        private IContainer components;
        private NodeStateIcon _nodeStateIcon;
        private NodeTextBox _nodeTextBox;
        internal SplitContainer splitContainer1;
        /// <summary>
        /// Viewer manager that supplies viewing settings, the map graphics list, the lock used
        /// while reading layer data, map refreshes and zooming.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Feeds property bags into propertyGrid1; Fill clears it and the selection handler loads
        /// the combined bags of the selected nodes.
        /// </summary>
        private readonly PropBagManager manager;
        private PropertyGrid propertyGrid1;
        private TreeViewAdv treeViewAdv;
        private WebBrowser webBrowser1;
        private Button button_ShowDetails;
        private SplitContainer splitContainer2;
        /// <summary>
        /// Replaced on every Fill together with the tree's root, so the handlers always enumerate
        /// the selection of the tree currently shown.
        /// </summary>
        private SimpleSelectionManager selectionManager;
        /// <summary>
        /// Holds the formatted position text written by Fill; a mouse-up on it offers to copy that
        /// text to the clipboard.
        /// </summary>
        internal ToolStripStatusLabel toolStripStatusLabelXY;
        private StatusStrip statusStrip1;

        /// <summary>Gets the shape element.</summary>
        public ShapeElement ShapeElement { get; }
        /// <summary>Gets the highlight symbology.</summary>
        public SymbologyResourceCache HighlightSymbology { get; }
        /// <summary>Gets the main split container.</summary>
        public SplitContainer SplitContainer { get { return this.splitContainer1; } }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="main">The corresponding main form.</param>
        public IdentifyForm(MapViewerManager main)
        {
            this.main = main;
            this.InitializeComponent();
            // Applied after InitializeComponent so that the designer-created child controls
            // already exist when scaling is adjusted.
            GuiHelpers.FixDpiScalingIssues(this);

            this.HighlightSymbology = new SymbologyResourceCache();
            // Copies the viewer's highlight settings into this form's own SymbologyResourceCache,
            // which ShapeElement then draws with.
            this.main.ViewingSettings.HighlightSymbology.CopyValuesTo(this.HighlightSymbology);
            // The highlight element starts with no geometry; Fill clears it and the selection
            // handler assigns the collected geometries.
            this.ShapeElement = new ShapeElement("Highlight Symbol", null, this.HighlightSymbology);

            this.manager = new PropBagManager(this.propertyGrid1);
            // Multi-selection is limited to nodes that share a parent, so a selection holds
            // several features of one layer or several layers, never a mix of the two levels.
            this.treeViewAdv.SelectionMode = TreeSelectionMode.MultiSameParent;
            this.treeViewAdv.SelectionChanged += this.treeViewAdv_SelectionChanged;
            this.treeViewAdv.NodeMouseDoubleClick += this.treeViewAdv_NodeMouseDoubleClick;
            // Hooked to MouseUp rather than Click, so a release of any mouse button opens the copy
            // menu.
            this.toolStripStatusLabelXY.MouseUp += this.toolStripStatusLabelXY_Click;

            HelpTopicProvider.ActiveHelp.InitHelpRequested(this);
        }

        /// <summary>
        /// Fills the specified layer features.
        /// </summary>
        /// <param name="layerFeatures">The layer features.</param>
        public void Fill(LayerCollection layerFeatures, DPoint position, string distanceString = null)
        {
            // Loading null empties the property grid so stale attributes from the previous
            // identify are not shown while the tree is rebuilt.
            this.manager.LoadProperties(null, null);

            // Detaches the old tree before the new nodes are built.
            this.treeViewAdv.SetHiddenRootNode(null, null, null);
            if (position != null)
            {
                this.toolStripStatusLabelXY.Text = MiscViewerHelpers.GetCoordinateString(position, this.main.ViewingSettings.CoordinateDisplayFormat, this.main.ViewingSettings.CustomSpatRef);
                // The Z value is appended with at most two decimals, e.g. 12.345 gives "12.35" and
                // 12.0 gives "12", followed by the unit string.
                if (position.IsZAware)
                    this.toolStripStatusLabelXY.Text += $"    {position.Z.ToString("0.##")}{ResLibGoStrings.m}";
                if (!string.IsNullOrEmpty(distanceString))
                    this.toolStripStatusLabelXY.Text += $"    {distanceString}";
            }
            else
            {
                this.toolStripStatusLabelXY.Text = string.Empty;
            }

            // Clears the previous highlight geometry, then ensures the element is in the map's
            // graphic list so later selections can draw into it.
            this.ShapeElement.geometry = null;
            this.main.GraphicElements.Add(this.ShapeElement);

            // Nodes are collected under a fresh hidden root; only after all layers are processed
            // is the root handed to the tree.
            RootIdentifyNode node = new RootIdentifyNode();
            // After the first layer is processed this is always set. If the first layer has
            // children, its first child is selected; otherwise the first layer node itself is.
            // Example: layer A with no hits and layer B with two features selects A's node, while
            // A with two features selects A's first feature.
            IdentifyNode selectedNode = null;
            if (layerFeatures != null)
            {
                // Feature rows, symbology and icons are read while the viewer lock is held; the
                // lock ends when the using block is left.
                using (this.main.CreateLock())
                {
                    // One icon cache is shared by all feature and property-bag nodes built in this
                    // call.
                    FeatureIconCache iconCache = new FeatureIconCache();
                    foreach (KeyValuePair<BaseLayer, object> kvp in layerFeatures.Entries)
                    {
                        IdentifyLayerNode layerNode = new IdentifyLayerNode(kvp.Key);
                        // A layer's value is either feature rows, property-bag objects or a WMS
                        // info string; any other value leaves the layer node without children.
                        if (kvp.Value is ICollection<FeatureRow> features)
                        {
                            foreach (FeatureRow f in features)
                            {
                                IdentifyFeatureNode fNode = new IdentifyFeatureNode(iconCache, f, kvp.Key);
                                layerNode.SubNodes.Add(fNode);
                                if (selectedNode == null)
                                    selectedNode = fNode;
                            }
                        }
                        else if (kvp.Value is ICollection<PropBagObject> pbos)
                        {
                            foreach (PropBagObject pbo in pbos)
                            {
                                IdentifyPropBagObjectNode fNode = new IdentifyPropBagObjectNode(iconCache, kvp.Key, pbo);
                                layerNode.SubNodes.Add(fNode);
                                if (selectedNode == null)
                                    selectedNode = fNode;
                            }
                        }
                        else if (kvp.Value is string text)
                        {
                            WmsFeatureInfoNode wmsNode = new WmsFeatureInfoNode(kvp.Key, text);
                            layerNode.SubNodes.Add(wmsNode);
                            if (selectedNode == null)
                                selectedNode = wmsNode;
                        }
                        node.SubNodes.Add(layerNode);
                        if (selectedNode == null)
                            selectedNode = layerNode;
                    }
                }
            }
            this.selectionManager = new SimpleSelectionManager();
            // Installing the new root with the new selection manager makes the rebuilt tree
            // visible.
            this.treeViewAdv.SetHiddenRootNode(node, this.selectionManager, null);
            if (selectedNode != null)
                this.treeViewAdv.SelectedNode = this.treeViewAdv.FindNodeByTag(selectedNode);

            // Only the graphics layer is redrawn so the highlight reflects the cleared geometry.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        private void treeViewAdv_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Bags and geometries are accumulated over every selected node, so a
                // multi-selection shows combined properties and highlights all geometries at once.
                List<PropBag> bgs = new List<PropBag>();
                List<DGeometry> geoms = new List<DGeometry>();

                // Set when any selected valid feature belongs to a layer whose Tag can open a
                // details view; it decides the details button's visibility.
                bool extendedInfo = false;
                foreach (INode _node in this.selectionManager)
                {
                    if (_node is IdentifyFeatureNode fNode)
                    {
                        FeatureRow f = fNode.Feature;
                        FeatureLayer fl = fNode.FeatureLayer;

                        // A valid feature shows its attribute bag; otherwise the node falls back
                        // to the read-only, localized property bag of its layer.
                        if (f != null && f.IsValid())
                        {
                            PropBag bg = new PropBag() { MainCat = ResLibViewerStrings.Attribute };
                            FeatureRowPropBagHelpers.AddBagProperties(bg, null, f, null, fl, true, true, false);
                            bgs.Add(bg);
                            if (f.Geometry != null)
                                geoms.Add(f.Geometry);

                            // Uses |= so one qualifying feature among several selected ones is
                            // enough to show the button.
                            extendedInfo |= fl.Tag is IDetailsFormOpener;
                        }
                        else if (fl.SupportsPropBag)
                        {
                            // A read-only copy is shown, so edits in the grid do not reach the
                            // layer's own property bag.
                            PropBag bg = fl.GetPropBag().GetReadonlyCopy();
                            bg.Localize(BaseLayer.LocalizedLayerProperties);
                            bgs.Add(bg);
                        }
                        // Each branch sets which of the two stacked controls is visible; with a
                        // mixed selection the last enumerated node decides.
                        this.webBrowser1.Visible = false;
                        this.propertyGrid1.Visible = true;
                    }
                    else if (_node is IdentifyPropBagObjectNode pboNode)
                    {
                        PropBag bg = pboNode.PropBagObject.PropBag.GetReadonlyCopy();
                        bgs.Add(bg);
                        geoms.Add(pboNode.PropBagObject.Geometry);
                        this.webBrowser1.Visible = false;
                        this.propertyGrid1.Visible = true;
                    }
                    else if (_node is IdentifyLayerNode lNode)
                    {
                        BaseLayer current = lNode.Layer;

                        if (current.SupportsPropBag)
                        {
                            PropBag bg = current.GetPropBag().GetReadonlyCopy();
                            bg.Localize(BaseLayer.LocalizedLayerProperties);
                            bgs.Add(bg);
                        }
                        // Layers may supply an info geometry such as an extent to highlight; a
                        // null result adds nothing.
                        DGeometry dg = current.GetInfoGeometry();
                        if (dg != null)
                            geoms.Add(dg);
                        this.webBrowser1.Visible = false;
                        this.propertyGrid1.Visible = true;
                    }
                    else if (_node is WmsFeatureInfoNode wmsNode)
                    {
                        this.webBrowser1.Visible = true;
                        this.propertyGrid1.Visible = false;

                        // The info string is either a URL alone or "credentials|URL". The last
                        // part is always the URL. With exactly two parts the first is
                        // ASCII-encoded, Base64-encoded and sent as a Basic Authorization header.
                        // With three or more parts, no header is sent.
                        var split = wmsNode.FeatureInfo.Split('|');
                        string url = split[split.Length - 1];
                        string header = null;
                        if (split.Length == 2)
                            header = $"Authorization: Basic {Convert.ToBase64String(Encoding.ASCII.GetBytes(split[0]))}\r\n";
                        this.webBrowser1.Navigate(url, null, null, header);
                    }
                }

                this.button_ShowDetails.Visible = extendedInfo;
                // The details panel collapses whenever the button is hidden, so the grid takes the
                // freed space.
                splitContainer2.Panel2Collapsed = !extendedInfo;

                // All collected geometries become one collection, so the map highlights every
                // selected item together.
                this.ShapeElement.geometry = DGeometryCollection.Create(geoms.ToImmutableArray());
                this.manager.LoadCombinedProperties(true, bgs.ToArray());
            }
            catch (Exception) { }

            // Runs outside the try, so the map is redrawn even when building the properties
            // failed.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Common base for all tree model nodes of this form; none of them produce XML on export.
        /// </summary>
        private abstract class IdentifyNode : BaseNode<IdentifyNode>
        {
            protected IdentifyNode(string name, bool isGroup) : base(name, isGroup) { }

            public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
            {
                return null;
            }
        }

        /// <summary>
        /// Hidden root that owns the TreeModelEvents instance, which it returns as the tree's model
        /// events.
        /// </summary>
        private class RootIdentifyNode : IdentifyNode
        {
            private readonly TreeModelEvents treeModel;

            public RootIdentifyNode() : base("HiddenRoot", true)
            {
                this.treeModel = new TreeModelEvents();
            }

            public override TreeModelEvents GetTreeModelEvents()
            {
                return this.treeModel;
            }
        }

        /// <summary>
        /// Group node for one layer; its icon is drawn from the layer.
        /// </summary>
        private class IdentifyLayerNode : IdentifyNode
        {
            public readonly BaseLayer Layer;

            public IdentifyLayerNode(BaseLayer layer) : base(layer.Name, true)
            {
                this.Layer = layer;
                this.NodeIcon = new NodeIconDrawer<BaseLayer>(layer);
            }
        }

        /// <summary>
        /// Holds the raw info string unparsed; it is split into credentials and URL only when the
        /// node is selected.
        /// </summary>
        private class WmsFeatureInfoNode : IdentifyNode
        {
            public readonly BaseLayer Layer;
            public readonly string FeatureInfo;

            public WmsFeatureInfoNode(BaseLayer layer, string featureInfo) : base(layer.Name, true)
            {
                this.Layer = layer;
                this.FeatureInfo = featureInfo;
                this.NodeIcon = new NodeIconDrawer<BaseLayer>(layer);
            }
        }

        /// <summary>
        /// Serves as its own icon drawer, because the constructor assigns NodeIcon to itself and
        /// the tree's icon control binds to NodeIcon.
        /// </summary>
        private class IdentifyPropBagObjectNode : IdentifyNode, IIconDrawer
        {
            public readonly BaseLayer Layer;
            public readonly PropBagObject PropBagObject;
            private readonly FeatureIconCache iconCache;
            private IIconDrawer cachedIconDrawer;

            /// <summary>
            /// These static switches apply to every instance. With the defaults (caching on,
            /// auto-cache off), the icon drawer is resolved lazily on the first paint.
            /// </summary>
            public static bool UseIconCaching = true;
            public static bool AutoCache = false;

            public IdentifyPropBagObjectNode(FeatureIconCache iconCache, BaseLayer layer, PropBagObject propBagObject) : base(propBagObject.ObjectName, false)
            {
                this.iconCache = iconCache;
                this.Layer = layer;
                this.PropBagObject = propBagObject;
                this.NodeIcon = this;
                if (UseIconCaching && AutoCache)
                {
                    CacheIcon();
                }
            }

            /// <summary>
            /// Resolves the drawer under the layer's lock and releases the lock in finally even if
            /// the lookup throws. A failure is logged and leaves the cached drawer null, so the
            /// next paint tries again; with null symbology it also stays null and nothing is drawn.
            /// </summary>
            private void CacheIcon()
            {
                this.Layer.Main.EnterLock();
                try
                {
                    if (this.PropBagObject.Symbology != null)
                    {
                        this.cachedIconDrawer = this.iconCache.GetIconDrawer(PropBagObject.SymbologyPropertyType, PropBagObject.Symbology);
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex);
                }
                finally
                {
                    this.Layer.Main.ExitLock();
                }
            }

            #region IIconDrawer Members

            /// <summary>
            /// A square of the default symbology icon size.
            /// </summary>
            public Size IconSize => new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

            /// <summary>
            /// With caching on, resolves the drawer once and reuses it; with caching off, draws the
            /// symbology preview directly on every paint under the layer's lock.
            /// </summary>
            public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode)
            {
                if (UseIconCaching)
                {
                    if (this.cachedIconDrawer == null)
                    {
                        CacheIcon();
                    }

                    this.cachedIconDrawer?.DrawIcon(treeNode, graphics, bounds, scaleMode);
                }
                else
                {
                    this.Layer.Main.EnterLock();
                    try
                    {
                        if (this.PropBagObject.Symbology != null)
                        {
                            this.PropBagObject.Symbology.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, PropBagObject.SymbologyPropertyType, graphics, bounds, Symbology.DisplayDpi, this.PropBagObject.Symbology.Transparency, true, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex);
                    }
                    finally
                    {
                        this.Layer.Main.ExitLock();
                    }
                }
            }

            #endregion IIconDrawer Members
        }

        /// <summary>
        /// Tree node for one feature row, labelled with the row's ToString text.
        /// </summary>
        private class IdentifyFeatureNode : IdentifyNode, IIconDrawer
        {
            public readonly FeatureRow Feature;
            public readonly BaseLayer Layer;
            public readonly FeatureLayer FeatureLayer;
            private readonly FeatureIconCache iconCache;
            private IIconDrawer cachedIconDrawer;

            public static bool UseIconCaching = true;
            public static bool AutoCache = false;

            public IdentifyFeatureNode(FeatureIconCache iconCache, FeatureRow feature, BaseLayer layer) : base(feature.ToString(), false)
            {
                this.iconCache = iconCache;
                this.Feature = feature;
                this.Layer = layer;
                // Null when the layer is not a FeatureLayer; NodeIcon is then left unset, so this
                // node's icon methods are only reached for feature layers.
                this.FeatureLayer = layer as FeatureLayer;
                if (this.FeatureLayer != null)
                {
                    this.NodeIcon = this;
                    if (UseIconCaching && AutoCache)
                    {
                        CacheIcon();
                    }
                }
            }

            /// <summary>
            /// Symbology is looked up per feature, so rows of one layer can get different icons;
            /// invalid rows are skipped and get no cached drawer.
            /// </summary>
            private void CacheIcon()
            {
                this.FeatureLayer.Main.EnterLock();
                try
                {
                    if (this.Feature.IsValid())
                    {
                        this.cachedIconDrawer = this.iconCache.GetIconDrawer(this.FeatureLayer.getSymbologyPropertyType(this.Feature), this.FeatureLayer.getSymbology(this.Feature));
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex);
                }
                finally
                {
                    this.FeatureLayer.Main.ExitLock();
                }
            }

            #region IIconDrawer Members

            public Size IconSize => new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

            /// <summary>
            /// Draws the cached icon when caching is on, otherwise resolves the feature's symbology
            /// and draws a preview under the lock on every paint. In both paths an invalid row
            /// draws nothing.
            /// </summary>
            public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode)
            {
                if (UseIconCaching)
                {
                    if (this.cachedIconDrawer == null)
                    {
                        CacheIcon();
                    }

                    this.cachedIconDrawer?.DrawIcon(treeNode, graphics, bounds, scaleMode);
                }
                else
                {
                    this.FeatureLayer.Main.EnterLock();
                    try
                    {
                        if (this.Feature.IsValid())
                        {
                            Symbology overridingSymbology = this.FeatureLayer.getSymbology(this.Feature);
                            SymbologyPropertyType overridingSymbologyPropertyType = this.FeatureLayer.getSymbologyPropertyType(this.Feature);
                            overridingSymbology.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, overridingSymbologyPropertyType, graphics, bounds, Symbology.DisplayDpi, overridingSymbology.Transparency, true, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex);
                    }
                    finally
                    {
                        this.FeatureLayer.Main.ExitLock();
                    }
                }
            }

            #endregion IIconDrawer Members
        }

        /// <summary>
        /// Provides the details.
        /// </summary>
        public interface IDetailsFormOpener
        {
            /// <summary>
            /// Shows the details.
            /// </summary>
            /// <param name="feature">The feature.</param>
            void ShowDetails(FeatureRow feature);
        }

        /// <summary>
        /// Marks the double-click as handled for every identify node. Only feature nodes zoom to
        /// their feature and layer nodes to their layer; other nodes do nothing.
        /// </summary>
        private void treeViewAdv_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (e.Node != null && e.Node.Tag is IdentifyNode node)
            {
                e.Handled = true;
                if (node is IdentifyFeatureNode fNode)
                {
                    this.main.ZoomTo(fNode.FeatureLayer, fNode.Feature);
                }
                else if (node is IdentifyLayerNode lNode)
                {
                    this.main.ZoomTo(lNode.Layer);
                }
            }
        }

        /// <summary>
        /// Calls ShowDetails once for each selected valid feature whose layer supplies an opener,
        /// so a multi-selection opens several detail views.
        /// </summary>
        private void button_ShowDetails_Click(object sender, EventArgs e)
        {
            foreach (INode _node in this.selectionManager)
            {
                if (_node is IdentifyFeatureNode fNode)
                {
                    var f = fNode.Feature;
                    if (fNode.FeatureLayer.Tag is IDetailsFormOpener opener && f != null && f.IsValid())
                        opener.ShowDetails(f);
                }
            }
        }

        /// <summary>
        /// Shows a one-item menu at the cursor only when the label holds text; the clipboard
        /// receives the label text as it reads when the item is clicked.
        /// </summary>
        private void toolStripStatusLabelXY_Click(object sender, MouseEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.toolStripStatusLabelXY.Text))
            {
                new LargeIconContextMenuStrip()
                {
                    Items =
                {
                    { ResLibViewerStrings.Copy_to_Clipboard, null, (o,args)=> Clipboard.SetText(this.toolStripStatusLabelXY.Text) },
                }
                }.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Left panel holds the tree. The right panel stacks the browser and property grid, which
        /// the selection handler toggles. Beneath them sits the details button in a fixed-size
        /// panel that starts collapsed. The icon column binds to NodeIcon and the text column to
        /// Name.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IdentifyForm));
            this.splitContainer1 = new SplitContainer();
            this.treeViewAdv = new TreeViewAdv();
            this._nodeStateIcon = new NodeStateIcon();
            this._nodeTextBox = new NodeTextBox();
            this.splitContainer2 = new SplitContainer();
            this.webBrowser1 = new WebBrowser();
            this.propertyGrid1 = new PropertyGrid();
            this.button_ShowDetails = new Button();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabelXY = new ToolStripStatusLabel();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewAdv);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.TabStop = false;
            // 
            // treeViewAdv
            // 
            this.treeViewAdv.AllowDrop = true;
            this.treeViewAdv.BackColor = SystemColors.Window;
            this.treeViewAdv.BorderStyle = BorderStyle.FixedSingle;
            this.treeViewAdv.CurrentNode = null;
            this.treeViewAdv.DefaultToolTipProvider = null;
            this.treeViewAdv.DisplayDraggingNodes = true;
            resources.ApplyResources(this.treeViewAdv, "treeViewAdv");
            this.treeViewAdv.DragDropMarkColor = Color.Black;
            this.treeViewAdv.LineColor = SystemColors.ControlDark;
            this.treeViewAdv.Name = "treeViewAdv";
            this.treeViewAdv.NodeControls.Add(this._nodeStateIcon);
            this.treeViewAdv.NodeControls.Add(this._nodeTextBox);
            this.treeViewAdv.RowHeight = 24;
            this.treeViewAdv.SelectedNode = null;
            // 
            // _nodeStateIcon
            // 
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = null;
            this._nodeStateIcon.ScaleMode = ImageScaleMode.Clip;
            // 
            // _nodeTextBox
            // 
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = null;
            this._nodeTextBox.Trimming = StringTrimming.EllipsisCharacter;
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.webBrowser1);
            this.splitContainer2.Panel1.Controls.Add(this.propertyGrid1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.button_ShowDetails);
            this.splitContainer2.Panel2Collapsed = true;
            // 
            // webBrowser1
            // 
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            // 
            // propertyGrid1
            // 
            resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = PropertySort.Categorized;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // button_ShowDetails
            // 
            resources.ApplyResources(this.button_ShowDetails, "button_ShowDetails");
            this.button_ShowDetails.Name = "button_ShowDetails";
            this.button_ShowDetails.UseVisualStyleBackColor = true;
            this.button_ShowDetails.Click += new EventHandler(this.button_ShowDetails_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabelXY});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabelXY
            // 
            this.toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
            this.toolStripStatusLabelXY.Overflow = ToolStripItemOverflow.Never;
            resources.ApplyResources(this.toolStripStatusLabelXY, "toolStripStatusLabelXY");
            this.toolStripStatusLabelXY.Spring = true;
            // 
            // IdentifyForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "IdentifyForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
