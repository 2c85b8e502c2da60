/*
 * Base class for typed tree nodes. Each node keeps its own child list, its parent link and its
 * position index among its siblings. Only group nodes own a child collection, and IsLeaf tests for
 * that collection's absence. The private NodeCollection is where the parent and index fields are
 * rewired on every insert, remove or replace. When an ancestor supplies a TreeModelEvents source,
 * it also raises insert and remove notifications and runs the adding and added hooks. The
 * traversal properties walk a subtree depth-first, either through nested iterators or by following
 * parent links and indices.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

public abstract class BaseNode<T> : INode where T : BaseNode<T>
{
	#region Private
	/// <summary>
	/// Position in the parent's child list, or -1 while the node has no parent; NodeCollection
	/// updates it on every insert and remove.
	/// </summary>
	private int _nodeIndex = -1;
	/// <summary>
	/// Null for leaf nodes; readonly, so a node cannot switch between leaf and group after
	/// construction.
	/// </summary>
	private readonly NodeCollection? _subNodes;
	private T? _parentNode;
	#endregion


	#region Public
	public delegate void IconChangedEventHandler(object sender, IIconDrawer? newIcon);
	public event IconChangedEventHandler? NodeIconChangedEvent;
	public delegate void NameChangedEventHandler(object sender, string newName);
	public event NameChangedEventHandler? NameChangedEvent;
	#endregion

	#region Public
	public abstract XmlNode? ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc);

	/// <summary>
	/// Goes through the parent's collection so that sibling renumbering and the removal
	/// notification happen; does nothing when there is no parent.
	/// </summary>
	public void RemoveFromParent()
		=> _parentNode?._subNodes.RemoveAt(_nodeIndex);

	public void ClearSubNodes()
		=> _subNodes?.Clear();

	// iterate over node and all subnodes recursively
	public IEnumerable<T> NodeAndSubNodesRecursive
	{
		get
		{
			// Pre-order: yields this node first, then each child's whole subtree in child order.
			yield return (T) this;
			if (!IsLeaf)
			{
				foreach (T node in SubNodes)
				{
					foreach (T curNode in node.NodeAndSubNodesRecursive)
						yield return curNode;
				}
			}
		}
	}

	// iterate over node and all subnode non-recursive until we come back to *this* node
	public IEnumerable<T> NodeAndSubNodes
	{
		get
		{
			// Same pre-order as the recursive version, without nested iterators. It descends to
			// the first child when there is one; otherwise it climbs until an ancestor has a next
			// sibling. Example: A with children B (child C) and D yields A, B, C, then climbs from
			// C to B, yields D, and stops when the climb from D reaches A.
			T current = (T) this;
			yield return current;

			do
			{
				// iterate over subnodes
				if (current._subNodes != null && current._subNodes.Count > 0)
				{
					current = current._subNodes[0];
					yield return current;
					continue;
				}

				// iterate over next nodes (not parents!)
				while (current != this)
				{
					// get parent of node:
					T parent = current._parentNode;
					int index	= current.NodeIndex + 1;
					// A bound of Count means the current node was the last child, so the loop
					// climbs to the parent and tries that node's next sibling.
					if (index > 0 && index < parent.SubNodes.Count)
					{
						current = parent._subNodes[index];
						yield return current;
						break;
					}

					current = parent;
				}
			}
			while (current != this);
		}
	}

	/// <summary>
	/// Same walk as NodeAndSubNodes, but it descends only where HasRealSubNodes is true. A subclass
	/// overriding that property therefore keeps those children out of the walk, while siblings are
	/// still visited.
	/// </summary>
	public IEnumerable<T> NodeAndRealSubNodes
	{
		get
		{
			T current = (T) this;
			yield return current;

			do
			{
				// iterate over subnodes
				if (current.HasRealSubNodes)
				{
					current = current._subNodes[0];
					yield return current;
					continue;
				}

				// iterate over next nodes (not parents!)
				while (current != this)
				{
					// get parent of node:
					T parent = current._parentNode;
					int index	= current.NodeIndex + 1;
					if (index > 0 && index < parent.SubNodes.Count)
					{
						current = parent._subNodes[index];
						yield return current;
						break;
					}

					current = parent;
				}
			}
			while (current != this);
		}
	}

	// since we create a sublist for every Group node (to optimize drawing), we need to check for real subnodes too
	protected virtual bool HasRealSubNodes
	{
		get { return _subNodes != null && _subNodes.Count > 0; }
	}

	/// <summary>
	/// isGroupNode alone decides whether a child collection exists.
	/// </summary>
	protected BaseNode(string name, bool isGroupNode)
	{
		this.name		= name;
		if (isGroupNode)
			_subNodes = new NodeCollection(this);
	}
	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
	}

	protected bool isSelected;

	public virtual string Name
	{
		get => name;
	}

	/// <summary>
	/// Returns false and raises nothing when the name is unchanged; otherwise it notifies the tree
	/// model first and then raises NameChangedEvent.
	/// </summary>
	public virtual bool SetName(string newName)
	{
		if (name != newName)
		{
			name	= newName;

			NotifyNodeChange();
			NameChangedEvent?.Invoke(this, newName);
			return true;
		}
		return false;
	}
	private string name;

	/// <summary>
	/// Notifies only while an ancestor supplies an event source; the arguments carry the parent and
	/// this node's current index.
	/// </summary>
	protected void NotifyNodeChange()
	{
		TreeModelEvents? tv	= GetTreeModelEvents();
		if (tv != null)
		{
			TreeChildrenEventArgs e	= new TreeChildrenEventArgs(ParentNode!, _nodeIndex, this);
			tv.OnNodesChanged(e);
		}
	}

	public override string ToString()
	{
		return Name;
	}
	#endregion



	#region Stuff
	public virtual bool IsNodeLabelEditAllowed
	{
		get { return false; }
	}
	public virtual bool IsNodeDragDropAllowed
	{
		get { return false; }
	}
	public virtual bool IsNodeDragDropAllowedOnlyWithinParent
	{
		get { return false; }
	}
	public virtual bool IsNodeRemoveAllowed
	{
		get { return false; }
	}
	/// <summary>
	/// By default any group node accepts a drop, whatever the position or the dragged nodes.
	/// </summary>
	public virtual bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
	{
		return !IsLeaf;
	}

	public virtual void OnNodeAfterLabelEdit(string newLabel)
	{
	}

	/// <summary>
	/// Runs on the whole subtree before the node is attached (InsertItem calls it before setting
	/// the parent), so overrides should call base to keep that propagation.
	/// </summary>
	protected virtual void OnAddingToTree()
	{
		if (_subNodes != null)
		{
			foreach (var child in _subNodes)
				child.OnAddingToTree();
		}
	}

	/// <summary>
	/// Called for the whole subtree after the insert notification has been raised.
	/// </summary>
	protected virtual void OnAddedToTree()
	{
		if (_subNodes != null)
		{
			foreach (var child in _subNodes)
				child.OnAddedToTree();
		}
	}
	#endregion


	#region Icons
	public IIconDrawer? NodeIcon
	{
		get => nodeIcon;
		set
		{
			// Reference comparison; assigning the same drawer raises no notification.
			if (nodeIcon != value)
			{
				this.nodeIcon	= value;
				NotifyNodeChange();
				NodeIconChangedEvent?.Invoke(this, nodeIcon);
			}
		}
	}
	private IIconDrawer? nodeIcon;
	#endregion


	#region Parent/Children
	IEnumerable<INode> INode.Children
	{
		get
		{
			if (_subNodes != null)
			{
				foreach (var child in _subNodes)
					yield return child;
			}
		}
	}

	/// <summary>
	/// Null for leaves, so callers should check IsLeaf before using it.
	/// </summary>
	public IList<T> SubNodes
	{
		get { return _subNodes; }
	}

	/// <summary>
	/// Returns children in reverse order
	/// </summary>
	public IEnumerable<T> SubNodesReversed
	{
		get
		{
			for (int i = _subNodes.Count - 1; i >= 0; i--)
				yield return _subNodes[i];
		}
	}

	public T ParentNode
	{
		get { return _parentNode; }
	}
	INode INode.ParentNode
	{
		get { return _parentNode; }
	}

	public int NodeIndex
		=> _nodeIndex;

	public T? PreviousNode
	{
		get
		{
			// Both a detached node (-1) and a first child (0) give null.
			int pos = NodeIndex;
			if (pos > 0)
				return _parentNode._subNodes[pos - 1];
			return null;
		}
	}

	public T? NextNode
	{
		get
		{
			int pos = NodeIndex;
			// Null for the last child and for a detached node.
			if (pos >= 0 && pos < _parentNode.SubNodes.Count - 1)
				return _parentNode._subNodes[pos + 1];
			return null;
		}
	}

	public bool IsLeaf
		=> _subNodes == null;

	/// <summary>
	/// A group node with no children is not a leaf but still cannot expand.
	/// </summary>
	public bool CanExpand
		=> _subNodes != null && _subNodes.Count > 0;
	public virtual bool ExpandByDefault
		=> !IsLeaf;

	/// <summary>
	/// Walks up the parent chain until a root that overrides this method; null when the top
	/// ancestor supplies none. IsCurrentlyInToc is true exactly in the non-null case.
	/// </summary>
	public virtual TreeModelEvents? GetTreeModelEvents()
		=> _parentNode?.GetTreeModelEvents();

	public bool IsCurrentlyInToc
		=> GetTreeModelEvents() != null;
	#endregion


	/// <summary>
	/// Child list that owns all parent and index bookkeeping; every Collection or IList mutation
	/// lands in these overrides.
	/// </summary>
	private class NodeCollection : Collection<T>
	{
		private readonly T _owner;

		public NodeCollection(BaseNode<T> owner)
		{
			_owner = (T)owner;
		}

		protected override void ClearItems()
		{
			// Removes from the end one at a time, so each child is detached and reported
			// individually and no later sibling needs renumbering.
			while (Count != 0)
				RemoveAt(Count - 1);
		}

		protected override void InsertItem(int index, T item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			// Re-inserting a child that is already under this owner does nothing. A child of
			// another parent is first removed there, which renumbers and notifies that parent.
			if (item._parentNode != _owner)
			{
				item._parentNode?._subNodes.Remove(item);
				// Out-of-range indices are clamped: with Count 3, index 7 becomes 3 (an append)
				// and -2 becomes 0.
				if (index < 0)
					index = 0;
				else if (index > Count)
					index = Count;

				TreeModelEvents? tv = _owner.GetTreeModelEvents();
				if (tv != null)
					item.OnAddingToTree();

				item._parentNode = _owner;
				item._nodeIndex = index;
				// Shifts later siblings before the actual insert. Example: children at 0, 1, 2
				// with an insert at 1 become 2 and 3, and the new item takes 1.
				for (int i = index; i < Count; i++)
					this[i]._nodeIndex++;

				base.InsertItem(index, item);

				tv?.OnNodeInserted(_owner, index, item);

				if (tv != null)
					item.OnAddedToTree();
			}
		}

		protected override void RemoveItem(int index)
		{
			// Detaches the item and pulls later siblings down by one; the removal event is raised
			// afterwards with the former index.
			T item = this[index];
			item._parentNode = default;
			item._nodeIndex = -1;
			for (int i = index + 1; i < Count; i++)
				this[i]._nodeIndex--;

			base.RemoveItem(index);

			_owner.GetTreeModelEvents()?.OnNodeRemoved(_owner, index, item);
		}

		protected override void SetItem(int index, T item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			// Assigning a slot its current item is a no-op. If the item already sits elsewhere in
			// this list, it is removed first, and the target moves down when it lay after the old
			// slot. Example: the item is at 1 and is set at 3, so it is removed, the target
			// becomes 2, the occupant of 2 is removed and the item is inserted at 2.
			if (this[index] == item)
				return;
			if (item._parentNode == _owner)
			{
				int oldIndex = item._nodeIndex;
				RemoveAt(oldIndex);
				if (oldIndex < index)
					index--;
			}
			RemoveAt(index);
			InsertItem(index, item);
		}
	}
}
