/*
 * Event argument types: one carries a tree node; the other extends the paint arguments with the
 * node, an optional draw context, the row number and the row's bounds for per-row drawing.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv;

public class TreeViewAdvEventArgs(TreeNodeAdv node) : EventArgs
{
	public TreeNodeAdv Node { get; } = node;
}

public class TreeViewRowDrawEventArgs : PaintEventArgs
{
	public TreeViewRowDrawEventArgs(Graphics graphics, Rectangle clipRectangle, TreeNodeAdv node, Helpers.DrawContext ?context, int row, Rectangle rowRect)
		: base(graphics, clipRectangle)
	{
		Node = node;
		Context = context;
		Row = row;
		RowRect = rowRect;
	}

	public TreeNodeAdv Node { get; }

	public Helpers.DrawContext ?Context { get; }

	public int Row { get; }

	public Rectangle RowRect { get; }
}
