/*
 * Holds the tree of toolbar panels, toolstrips and buttons and saves it as XML under a
 * ToolbarArrangement element. Loading rebuilds the tree by resolving each node's Type attribute to
 * a type-specific import method and recursing into its children. It can then add extension default
 * toolbars and places every licensed command that has no button into a "New Tools" toolstrip in
 * the first panel. Copies are made by writing to XML and loading back, and failed loads return
 * null.
 */
using System;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Helpers.ArrangeableCommands;

public class HiddenArrangeableRootNode : BaseArrangeableNode
{
    //When there are new tools, we always add them into a NewTools Toolbar in the first toolbar panel of this HiddenArrangeableRootNode configuration
    private const string NewToolsName = "New Tools";

    /// <summary>
    /// One event model per root, handed out unchanged by GetTreeModelEvents.
    /// </summary>
    private readonly TreeModelEvents treeModel;

    /// <summary>
    /// Load from XML does not set these flags, so GetCopy copies them after reloading.
    /// </summary>
    public bool IsCustomToolbars { get; set; }

    public bool WasChanged { get; set; }

    public HiddenArrangeableRootNode() : base("ArrangeableRootNode", true)
    {
        treeModel = new TreeModelEvents();
    }

    public override void CreateGuiElements(object parent)
    {
        // The root builds no GUI element of its own; each top-level child is created with a null
        // parent.
        foreach (var node in SubNodes)
            node.CreateGuiElements(null);
    }

    public override void RemoveGuiElements()
    {
        foreach (var node in SubNodes)
            node.RemoveGuiElements();
    }

    public override TreeModelEvents GetTreeModelEvents()
    {
        return treeModel;
    }

    /// <summary>
    /// A round trip through XML with extension toolbars turned off, so they are not added twice.
    /// The missing-command pass still runs, and its flag is discarded.
    /// </summary>
    public HiddenArrangeableRootNode GetCopy(MapViewerManager main)
    {
        bool hadCommandsMissing;
        HiddenArrangeableRootNode copy =
            loadFromXml(getXml(), main, false, out hadCommandsMissing);

        copy.IsCustomToolbars = IsCustomToolbars;
        copy.WasChanged = WasChanged;
        return copy;
    }

    public void SaveToFile(string file)
    {
        getXml().Save(file);
    }

    /// <summary>
    /// The root's own export becomes the single child of ToolbarArrangement, which is the node
    /// loadFromXml selects.
    /// </summary>
    private XmlDocument getXml()
    {
        XmlDocument xmlDoc = XmlHelper.CreateEmptyDoc();

        ExportImportSettings xmlSettings = new ExportImportSettings(null);
        XmlNode mainNode = XmlHelper.createNode(xmlDoc, xmlDoc, "ToolbarArrangement");
        mainNode.AppendChild(ExportToXml(xmlSettings, xmlDoc));
        return xmlDoc;
    }

