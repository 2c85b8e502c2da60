/*
 * Base for checkable tree nodes that build their own GUI elements and round-trip through XML.
 * Export writes an "ArrangeableNode" element with the node's name and type string, then recurses
 * into subnodes. Import goes the other way: a static "ImportNodeFromXml" method is found by
 * reflection on the concrete type and cached per type.
 */
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Helpers.ArrangeableCommands {
  /// <summary>
  /// BaseArrangeableNode class. Nodes that are managed in the model section of the Explorer dialog.
  /// </summary>
  public abstract class BaseArrangeableNode : BaseNode<BaseArrangeableNode> {

    /// <summary>
    /// Keyed by concrete node type. A type lacking the method is stored as null, so later lookups
    /// return null without reflecting again.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseArrangeableNode>> cachedImportMethods =
      new ConcurrentDictionary<Type, Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseArrangeableNode>>();

    private static readonly Type[] typeArgsImportFromXml = new Type[] { typeof(LayerExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger) };

    public bool Checked { get; set; }

    public static Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseArrangeableNode>? GetImportMethod(Type type) {
      return cachedImportMethods.GetOrAdd(type, CreateImportMethod);
    }

    private static Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseArrangeableNode>? CreateImportMethod(Type type) {
      // Matches a public method with exactly these three parameter types; creating the delegate
      // without a target only suits a static method returning a BaseArrangeableNode-compatible
      // type.
      var method = type.GetMethod("ImportNodeFromXml", typeArgsImportFromXml);
      if (method != null) {
        return method.CreateDelegate<Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseArrangeableNode>>();
      }
      return null;
    }

    protected BaseArrangeableNode(string name, bool isGroupNode) : base(name, isGroupNode) {
      // Every new node starts checked.
      Checked = true;
    }

    public abstract void CreateGuiElements(object parent);

    public abstract void RemoveGuiElements();

    public virtual bool AllowInsert(IEnumerable<BaseArrangeableNode> nodes) {
      return false;
    }

    public virtual void ShowContextMenu(Control control, System.Drawing.Point point) {
    }

    protected virtual void OnRemove(object sender, EventArgs eventArgs) {
      NotifyNodeChange();
      RemoveGuiElements();
      RemoveFromParent();
    }


    public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc) {
      XmlNode node = XmlDoc.CreateElement("ArrangeableNode");
      XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Name", Name);
      XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Type", XmlHelper.GetTypeString(this.GetType()));

      // Leaf nodes export only their attributes; a group node appends each child in SubNodes
      // order, each through its own ExportToXml override.
      if (!IsLeaf) {
        foreach (BaseArrangeableNode node2 in SubNodes) {
          node.AppendChild(node2.ExportToXml(exportSettings, XmlDoc));
        }
      }

      return node;
    }
  }
}
