/*
 * Group node in the shortcut tree, used for both folders and category groups. It is drawn with the
 * folder image at the default icon size.
 */
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;

public class GroupShortCutNode : BaseShortCutNode
{
	public GroupShortCutNode(string description) : base(description, true)
	{
		this.NodeIcon = new ImageIconDrawer(ResLibViewerImages.Folder, Symbology.GetDefaultIconSize());
	}
}