    public static HiddenArrangeableRootNode LoadFromXmlString(
        string xmlString, MapViewerManager main, bool loadExternalCustomToolbars,
        out bool hadCommandsMissing)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // Malformed XML throws from LoadXml here, outside the catch in loadFromXml.
        xmlDoc.LoadXml(xmlString);
        return loadFromXml(xmlDoc, main, loadExternalCustomToolbars, out hadCommandsMissing);
    }

    private static HiddenArrangeableRootNode loadFromXml(
        XmlDocument xmlDoc, MapViewerManager main, bool loadExternalCustomToolbars,
        out bool hadCommandsMissing)
    {
        // Stays false on every null return, so callers must check the result, not just this flag.
        hadCommandsMissing = false;
        try
        {
            LayerExportImportSettings importSettings = new LayerExportImportSettings(main, (string)null);
            ImportErrorLogger errorLogger = new ImportErrorLogger();

            XmlNode rootNode = xmlDoc.SelectSingleNode("ToolbarArrangement/ArrangeableNode");

            HiddenArrangeableRootNode hiddenArrangeableRootNode = new HiddenArrangeableRootNode();

            // Name is already loaded in the above constructor "ArrangeableRootNode"

            importArrangeableNode(
                rootNode, hiddenArrangeableRootNode, importSettings,
                errorLogger);

            // An arrangement with no top-level panel is rejected. This check also ensures
            // SubNodes[0] exists for the missing-command pass.
            if (hiddenArrangeableRootNode.SubNodes.Count == 0)
            {
                GlobalLog.LogWarning("No toolstrip panels found while loading " + xmlDoc.InnerXml);
                return null;
            }

            // Extension toolbars are added before the missing-command pass, so commands they
            // already contain do not count as missing.
            if (loadExternalCustomToolbars)
            {
                foreach (ExtensionConfig ext in main.AppConfig.AllExtensions)
                {
                    if (ext.ExtensionLoader is ILibViewerExtensionLoaderWithToolbars pt)
                    {
                        pt.AddDefaultToolbars(hiddenArrangeableRootNode);
                    }
                }
            }

            // The missing-command pass runs last so that it sees the imported tree and the
            // extension toolbars.
            hadCommandsMissing = loadAllMissingCommandsIntoFirstPanel(hiddenArrangeableRootNode, main);

            return hiddenArrangeableRootNode;
        }
        catch (Exception ex)
        {
            GlobalLog.LogWarning(ex);
        }

        return null;
    }

    /// <summary>
    /// Returns whether any licensed command, other than the scripting CustomActionCommand, had no
    /// button. Example: with licensed commands A and B and only A on a button, a B button goes into
    /// a new "New Tools" strip in the first panel and the result is true.
    /// </summary>
    private static bool loadAllMissingCommandsIntoFirstPanel(
        HiddenArrangeableRootNode hiddenArrangeableRootNode, MapViewerManager main)
    {
        // An existing "New Tools" strip anywhere in the tree is reused; a new one is created only
        // when none exists.
        ArrangeableToolStrip newToolsToolBar = 
            hiddenArrangeableRootNode.NodeAndSubNodes.OfType<ArrangeableToolStrip>()
                .FirstOrDefault(p => p.Name == NewToolsName);
        ArrangeableToolStrip newTools =
            newToolsToolBar ?? new ArrangeableToolStrip(NewToolsName, main);


        bool hadCommandMissing = false;
        foreach (var command in main.ArrangeableCommands.Values)
        {
            if (command.IsLicensed)
            {
                bool commandFound = false;
                // A linear scan of the whole tree for each command, with buttons matched by == on
                // their command.
                foreach (var node in hiddenArrangeableRootNode.NodeAndSubNodes)
                {
                    if (node is ArrangeableButton arrangeableButton && arrangeableButton.Command == command)
                    {
                        commandFound = true;
                        break;
                    }
                }

                if (commandFound == false)
                {
                    // The new button starts checked when the command is not a ButtonBaseCommand or
                    // has no menu item.
                    newTools.SubNodes.Add(new ArrangeableButton(command)
                    {
                        Checked = (command as ButtonBaseCommand)?.MenuItem == null
                    });

                    // Script tests always add a new command, that's why we don't count it as a change here.  
                    if (command.GetType().ToString() !=
                        "QUARONEX.LibViewer.Extensions.Scripting.MapCommands.CustomActionCommand")
                    {
                        hadCommandMissing = true;
                    }
                }
            }
        }

        if (newTools.SubNodes.Count > 0)
        {
            // A newly created strip is attached only when it received buttons; a reused strip is
            // already in the tree and is only made checked when a counted command was missing.
            if (!ReferenceEquals(newTools, newToolsToolBar))
            {
                hiddenArrangeableRootNode.SubNodes[0].SubNodes.Add(newTools);
            }
            else if (hadCommandMissing)
            {
                newTools.Checked = true;
            }
        }

        return hadCommandMissing;
    }

    private static void importArrangeableNode(
        XmlNode parentNode, BaseArrangeableNode parentArrangeableNode,
        LayerExportImportSettings importSettings, ImportErrorLogger errorLogger)
    {
        // Reads only direct ArrangeableNode children; deeper levels are handled by the recursive
        // call below.
        XmlNodeList nodes = parentNode.SelectNodes("ArrangeableNode");
        if (nodes != null)
        {
            foreach (XmlNode typeNode in nodes)
            {
                string strType = null;
                if (XmlHelper.importAttribute(importSettings, typeNode, "Type", ref strType,
                        errorLogger))
                {
                    // Nodes without a Type attribute, or whose type or import method cannot be
                    // found, are skipped without an error.
                    Type type = XmlHelper.GetGlobalType(strType);
                    if (type != null)
                    {
                        var importMethod = BaseArrangeableNode.GetImportMethod(type);
                        if (importMethod != null)
                        {
                            try
                            {
                                BaseArrangeableNode arrangableNode =
                                    importMethod(importSettings, typeNode, errorLogger);
                                if (arrangableNode != null)
                                {
                                    // Children are imported before the node is attached, because
                                    // the attach decision below depends on them.
                                    importArrangeableNode(typeNode, arrangableNode, importSettings,
                                        errorLogger);
                                    
                                    // Add anyway in order to have menus and root nodes
                                    if (!(arrangableNode is ArrangleableSplitButton || (arrangableNode is ArrangeableToolStrip toolstrip && toolstrip.Name != NewToolsName)))
                                    {
                                        parentArrangeableNode.SubNodes.Add(arrangableNode);
                                    }
                                    else  //But if it is empty, check whether it has something after import
                                    {
                                        // A split button, or a toolstrip other than "New Tools",
                                        // is attached only if at least one direct child is a
                                        // button or split button, so empty toolbars are dropped.
                                        // Example: an "Edit" strip whose only children have
                                        // unknown types is dropped.
                                        foreach (BaseArrangeableNode childNode in arrangableNode.SubNodes)
                                        {
                                            if (childNode is ArrangleableSplitButton || childNode is ArrangeableButton)
                                            {
                                                parentArrangeableNode.SubNodes.Add(arrangableNode);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing node is logged and left out, and its sibling nodes are
                                // still imported.
                                GlobalLog.LogError(e);
                            }
                        }
                    }
                }
            }
        }
    }
}
