/*
 * Abstract base for nodes in the extension tree. Subclasses override the descriptive properties,
 * which by default are not internal, have an empty Type, and have a null Version and Order.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public abstract class ExtensionBaseNode : BaseNode<ExtensionBaseNode>
    {
        protected ExtensionBaseNode(string name, bool isGroup)
            : base(name, isGroup)
        {
        }

        /// <summary>
        /// Returns null, so these nodes add nothing when exported to XML.
        /// </summary>
        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            return null;
        }

        public virtual bool IsInternal => false;

        /// <summary>
        /// Internal nodes show Name passed through ExtensionConfig.GetMarkedInternalName, and other
        /// nodes show Name unchanged.
        /// </summary>
        public string NameEx => IsInternal ? ExtensionConfig.GetMarkedInternalName(Name) : Name;

        public virtual string Type => string.Empty;

        public virtual string Version => null;

        public virtual int? Order => null;
    }
}
