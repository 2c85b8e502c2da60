/*
 * Turns an array of dragged tree nodes into one XML string. Each node's Tag exports itself into a
 * shared document under a "NodeTags" root element, using settings that point at the system temp
 * folder. The document's markup is returned as text.
 */
#region Using Directives

#region Using Directives

using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

#endregion
#endregion

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// Holds dragged nodes - Versions
    /// </summary>
    public static class DraggedNodesXml
    {
        public const string Format = "DraggedNodesXml";

        public static string ToXml(TreeNodeAdv[] nodes)
        {
            // No nodes means no payload, so the method returns null rather than an empty
            // "NodeTags" document.
            if (nodes == null || nodes.Length == 0)
                return null;

            var settings = new ExportImportSettings(Path.GetTempPath());
            var xmlDoc = XmlHelper.CreateEmptyDoc();

            var rootNode = xmlDoc.CreateElement("NodeTags");
            xmlDoc.AppendChild(rootNode);

            foreach (TreeNodeAdv node in nodes)
            {
                var newNode = node.Tag.ExportToXml(settings, xmlDoc);
                // A Tag export that returns null is skipped, so the root can hold fewer children
                // than the input had nodes.
                if (newNode != null)
                    rootNode.AppendChild(newNode);
            }

            return xmlDoc.InnerXml;
        }
    }
}
