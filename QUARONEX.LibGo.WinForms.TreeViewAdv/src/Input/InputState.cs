/*
 * Abstract base of the states the tree holds as its Input. Subclasses must handle key down, mouse
 * down and mouse up. Unless overridden, mouse move returns false and double-click does nothing.
 */
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Input
{
	internal abstract class InputState
	{
        public TreeViewAdv Tree { get; }
        
        protected InputState(TreeViewAdv tree)
		{
			Tree = tree;
		}

		public virtual bool MouseMove(MouseEventArgs args)
		{
			return false;
		}

		public virtual void MouseDoubleClick(TreeNodeAdvMouseEventArgs args)
		{
		}

		public abstract void KeyDown(KeyEventArgs args);

		public abstract void MouseDown(TreeNodeAdvMouseEventArgs args);

		public abstract void MouseUp(TreeNodeAdvMouseEventArgs args);
	}
}
