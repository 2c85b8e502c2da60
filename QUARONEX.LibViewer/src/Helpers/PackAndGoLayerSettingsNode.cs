using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Node of the pack-and-go layer tree: wraps one layer's pack settings; the tree binds its
    /// check box to Checked, its columns to Name, SettingsIcon and PackSize.
    /// </summary>
    public class PackAndGoLayerSettingsNode : BaseNode<PackAndGoLayerSettingsNode>
    {
        public readonly PackAndGoLayerSettings PackAndGoLayerSettings;

        public PackAndGoLayerSettingsNode(PackAndGoLayerSettings packAndGoLayerSettings)
            : base(packAndGoLayerSettings.Layer.Name, !packAndGoLayerSettings.Layer.IsLeaf)
        {
            PackAndGoLayerSettings = packAndGoLayerSettings;
        }

        public bool Checked
        {
            get => PackAndGoLayerSettings.Checked;
            set => PackAndGoLayerSettings.Checked = value;
        }

        /// <summary>
        /// Shown beside layers whose settings can be edited (a double click opens them).
        /// </summary>
        public Image SettingsIcon => PackAndGoLayerSettings.HasProperties ? ResLibViewerImages.settings : null;

        public string PackSize => PackAndGoLayerSettings.PackSize;

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc) => null;
    }

    /// <summary>
    /// Hidden root of the pack-and-go layer tree; it owns the event hub its descendants reach
    /// through their parent chain.
    /// </summary>
    public class RootWrappedPackLayerNode : PackAndGoLayerSettingsNode
    {
        private readonly TreeModelEvents treeModel = new();

        public RootWrappedPackLayerNode(PackAndGoLayerSettings packAndGoLayerSettings)
            : base(packAndGoLayerSettings)
        {
        }

        public override TreeModelEvents GetTreeModelEvents() => treeModel;
    }
}
