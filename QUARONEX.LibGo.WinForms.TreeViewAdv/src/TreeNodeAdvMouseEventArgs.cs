/*
 * Mouse event arguments for the tree view. They copy the button, click count, position and wheel
 * delta from a standard mouse event and add the node under the pointer, its node control, the view
 * location, the modifier keys and the control bounds.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	public class TreeNodeAdvMouseEventArgs : MouseEventArgs
	{
		public TreeNodeAdv? Node { get; internal set; }
		public NodeControl? Control { get; internal set; }
		public Point ViewLocation { get; internal set; }
		public Keys ModifierKeys { get; internal set; }
		public bool Handled { get; set; }
		public Rectangle ControlBounds { get; internal set; }

		public TreeNodeAdvMouseEventArgs(MouseEventArgs args) : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
		{
		}
	}
}
