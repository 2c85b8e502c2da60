/*
 * Folder node in the extension tree that passes true to its base constructor and starts collapsed.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public class ExtensionFolderNode : ExtensionBaseNode
	{
        public ExtensionFolderNode(string name)
            : base(name, true)
        {
            
        }

        public override bool IsInternal
		{
			get
			{
                // Internal only when it has children and every child is internal: children
                // internal, internal and not internal give false, and no children give false.
                if (SubNodes.Count > 0)
				{
					var r = true;
                    foreach (var p in SubNodes)
					{
						r &= p.IsInternal;
					}
					return r;
				}
				return false;
			}
		}

		public override bool ExpandByDefault
		{
			get { return false; }
		}
	}
}
