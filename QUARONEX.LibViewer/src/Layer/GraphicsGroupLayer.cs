/*
 * Acts as a layer-tree node that groups graphics layers and passes most work on to its children.
 * Drawing, label placement, snapping, hit testing, extent and 3D rendering all walk SubNodes,
 * mostly gated by this node's check state. Its context menu can add sub-groups, select descendant
 * graphics elements and toggle mutual exclusivity. It can also import or export graphics through
 * XGL, KML, shapefile, GeoPackage and WKT/JSON/GML geometry strings. Parsed geometry strings are
 * normalised into polygon, polyline or point layers before being handed to Main. XML and KML
 * export recurse through the subtree, optionally skipping layers that are not fully checked, and
 * isMutualExclusiveGroup round-trips through the IsMutualExclusive XML attribute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.Layer;

public class GraphicsGroupLayer : BaseGraphicsLayer, IDXResourceContainerParent
{
    /// <summary>
    /// Help topic keys passed as helpTopic to the XGL export form, the KML export form and the
    /// geometry-string prompt respectively.
    /// </summary>
    public const string HelpTopicExportGraphicsToXgl = "ExportGraphicsToXgl";
    public const string HelpTopicExportGraphicsToKml = "ExportGraphicsToKml";
    public const string HelpTopicImportGeometryFromString = "ImportGeometryFromString";

    /// <summary>
    /// Raw flag set by the menu toggle and by XML import. IsMutualExclusiveGroup reports it only
    /// when allowMutualExclusive is also true, so a subclass that returns false stays non-exclusive
    /// even if the flag was loaded as true.
    /// </summary>
    protected bool isMutualExclusiveGroup;

    #region BaseLayer implementation

    public override decimal SortIndex => 10000;

    /// <summary>
    /// Reports Nothing because the group paints nothing itself; visible output comes from the
    /// children through the Draw* overrides further down.
    /// </summary>
    public override MapRefresh UsedDrawPhases => MapRefresh.Nothing;

    public override bool CanDraw3D => true;

    public override bool IsIn3DExtent => true;

    /// <summary>
    /// When the 3D extension is present, the new group is marked checked in both its 3D node-state
    /// and texture-state sets. Without the extension those calls are skipped.
    /// </summary>
    public GraphicsGroupLayer(MapViewerManager main, string name)
        : base(main, name, true)
    {
        NodeIcon = new ImageIconDrawer(ResLibViewerImages.GraphicsGroupLayer, Symbology.GetDefaultIconSize());

        if (Main.View3dExtension != null)
        {
            Main.View3dExtension.Layer3DNodeStates.SetChecked(this, true);

            Main.View3dExtension.LayerTextureStates.SetChecked(this, true);
        }
    }

    /// <summary>
    /// A subclass returning false hides the mutual-exclusive menu toggle and makes
    /// IsMutualExclusiveGroup false regardless of the stored flag.
    /// </summary>
    protected virtual bool allowMutualExclusive => true;

    #region Layer Group

    // Override layer group capabilities
    public override bool IsMutualExclusiveGroup => allowMutualExclusive && isMutualExclusiveGroup;

    /// <summary>
    /// Materialises draggedNodes once, reusing it if it is already an array, so the two LINQ passes
    /// don't re-run a lazy sequence. The drop is accepted if no dragged node is restricted to its
    /// parent, or if every dragged node already has this group as parent. For example, dragging one
    /// restricted element here from another group returns false.
    /// </summary>
    public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode> draggedNodes)
    {
        // normal layers can be dragged from anywhere to a GraphicsGroupLayer,
        // whereas special GraphicsElementLayers can only be dragged onto a GraphicsGroupLayer if they already belong there
        IEnumerable<QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode> nodes = draggedNodes as QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes.INode[] ?? draggedNodes.ToArray();
        return !nodes.Any(n => ((BaseLayer)n).IsNodeDragDropAllowedOnlyWithinParent)
               || nodes.All(n => n.ParentNode == this);
    }

    /// <summary>
    /// Drag, rename and remove permissions all follow IsLayerAdjustable, so a non-adjustable group
    /// is locked in all three ways.
    /// </summary>
    public override bool IsNodeDragDropAllowed => IsLayerAdjustable;

    public override bool IsNodeLabelEditAllowed => IsLayerAdjustable;

    public override bool IsNodeRemoveAllowed => IsLayerAdjustable;

    #endregion

    #region Context menu

    /// <summary>
    /// Extends the base menu conditionally. Ungroup appears only when removal is allowed. Sort,
    /// select-all and the exclusivity toggle need at least one child; sort also needs the AddData
    /// extension and the toggle needs allowMutualExclusive. Import/export appear only when graphics
    /// export is allowed and AddData is enabled, with further entries behind extension checks.
    /// </summary>
    protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
    {
        var cms = base.createContextMenu(mapControl);
        cms.Items.Add(new ToolStripSeparator());
        cms.Items.Add(ResLibViewerStrings.Add_Graphics_Group, ResLibViewerImages.AddGraphicsGroupLayer, OnAddGroupNode);
        if (IsNodeRemoveAllowed)
        {
            cms.Items.Add(ResLibViewerStrings.UnGroup, ResLibViewerImages.RemoveGraphicsGroupLayer, OnUnGroup);
        }

        if (SubNodes.Count > 0)
        {
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
                cms.Items.Add(new ToolStripSeparator());
                cms.Items.Add(ResLibViewerStrings.Sort_Layers, ResLibViewerImages.Sort, OnSort);
            }

            cms.Items.Add(new ToolStripSeparator());
            cms.Items.Add(ResLibViewerStrings.Select_All_Layers, null, OnSelectSubLayers);

            if (allowMutualExclusive)
            {
                cms.Items.Add(new ToolStripSeparator());
                // The toggle flips the raw flag and then passes this group to
                // Main.ConfirmMutualExclusive. Its initial check mark uses IsMutualExclusiveGroup,
                // which already folds in allowMutualExclusive.
                cms.Items.Add(new ToolStripMenuItem(ResLibViewerStrings.Mutual_Exclusive_Group, null,
                  (sender, args) =>
                  {
                      isMutualExclusiveGroup = !isMutualExclusiveGroup;
                      Main.ConfirmMutualExclusive(this);
                  })
                { CheckOnClick = true, Checked = IsMutualExclusiveGroup });
            }
        }

        if (Main.AllowGraphicsExport && Main.AppConfig.IsExtensionEnabled("AddData"))
        {
            cms.Items.Add(new ToolStripSeparator());

            //export to xml
            var export = new ToolStripMenuItem(ResLibViewerStrings.Export, ResLibViewerImages.layer_export);
            cms.Items.Add(export);
            // The export lambdas capture the map control the menu was built for, so check-state
            // filtering uses that control's LayerNodeStates.
            export.DropDownItems.Add(ResLibViewerStrings.to_XGL, null, (s, e) => OnExportGraphicsToXml(mapControl));

            var import = new ToolStripMenuItem(ResLibViewerStrings.Import, ResLibViewerImages.layer_import);
            cms.Items.Add(import);
            import.DropDownItems.Add(ResLibViewerStrings.from_XGL, null, OnImportFromXml);

            // KML import/export, shapefile and GeoPackage entries share one gate: KML export must
            // be allowed and the KMLImportExport extension enabled.
            if (Main.AllowGraphicsKmlExport && Main.AppConfig.IsExtensionEnabled("KMLImportExport"))
            {
                export.DropDownItems.Add(ResLibViewerStrings.to_KML, null, (s, e) => OnExportToKml(mapControl));

                import.DropDownItems.Add(ResLibViewerStrings.from_KML, null, (s, e) => OnImportFromKml(mapControl));

                // export to shape file
                export.DropDownItems.Add(ResLibViewerStrings.to_Shape, null, (s, e) => OnExportToShape(mapControl));

                //export to GPKG
                export.DropDownItems.Add(ResLibViewerStrings.to_GPKG, null, (s, e) => OnExportToGpkg(mapControl));
            }

            //import from geometry string
            if (Main.AppConfig.IsExtensionEnabled("GraphicsFromGeometryString"))
            {
                import.DropDownItems.Add(ResLibViewerStrings.FromWKTGeometryString, null, (s, e) => OnImportFromWkt(mapControl));
                import.DropDownItems.Add(ResLibViewerStrings.FromJSONGeometryString, null, (s, e) => OnImportFromJson(mapControl));
                import.DropDownItems.Add(ResLibViewerStrings.FromGMLGeometryString, null, (s, e) => OnImportFromGml(mapControl));
            }
        }

        return cms;
    }

    /// <summary>
    /// The three geometry-string handlers differ only in the converter and the label, which serves
    /// as both the prompt title and the base layer name.
    /// </summary>
    private void OnImportFromGml(IMapControl mapControl)
    {
        ImportFromString(GeometryConverter.GmlConverter, "GML");
    }

    private void OnImportFromJson(IMapControl mapControl)
    {
        ImportFromString(GeometryConverter.JsonStringConverter, "JSON");
    }

    private void OnImportFromWkt(IMapControl mapControl)
    {
        ImportFromString(GeometryConverter.WktConverter, "WKT");
    }

    /// <summary>
    /// Prompts for multi-line text; null, empty or whitespace-only input adds nothing. The text is
    /// parsed with Main's spatial reference as both source and target, passed through GetValid,
    /// then turned into layers. Any exception from the prompt, parsing or layer creation is logged
    /// instead of propagated.
    /// </summary>
    private void ImportFromString(IGeometryConverter<string> geometryConverter, string name)
    {
        try
        {
            string s = GuiHelpers.GetUserString(name, null,
                                                multiLine: true,
                                                helpTopic: HelpTopicImportGeometryFromString);
            if (!string.IsNullOrWhiteSpace(s))
                AddGraphicsLayer(geometryConverter.FromSource(s, Main.SpatialReference, Main.SpatialReference, null, null).GetValid(), name);
        }
        catch (Exception exc)
        {
            GlobalLog.LogError(exc);
        }
    }

    /// <summary>
    /// Normalises step by step with separate ifs, not else-ifs, so a DRing becomes a DSinglePolygon
    /// and then a DMultiPolygon in one call; a DLine becomes a DPolyline. Multipoints and
    /// collections recurse per member, so each point or member geometry gets its own layer. Null is
    /// ignored; any other type throws NotSupportedException naming its GeoType, which
    /// ImportFromString logs.
    /// </summary>
    private void AddGraphicsLayer(DGeometry geometry, string name)
    {
        if (geometry is DRing ring)
            geometry = new DSinglePolygon(ring);

        if (geometry is DSinglePolygon singlePoly)
            geometry = new DMultiPolygon(singlePoly);

        if (geometry is DLine line)
            geometry = new DPolyline(line);

        if (geometry is DMultiPolygon mpg)
        {
            // Each new layer gets a freshly created symbology from the matching default in
            // Main.GraphicsSymbology and a name from Main.SuggestLayerName.
            PolygonLayer layer = new(Main, Main.SuggestLayerName(name), mpg, Main.GraphicsSymbology.PolygonSymbology.Create());
            Main.AddGraphicsLayers(layer);
        }
        else if (geometry is DPolyline pl)
        {
            PolylineLayer layer = new(Main, Main.SuggestLayerName(name), pl, Main.GraphicsSymbology.LineSymbology.Create());
            Main.AddGraphicsLayers(layer);
        }
        else if (geometry is DPoint pt)
        {
            PointLayer layer = new(Main, Main.SuggestLayerName(name), pt, Main.GraphicsSymbology.PointSymbology.Create());
            Main.AddGraphicsLayers(layer);
        }
        else if (geometry is DMultiPoint mp)
            mp.Points.ForEach(p => AddGraphicsLayer(new DPoint(p, mp.SpatRef), name));
        else if (geometry is DGeometryCollection dc)
            dc.Geometries.ForEach(g => AddGraphicsLayer(g, name));
        else if (geometry != null)
            throw new NotSupportedException(geometry.GeoType.ToString());
    }

    /// <summary>
    /// Gathers every GraphicsElementLayer in NodeAndSubNodesRecursive, at any depth below this
    /// group. It hands them to LayerSelection.AddToSelection in a single call.
    /// </summary>
    private void OnSelectSubLayers(object sender, EventArgs e)
    {
        LayerCollection selection = [];
        foreach (BaseLayer layer in NodeAndSubNodesRecursive)
        {
            if (layer is GraphicsElementLayer)
                selection.Add(layer);
        }

        Main.LayerSelection.AddToSelection(selection);
    }

    /// <summary>
    /// Shapefile and GeoPackage export open the same form and differ only in the last flag (false
    /// here, true in OnExportToGpkg). Only descendant GraphicsElementLayers with
    /// AllowGpkgShapeExport are passed, in reversed order. When neither a map control nor a
    /// fallback exists, null check states are passed.
    /// </summary>
    public void OnExportToShape(IMapControl? mapControl)
    {
        mapControl ??= Main.GetActiveOrFirstMapControl();
        GuiHelpers.ShowDialogEx(new ExportGraphicsToShapeForm(Main, NodeAndSubNodesRecursive.OfType<GraphicsElementLayer>()
                                                                       .Where(p => p.AllowGpkgShapeExport)
                                                                       .Reverse(),
                                                              mapControl?.LayerNodeStates,
                                                              FileHelpers.CleanFileName(Name, false), false));
    }

    public void OnExportToGpkg(IMapControl? mapControl)
    {
        mapControl ??= Main.GetActiveOrFirstMapControl();
        // Same selection and arguments as OnExportToShape; the final true selects GeoPackage
        // output in the shared form.
        GuiHelpers.ShowDialogEx(new ExportGraphicsToShapeForm(Main, NodeAndSubNodesRecursive.OfType<GraphicsElementLayer>()
                                                                       .Where(p => p.AllowGpkgShapeExport)
                                                                       .Reverse(),
                                                              mapControl?.LayerNodeStates,
                                                              FileHelpers.CleanFileName(Name, false), true));
    }
    #endregion

    #region Import / import XML
    /// <summary>
    /// A cancelled browse returns null and does nothing; otherwise the chosen file is imported into
    /// this group.
    /// </summary>
    public void OnImportFromXml(object sender, EventArgs e)
    {
        string? file = GuiHelpers.BrowseFile(ResLibViewerStrings.XGL_file + "|*.xgl", 1,
                                             Main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);
        if (file != null)
            ImportFromXml(file);
    }

    /// <summary>
    /// Writes an XGL file with a MapGraphics root holding application/version info and, when set,
    /// Main's spatial reference as WKT. A Layers node holds this group's children, not the group
    /// itself. form.Option carries the "checked layers only" choice. Any failure, including the
    /// save, is logged.
    /// </summary>
    public void OnExportGraphicsToXml(IMapControl mapControl)
    {
        try
        {
            BrowseSaveFileWithOptionForm form = new(ResLibViewerStrings.Export, ResLibViewerStrings.XGL_file + "|*.xgl", "xgl",
                                                    Main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorOutputRestoreKey, Name,
                                                    ResLibViewerStrings.Export_checked_layers_only, HelpTopicExportGraphicsToXgl);

            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // Settings get the target file's directory and Main's spatial reference as
                // default; TargetSpatRef null is passed to the settings as is.
                LayerExportImportSettings exportSettings = new (Main, Path.GetDirectoryName(form.FilePath)!, true, true)
                {
                    DefaultSpatRef = Main.SpatialReference,
                    TargetSpatRef = null
                };

                XmlDocument xmlDoc = XmlHelper.CreateEmptyDoc();
                XmlNode rootNode = XmlHelper.createNode(xmlDoc, xmlDoc, "MapGraphics");

                exportSettings.ExportApplicationAndVersion(xmlDoc, rootNode, "Application", "Version");

                if (Main.SpatialReference != null)
                    XmlHelper.exportValue(exportSettings, xmlDoc, rootNode, "SpatialReference", Main.SpatialReference.GetSpatRefWkt());

                XmlNode layersNode = XmlHelper.createNode(xmlDoc, rootNode, "Layers");
                ExportLayersToXml(exportSettings, SubNodes, xmlDoc, layersNode, mapControl.LayerNodeStates, form.Option);

                xmlDoc.Save(form.FilePath);
            }
        }
        catch (Exception exc)
        {
            GlobalLog.LogError(exc);
        }
    }

    /// <summary>
    /// Recurses through the subtree. A layer is written when checkedOnly is off, no state provider
    /// exists, or the layer is fully checked. A null export result skips that layer's whole
    /// subtree. The top-level sequence is used as given, while nested children are filtered by
    /// SaveToProject.
    /// </summary>
    public static void ExportLayersToXml(LayerExportImportSettings exportSettings, IEnumerable<BaseLayer> layers, XmlDocument xmlDoc,
                                         XmlNode parentNode, ILayerCheckStateProvider? layerNodeStates, bool checkedOnly)
    {
        foreach (var l in layers)
        {
            if (!checkedOnly || layerNodeStates is null || layerNodeStates.IsFullyChecked(l))
            {
                XmlNode layerNode = l.ExportLayerToXml(exportSettings, xmlDoc);
                if (layerNode != null)
                {
                    parentNode.AppendChild(layerNode);

                    if (!l.IsLeaf)
                    {
                        if (l.SubNodes.Any(l => l.SaveToProject))
                        {
                            // Children go into a nested Layers element that is attached only if it
                            // received at least one child. A group whose children were all
                            // filtered out therefore gets no empty Layers node.
                            XmlNode childrenNode = xmlDoc.CreateElement("Layers");
                            ExportLayersToXml(exportSettings, l.SubNodes.Where(l => l.SaveToProject), xmlDoc, childrenNode, layerNodeStates, checkedOnly);
                            if (childrenNode.HasChildNodes)
                                layerNode.AppendChild(childrenNode);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads KML/KMZ with WGS84 as source and the data layer spatial reference as target, then
    /// inserts the layers at index 0 of this group. An empty result is raised as an exception so it
    /// takes the same logging path, tagged Add_Layer, as a load failure.
    /// </summary>
    public void OnImportFromKml(IMapControl mapControl)
    {
        try
        {
            string? file = GuiHelpers.BrowseFile(ResLibViewerStrings.KML_file + "|*.kml;*.kmz", 1,
                                                 Main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);
            if (file != null)
            {
                KmlImport kmlImport = new(file, Main, SpatRefHelpers.GcsWgs84, Main.DataLayerSpatialReference);

                List<BaseGraphicsLayer> graphicsLayers = kmlImport.ImportLayers();
                if (graphicsLayers.Count > 0)
                    Main.AddLayersToParent(this, 0, true, graphicsLayers.ToArray());
                else
                    throw new Exception("Could not load any Layers from KML.");
            }
        }
        catch (Exception exc)
        {
            GlobalLog.LogError(exc, ResLibViewerStrings.Add_Layer);
        }
    }

    /// <summary>
    /// Returns true only when the file loads and contains a MapGraphics element with a Layers
    /// child; any exception while loading yields false.
    /// </summary>
    public static bool IsGraphicsLayerXml(string file)
    {
        try
        {
            XmlNode xmlDoc = XmlHelper.LoadFromFile(file, out ExportImportSettings settings);
            return xmlDoc.SelectSingleNode("MapGraphics")?.SelectSingleNode("Layers") != null;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Passes the data layer spatial reference by ref to the loader, then inserts all loaded layers
    /// at index 0 of this group.
    /// </summary>
    public void ImportFromXml(string file)
    {
        ISpatRef? dataspatRef = Main.DataLayerSpatialReference;
        BaseLayer[] graphicsLayers = Main.LoadGraphicsLayersFromXmlFile(file, ref dataspatRef);
        Main.AddLayersToParent(this, 0, true, graphicsLayers);
    }

    /// <summary>
    /// Works like the XGL export, but the map-control fallback runs only after the user confirms
    /// the dialog. Output is written in WGS84, and the children are appended under
    /// kmlExport.docNode.
    /// </summary>
    public void OnExportToKml(IMapControl? mapControl)
    {
        try
        {
            BrowseSaveFileWithOptionForm form = new(ResLibViewerStrings.Export, ResLibViewerStrings.KML_file + "|*.kml", "kml",
                                                    Main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorOutputRestoreKey, Name,
                                                    ResLibViewerStrings.Export_checked_layers_only, HelpTopicExportGraphicsToKml);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                mapControl ??= Main.GetActiveOrFirstMapControl();
                ILayerCheckStateProvider? layerNodeStates = mapControl?.LayerNodeStates;

                KmlExport kmlExport = new(Name, form.FilePath, Main, SpatRefHelpers.GcsWgs84);

                ExportLayersToKml(kmlExport, SubNodes, kmlExport.docNode, layerNodeStates, form.Option);
                kmlExport.Save();
            }
        }
        catch (Exception exc)
        {
            GlobalLog.LogError(exc);
        }
    }

    /// <summary>
    /// Only BaseGraphicsLayer nodes are exported; any other layer is skipped together with its
    /// subtree. Children nest under the node their parent returned, so nested groups become nested
    /// KML Folders. Unlike the XML export, there is no SaveToProject filter.
    /// </summary>
    public static void ExportLayersToKml(KmlExport kmlExport, IEnumerable<BaseLayer> layers, XmlNode parentNode, 
                                         ILayerCheckStateProvider? layerNodeStates, bool checkedOnly)
    {
        foreach (var l in layers)
        {
            if (l is BaseGraphicsLayer gl && (!checkedOnly || layerNodeStates is null || layerNodeStates.IsFullyChecked(l)))
            {
                XmlNode layerNode = gl.ExportGraphicsToKml(kmlExport);
                if (layerNode != null)
                {
                    parentNode.AppendChild(layerNode);
                    if (!l.IsLeaf)
                        ExportLayersToKml(kmlExport, l.SubNodes, layerNode, layerNodeStates, checkedOnly);
                }
            }
        }
    }

    /// <summary>
    /// A group exports as a KML Folder carrying only its name. ExportLayersToKml appends the
    /// children's nodes into it.
    /// </summary>
    public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
    {
        XmlNode parentNode = kmlExport.xmlDoc.CreateElement("Folder", kmlExport.KmlNs);

        XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, parentNode, "name", kmlExport.KmlNs, Name);

        return parentNode;
    }
    #endregion

    #region From & to XML / KML

    /// <summary>
    /// The name falls back to the unnamed string when the attribute is absent, and
    /// IsMutualExclusive defaults to false. The raw field is set directly, so allowMutualExclusive
    /// still decides the effective value.
    /// </summary>
    public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string name = ResLibGoStrings.unnamed;
        XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
        bool isMutualExclusive = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "IsMutualExclusive", ref isMutualExclusive, errorLogger);

        GraphicsGroupLayer groupLayer = new(importSettings.Main, name);
        groupLayer.isMutualExclusiveGroup = isMutualExclusive;

        groupLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

        return groupLayer;
    }

    /// <summary>
    /// The attribute is written only when the effective value is true; import treats its absence as
    /// false, so both states round-trip.
    /// </summary>
    public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID = -1)
    {
        XmlNode xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, layerID);

        if (xmlNode is not null && IsMutualExclusiveGroup)
            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "IsMutualExclusive", IsMutualExclusiveGroup);

        return xmlNode;
    }

    /// <summary>
    /// Builds a group from a KML node, taking its name from kmlImport and its common properties
    /// from the node.
    /// </summary>
    public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
    {
        var name = kmlImport.GetNodeName(node, errorLogger);

        var group = new GraphicsGroupLayer(kmlImport.MapViewerManager, name);
        group.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

        return group;
    }
    #endregion

    private void OnAddGroupNode(object? sender, EventArgs e)
    {
        AddNewGroupLayer();
    }

    /// <summary>
    /// A null reply from the prompt returns null and creates nothing; any other string, including
    /// an empty one, becomes the group name. The new group is inserted at index 0.
    /// </summary>
    public GraphicsGroupLayer? AddNewGroupLayer()
    {
        string? s = GuiHelpers.GetUserString(ResLibViewerStrings.Group_Name, ResLibViewerStrings.Graphics_Group);
        if (s is null)
            return null;

        GraphicsGroupLayer layer = new(Main, s);
        Main.AddLayersToParent(this, 0, true, [layer]);
        return layer;
    }
    #endregion

    #region IMapElement implementation

    // "extent.All" should not include layers that user doesn't want to see, but are more like context information
    public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
    {
        // Null nodeStates counts everything. An unchecked group returns Empty without asking its
        // children; otherwise the children's extents are unioned onto Extent.Empty, each child
        // applying its own check state. This uses IsChecked, while GetLayers and GetTopMostLayer
        // require IsFullyChecked.
        if (nodeStates is null || nodeStates.IsChecked(this))
        {
            Extent mapExtent = Extent.Empty;
            foreach (var layer in SubNodes)
            {
                Extent layerExtent = layer.GetMapExtent(nodeStates);
                mapExtent.Union(ref layerExtent);
            }
            return mapExtent;
        }
        return Extent.Empty;
    }

    // override to prevent creating xml pack for this layer (all contents are already distributed in the underlying layers)
    public override bool IsInPackExtent(PackAndGoLayerSettings packAndGoLayerSettings)
    {
        return false;
    }

    public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
    {
        // Nothing is drawn for an unchecked group. Children are visited in SubNodesReversed order
        // through the wrapped draw calls; the foreground and selection passes use the same order.
        if (nodeStates.IsChecked(this))
        {
            foreach (var layer in this.SubNodesReversed)
            {
                layer.DrawBgGraphicsWrapped(nodeStates, mapInfo, renderer);
            }
        }
    }

    public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
    {
        if (nodeStates.IsChecked(this))
        {
            foreach (var layer in this.SubNodesReversed)
            {
                layer.DrawFgGraphicsWrapped(nodeStates, mapInfo, renderer);
            }
        }
    }

    public override void PlaceLabels(ILayerCheckStateProvider nodeStates, LabelManager labelManager)
    {
        if (nodeStates.IsChecked(this))
        {
            // Visit order depends on labelManager.PreventOverlaps: SubNodes when it is true,
            // SubNodesReversed otherwise.
            foreach (var layer in labelManager.PreventOverlaps ? this.SubNodes : this.SubNodesReversed)
            {
                layer.PlaceLabels(nodeStates, labelManager);
            }
        }
    }

    public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
    {
        if (nodeStates.IsChecked(this))
        {
            foreach (var layer in SubNodesReversed)
            {
                layer.DrawSelections(nodeStates, mapInfo, renderer);
            }
        }
    }

    public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist,
                                          bool checkLines, List<SnapPosition> snapPositions)
    {
        // Snap, trace-line and line-snap collection ignore this group's check state. Each child
        // receives nodeStates and applies it itself.
        foreach (var layer in SubNodes)
            layer.AddSnapPositions(nodeStates, mapInfo, pos, maxSnapDist, checkLines, snapPositions);
    }

    public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
    {
        foreach (var layer in SubNodes)
            layer.AddTraceLines(nodeStates, mapInfo, lines);
    }

    public override void AddLineSnaps(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, bool includeSelectedLayers,
                                      SnapPositions2D snapPositions)
    {
        foreach (var layer in SubNodes)
            layer.AddLineSnaps(nodeStates, mapInfo, includeSelectedLayers, snapPositions);
    }
    #endregion

    #region ISpatiallyFilteredMapElement implementation

    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
    {
        // Both GetLayers overloads descend only when nodeStates is null or the group is fully
        // checked; a partly checked group contributes no layers.
        if (nodeStates is null || nodeStates.IsFullyChecked(this))
        {
            foreach (var layer in SubNodes)
                layer.GetLayers(nodeStates, mapInfo, extent, includeBgLayers, layers);
        }
    }

    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
    {
        if (nodeStates is null || nodeStates.IsFullyChecked(this))
        {
            foreach (var layer in SubNodes)
                layer.GetLayers(nodeStates, mapInfo, pos, layers);
        }
    }
    #endregion

    #region IQueryInfo implementation

    public override bool IsTimeLineParent => true;

    public override BaseLayer? GetTopMostLayer(ILayerCheckStateProvider? nodeStates, DrawMapInfo? mapInfo,
                                               DVector2 pos, out object? featureInfo)
    {
        // Returns the first non-null child hit in SubNodes order, with that child's featureInfo.
        // With no hit, or when the group isn't fully checked, both results are null.
        if (nodeStates is null || nodeStates.IsFullyChecked(this))
        {
            foreach (BaseLayer l in SubNodes)
            {
                BaseLayer? result = l.GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);
                if (result != null)
                    return result;
            }
        }

        featureInfo = null;
        return null;
    }
    #endregion

    /// <summary>
    /// Intentionally empty: a spatial-reference change needs no work at the group level.
    /// </summary>
    public override void OnSpatRefChanged()
    {
    }

    #region IDXRenderable members

    /// <summary>
    /// Hands the children and the 3D session's check states to DrawNodes, which updates the
    /// shadow-map box, resolution and view-dependence through the ref arguments.
    /// </summary>
    public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
    {
        DrawNodes.DetermineShadowMapBBox(SubNodes, Main.View3dExtension.Session.LayerNodeStates,
                                         ref bbox, ref preferredResolution, ref viewDependent);
    }

    public override void View3DStarted(View3DSession session)
    {
        DrawNodes.View3DStarted(SubNodes, session);
    }

    public override void View3DStopped()
    {
        // The base class is stopped first, then the children are told the 3D view stopped.
        base.View3DStopped();

        DrawNodes.View3DStopped(SubNodes);
    }

    public override void PrepareRender(View3DSession session)
    {
        DrawNodes.PrepareRender(SubNodes, session);
    }
    #endregion

    #region IDXResourceContainerParent members

    /// <summary>
    /// Explicit implementation exposing the same SubNodes list to code that works through
    /// IDXResourceContainerParent.
    /// </summary>
    IList<BaseLayer> IDXResourceContainerParent.SubNodes => SubNodes;
    #endregion

    public override void LocalScalingChanged()
    {
        // Scaling changes are only forwarded to the children through DrawNodes.
        DrawNodes.LocalScalingChanged(SubNodes);
    }

    public override BaseLayer? Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode,
                                         out IntersectInformation ii)
    {
        // normally "this" shouldn't be passed to DrawNodes.Intersect, but top level Graphics group layer should be intersected like
        // a normal group, whereas non-toplevel-Graphics groups should behave special with intersections...
        return DrawNodes.Intersect(SubNodes, Main.View3dExtension.Session.LayerNodeStates, view, in ray, isecMode, out ii);
    }

    protected override void render(ViewSettings view, ID3D11DeviceContext context)
    {
        // Renders nothing of its own; the children are passed to the session viewer's
        // tryRenderNodes with the same view and device context.
        Main.View3dExtension.Session.Viewer.tryRenderNodes(this.SubNodes, view, context);
    }
}
