/*
 * Leaf node wrapping one ExtensionConfig, named by the config's localized description, with every
 * descriptive property read through to the config.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public class ExtensionNode : ExtensionBaseNode
    {
        public readonly ExtensionConfig ExtensionConfig;

        public ExtensionNode(ExtensionConfig extension) : base(extension.LocalizedDescription, false)
        {
            this.ExtensionConfig = extension;
        }

        public override bool IsInternal => this.ExtensionConfig.IsInternal;

        /// <summary>
        /// The config's Type value rendered as text through ToString.
        /// </summary>
        public override string Type => this.ExtensionConfig.Type.ToString();

        public override string Version => this.ExtensionConfig.Version;

        public override int? Order => this.ExtensionConfig.Order;
    }
}
