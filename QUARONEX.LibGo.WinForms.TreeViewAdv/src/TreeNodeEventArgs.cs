/*
 * Carries the node that an event concerns, and a null node throws ArgumentNullException when the
 * object is constructed.
 */
using System;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	public class TreeNodeEventArgs : EventArgs
	{
		public INode Node { get; }

		public TreeNodeEventArgs(INode node)
		{
			ArgumentNullException.ThrowIfNull(node);
			Node = node;
		}
	}
}
