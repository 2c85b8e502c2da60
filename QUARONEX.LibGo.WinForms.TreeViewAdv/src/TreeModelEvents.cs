/*
 * Defines the event argument types and a hub that raises change notifications for a tree model.
 * Callers report a change through one of the On methods, and each one raises its matching event
 * with the hub as sender. Nothing happens when no handler is subscribed.
 */
using System;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	public class TreeColumnEventArgs : EventArgs
	{
		public TreeColumn Column { get; }

		public TreeColumnEventArgs(TreeColumn column)
		{
			Column = column;
		}
	}
	public class TreeChildrenEventArgs : TreeNodeEventArgs
	{
		public INode Child { get; }

		public int Index { get; }

		/// <summary>
		/// The parent goes to the base class, so Node is the parent, and Child is the affected node
		/// at position Index within that parent.
		/// </summary>
		public TreeChildrenEventArgs(INode parent, int index, INode child)
			: base(parent)
		{
			Index = index;
			Child = child;
		}
	}

	public sealed class TreeModelEvents
	{
		public event EventHandler<TreeChildrenEventArgs>? NodesChanged;
		public void OnNodesChanged(TreeChildrenEventArgs args)
		{
			NodesChanged?.Invoke(this, args);
		}

		public event EventHandler<TreeNodeEventArgs>? StructureChanged;
		public void OnStructureChanged(TreeNodeEventArgs args)
		{
			StructureChanged?.Invoke(this, args);
		}

		public event EventHandler<TreeChildrenEventArgs>? NodesInserted;
		public void OnNodeInserted(INode parent, int index, INode node)
		{
			// The arguments are built only when a handler is attached, so a null parent throws
			// only then.
			if (NodesInserted != null)
			{
				TreeChildrenEventArgs e = new TreeChildrenEventArgs(parent, index, node);
				NodesInserted(this, e);
			}
		}

		public event EventHandler<TreeChildrenEventArgs>? NodesRemoved;
		public void OnNodeRemoved(INode parent, int index, INode node)
		{
			if (NodesRemoved != null)
			{
				TreeChildrenEventArgs e = new TreeChildrenEventArgs(parent, index, node);
				NodesRemoved(this, e);
			}
		}
	}
}
