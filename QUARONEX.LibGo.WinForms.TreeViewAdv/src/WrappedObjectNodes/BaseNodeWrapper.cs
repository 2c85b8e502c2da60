using System;
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes
{
	/// <summary>
	/// utility class that creates WrappedObjectBaseNodes for any BaseNode subclass
	/// </summary>
	public static class BaseNodeWrapper<T>
		where T : BaseNode<T>
	{
		#region methods..
		/// <summary>
		/// GIVEN the root node & a classifier,
		/// RETURN an ROOT NODE with a wrapped tree below based on the classifier
		/// </summary>
		/// <remarks>
		/// as we recursively traverse the node's SubNodes, add copies of those nodes into a newly-created
		/// WrappedLayersRoot new node. 
		/// If any of these sub-nodes are selectable, also add a copy of the node, as a hierarchical path with branches, 
		/// into the layersRootNode (a copy, but without any children)
		/// - its isSelectable flag will be set to true, so the leaf nodes can be individually selectable.
		/// </remarks>
		public static RootWrappedObjectNode getWrappedLayersRoot(T hiddenRootToWrap,
			IWrappedNodeClassifier classifier,
			Func<T, IIconDrawer> createIconDrawer = null)
		{
			int selectableCnt;
			return getWrappedLayersRoot(hiddenRootToWrap, classifier, createIconDrawer, out selectableCnt);
		}

		/// <summary>
		/// as above, but also return the # of selectable items added
		/// </summary>
		public static RootWrappedObjectNode getWrappedLayersRoot(T hiddenRootToWrap,
			IWrappedNodeClassifier classifier,
			Func<T, IIconDrawer> createIconDrawer,
			out int selectableCnt)
		{
			RootWrappedObjectNode layersWrappedRoot = new RootWrappedObjectNode(hiddenRootToWrap);
			// A leaf root gives an empty wrapped root and a count of zero.
			if (!hiddenRootToWrap.IsLeaf)
			{
				// When no factory is given, each node gets a NodeIconDrawer built from that node.
				createIconDrawer = createIconDrawer ?? (n => new NodeIconDrawer<T>(n));

				selectableCnt = addWrappedLayers(layersWrappedRoot, hiddenRootToWrap.SubNodes, classifier, createIconDrawer);
			}
			else
				selectableCnt = 0;

			return layersWrappedRoot;
		}

		private static int addWrappedLayers(WrappedObjectNode wrappedParent,
			IEnumerable<T> subNodes,
			IWrappedNodeClassifier classifier,
			Func<T, IIconDrawer> createIconDrawer)
		{
			int selectables = 0;

			foreach (T subNode in subNodes)
			{
				bool isSelectable;
				UseWrappedNode use = classifier.DetermineUseWrappedNode(subNode, out isSelectable);

				// A node classed Never is skipped together with its whole subtree, so nothing under
				// it is counted or shown.
				if (use == UseWrappedNode.Never)
					continue;

				WrappedObjectNode subWrapped = new WrappedObjectNode(subNode, subNode.Name, !subNode.IsLeaf, isSelectable)
				{ NodeIcon = createIconDrawer(subNode) };

				// The count includes the selectable nodes in this node's subtree, not just its
				// direct children.
				if (isSelectable)
					selectables++;

				// Recursing before the attach test below is required, because that test reads the
				// child count this call fills in.
				if (!subNode.IsLeaf)
					selectables += addWrappedLayers(subWrapped, subNode.SubNodes, classifier, createIconDrawer);

				// Only nodes marked Always, or branches that kept at least one child after the
				// recursion above, are attached to the parent. An emptied branch therefore
				// disappears, and its parent may disappear in turn.
				if (use == UseWrappedNode.Always
				|| (!subWrapped.IsLeaf && subWrapped.SubNodes.Count > 0))
					wrappedParent.SubNodes.Add(subWrapped);
			}

			return selectables;
		}
		#endregion //methods..
	}
}
