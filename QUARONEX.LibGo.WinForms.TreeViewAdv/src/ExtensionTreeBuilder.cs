/*
 * Builds the extension tree under a new hidden root from an AppConfig's optional extensions. Each
 * accepted extension goes into a folder built from its localized category. Categories are
 * backslash-separated paths. getFolder creates any missing level recursively and caches each
 * folder by its full path, ignoring case, so extensions with the same category share one folder
 * node.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public class ExtensionTreeBuilder
    {
        public ExtensionHiddenRootNode HiddenRoot { get; }

        /// <summary>
        /// Adds each valid Module or Extension, plus Package ones only when includePackages is
        /// set, under its category folder.
        /// </summary>
        public ExtensionTreeBuilder(AppConfig appConfig, bool includePackages)
        {
            HiddenRoot = new ExtensionHiddenRootNode();

            foreach (ExtensionConfig extension in appConfig.OptionalExtensions)
            {
                if (extension.IsValid && 
                    ((includePackages && extension.Type == ExtensionType.Package)
                   || extension.Type == ExtensionType.Module || extension.Type == ExtensionType.Extension))
                {
                    var folder = getFolder(extension.LocalizedCategory);
                    folder.SubNodes.Add(new ExtensionNode(extension));
                }
            }
        }

        private ExtensionBaseNode getFolder(string folderPath)
        {
            // A null or empty category places the extension directly under the hidden root.
            if (string.IsNullOrEmpty(folderPath))
                return HiddenRoot;

            ExtensionFolderNode node;
            if (folders.TryGetValue(folderPath, out node))
                return node;

            // For example, "Tools\Export" splits at the last backslash into the name "Export" and
            // the parent path "Tools". The parent is resolved first and is created if it is
            // missing.
            int slash = folderPath.LastIndexOf('\\');

            string name;
            ExtensionBaseNode parentNode;
            if (slash == -1)
            {
                name = folderPath;
                parentNode = HiddenRoot;
            }
            else
            {
                name = folderPath.Substring(slash + 1);
                parentNode = getFolder(folderPath.Substring(0, slash));
            }
            node = new ExtensionFolderNode(name);
            // Cached under the full path, so a later "tools\export" finds this node instead of
            // creating a duplicate.
            folders.Add(folderPath, node);
            parentNode.SubNodes.Add(node);
            return node;
        }

        /// <summary>
        /// Folder cache keyed by full category path. The hidden root is never stored here.
        /// </summary>
        readonly Dictionary<string, ExtensionFolderNode>
            folders = new Dictionary<string, ExtensionFolderNode>(StringComparer.InvariantCultureIgnoreCase);

    }
}
